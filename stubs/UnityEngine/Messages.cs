// Stand-in for UnityEngine: message dispatch by method name, as the engine calls scripts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The most-derived declaration of a method with that name, or null.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string name, object arg)
        {
            Invoke(mb, name, arg, false);
        }

        /// <summary>Calls the method; an exception in a script is logged and play goes on, as in Unity.</summary>
        internal static object Invoke(MonoBehaviour mb, string name, object arg, bool warnIfMissing)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null)
            {
                if (warnIfMissing) Debug.LogError("Coroutine '" + name + "' couldn't be started: no such method on " + mb.GetType().Name);
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1 && ps[0].ParameterType.IsEnum && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg))
                arg = Enum.ToObject(ps[0].ParameterType, arg);
            try
            {
                return m.Invoke(mb, ps.Length == 0 ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            string[] trace = (e.StackTrace ?? "").Split('\n');
            // Only the first line of the stack trace is printed. Unity's exception log carries the
            // whole trace.
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + (trace.Length > 0 ? trace[0].Trim() : ""));
        }
    }
}
