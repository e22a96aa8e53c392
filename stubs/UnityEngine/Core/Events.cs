// Stand-in for Unity's UnityEngine.Events and UnityEngine.SceneManagement (host engine, not rebuilt): plain working subset.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public partial class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    public partial class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public string name => "Main";
        public bool isLoaded => true;
        public int buildIndex => 0;
        public GameObject[] GetRootGameObjects()
            => UnityEngine.Engine.gameObjects.Where(g => g.transform.parent == null).ToArray();
    }

    public static partial class SceneManager
    {
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => new Scene();
        public static Scene GetSceneAt(int index) => new Scene();
        // There is one scene, held by the host: loading it again keeps the objects as they are.
        public static void LoadScene(int sceneBuildIndex) { }
        public static void LoadScene(string sceneName) { }
    }
}
