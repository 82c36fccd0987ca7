// Stand-in for UnityEngine.SceneManagement: LoadSceneAsync queues a load that happens on a following
// frame once allowSceneActivation is true (the old scene's objects are destroyed, except
// DontDestroyOnLoad ones, and the host's Engine.SceneBuilder builds the new one); GetActiveScene().name.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.Name ?? "";
    }

    public static class SceneManager
    {
        sealed class LoadOperation : AsyncOperation
        {
            internal string Name;
            internal LoadSceneMode Mode;
            internal int RequestFrame;
        }

        static readonly List<LoadOperation> pending = new List<LoadOperation>();

        public static Scene GetActiveScene() => new Scene(World.Active);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new LoadOperation { Name = sceneName, Mode = mode, RequestFrame = Time.frameCount };
            pending.Add(op);
            return op;
        }

        /// <summary>Called at the start of each frame: activates the first queued load once it may.</summary>
        internal static void ProcessPending()
        {
            if (pending.Count == 0) return;
            var op = pending[0];
            if (Time.frameCount <= op.RequestFrame) return;
            op.m_Progress = 0.9f;
            if (!op.allowSceneActivation) return;
            pending.RemoveAt(0);
            World.LoadScene(op.Name, op.Mode == LoadSceneMode.Single);
            op.m_Done = true;
        }

        internal static void Reset() => pending.Clear();
    }
}
