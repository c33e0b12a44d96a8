// Stand-in for UnityEngine: Application, the build's scene list and level loading.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's AsyncOperation has public isDone and progress; here isDone is an internal field that
    /// scripts cannot read.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool isDone;
    }

    public static class Application
    {
        /// <summary>The build's scene list as (name, builder) pairs, given by the host.</summary>
        internal static List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        private static int pendingLevel = -1;
        private static AsyncOperation pendingOperation;

        public static int levelCount { get { return Scenes.Count; } }
        public static int loadedLevel { get; private set; } = -1;
        public static string loadedLevelName { get; private set; } = "";
        public static int targetFrameRate { get; set; }

        public static void LoadLevel(int index)
        {
            LoadLevelAsync(index);
        }

        /// <summary>
        /// Unity loads an async level over several frames; here the scene is built all at once at
        /// the end of this frame.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(int index)
        {
            if (index < 0 || index >= Scenes.Count)
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it is not in the build's scene list");
                return new AsyncOperation { isDone = true };
            }
            pendingLevel = index;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        internal static void Reset()
        {
            pendingLevel = -1;
            pendingOperation = null;
            loadedLevel = -1;
            loadedLevelName = "";
        }

        /// <summary>At the end of a frame: unloads the scene, builds the requested one.</summary>
        internal static void ProcessLoad()
        {
            if (pendingLevel < 0) return;
            int index = pendingLevel;
            AsyncOperation op = pendingOperation;
            pendingLevel = -1;
            Engine.UnloadScene();
            loadedLevel = index;
            loadedLevelName = Scenes[index].Key;
            Engine.Build(Scenes[index].Value);
            op.isDone = true;
        }
    }
}
