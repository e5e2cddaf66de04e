// Stand-in for UnityEngine.SceneManagement: loading a scene destroys the objects not kept with
// DontDestroyOnLoad and raises sceneLoaded. Scenes are empty here (they are not written).
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        static Scene s_Active = new Scene { name = "", buildIndex = 0 };
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => s_Active;

        public static void LoadScene(string sceneName) => Load(new Scene { name = sceneName, buildIndex = -1 });
        public static void LoadScene(int sceneBuildIndex) => Load(new Scene { name = "Scene" + sceneBuildIndex, buildIndex = sceneBuildIndex });
        public static AsyncOperation LoadSceneAsync(string sceneName) => Async(new Scene { name = sceneName, buildIndex = -1 });
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Async(new Scene { name = "Scene" + sceneBuildIndex, buildIndex = sceneBuildIndex });

        static AsyncOperation Async(Scene scene) => new AsyncOperation { m_Complete = () => Load(scene) }.Pending();
        static AsyncOperation Pending(this AsyncOperation op)
        {
            EngineLoop.AfterFrame(op.Finish);
            return op;
        }

        static void Load(Scene scene)
        {
            foreach (var go in GameObject.s_All.ToArray())
                if (go.transform.parent == null && !go.m_DontDestroyOnLoad) Object.DestroyImmediate(go);
            s_Active = scene;
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }

        internal static void ResetScenes() => s_Active = new Scene { name = "", buildIndex = 0 };
    }
}
