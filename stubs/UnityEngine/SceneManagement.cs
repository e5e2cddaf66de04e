// Stand-in for UnityEngine.SceneManagement: loading a scene destroys the objects not kept with
// DontDestroyOnLoad and raises sceneLoaded. Scenes are empty here (they are not written).
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene { }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => Load(new Scene());

        static void Load(Scene scene)
        {
            foreach (var go in GameObject.s_All.ToArray())
                if (go.transform.parent == null && !go.m_DontDestroyOnLoad) Object.DestroyImmediate(go);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }
    }
}
