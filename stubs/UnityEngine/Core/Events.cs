// Stand-in for Unity's UnityEngine.Events and UnityEngine.SceneManagement (host engine, not rebuilt): plain working subset.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public partial class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        /// <summary>
        /// Only the first matching listener is removed; Unity removes every match.
        /// </summary>
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public partial struct Scene
    {
        public GameObject[] GetRootGameObjects()
            => UnityEngine.Engine.gameObjects.Where(g => g.transform.parent == null).ToArray();
    }

    public static partial class SceneManager
    {
        public static int sceneCount => 1;
        public static Scene GetSceneAt(int index) => new Scene();
        // There is one scene, held by the host: loading it again keeps the objects as they are.
        public static void LoadScene(int sceneBuildIndex) { }
    }
}
