// Stand-in for Unity's scene loading: AsyncOperation, SceneManager and LoadSceneMode (the host builds each scene).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action activate;

        public bool isDone { get; private set; }
        public float progress { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal AsyncOperation(Action activate)
        {
            this.activate = activate;
            progress = 0.9f;
        }

        internal static AsyncOperation Done()
        {
            AsyncOperation op = new AsyncOperation(null);
            op.Finish();
            return op;
        }

        internal void Finish()
        {
            if (activate != null)
            {
                activate();
            }
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        private static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        private static readonly HashSet<int> loaded = new HashSet<int>();

        public static Action<int> sceneBuilder;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation(() => Activate(sceneBuildIndex, mode));
            pending.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            if (!loaded.Remove(sceneBuildIndex))
            {
                return null;
            }
            PlayerLoop.DestroyScene(sceneBuildIndex, false);
            AsyncOperation op = new AsyncOperation(null);
            pending.Add(op);
            return op;
        }

        private static void Activate(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                PlayerLoop.DestroyScene(sceneBuildIndex, true);
                loaded.Clear();
            }
            loaded.Add(sceneBuildIndex);
            if (sceneBuilder == null)
            {
                return;
            }
            int previous = PlayerLoop.buildingScene;
            PlayerLoop.buildingScene = sceneBuildIndex;
            try
            {
                sceneBuilder(sceneBuildIndex);
            }
            finally
            {
                PlayerLoop.buildingScene = previous;
            }
        }

        internal static void UpdateOperations()
        {
            foreach (AsyncOperation op in pending.ToArray())
            {
                if (op.allowSceneActivation)
                {
                    pending.Remove(op);
                    op.Finish();
                }
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            loaded.Clear();
        }
    }
}
