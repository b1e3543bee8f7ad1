// Stand-in for Unity's SceneManager, written for this project. Scenes are not files here: LoadScene, at the
// end of the frame, destroys what DontDestroyOnLoad did not keep, makes the named scene active and raises
// sceneLoaded, where the host builds that scene's objects.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        static Scene active;
        static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => pending = sceneName;
        public static Scene GetActiveScene() => active;

        internal static void FinishLoad()
        {
            if (pending == null) return;
            active = new Scene { name = pending };
            pending = null;
            foreach (GameObject go in EngineHost.objects.Where(o => o.transform.parent == null && !o.keep).ToList())
                Object.Destroy(go);
            EngineHost.FlushDestroy();
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = default;
            pending = null;
            sceneLoaded = null;
        }
    }
}
