// Stand-in for UnityEngine: Resources, assets the host registers by path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Register(string path, Object asset)
        {
            assets[path] = asset;
        }

        internal static void Reset()
        {
            assets.Clear();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>The asset at that path; for a prefab asked for by a component type, that component.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!assets.TryGetValue(path, out Object asset)) return null;
            if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                return go.GetComponent(systemTypeInstance);
            return null;
        }
    }
}
