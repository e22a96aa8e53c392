// Stand-in for Unity's renderers, Material, Shader, Texture and Sprite (host engine, not rebuilt): plain state, nothing is drawn.
namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material shared;
        bool instanced;

        public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }

        // As in Unity: the first read makes this renderer's own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced && shared != null) { shared = new Material(shared); instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }

        // Visible when enabled, active and its position lies in the view of some enabled camera.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.Sees(transform.position)) return true;
                return false;
            }
        }
    }

    public partial class MeshRenderer : Renderer { }

    // Keeps the points the game sets, so that tests can read what was drawn.
    public partial class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Length) points[index] = position;
            else Debug.LogError("LineRenderer.SetPosition index out of bounds!");
        }

        public Vector3 GetPosition(int index) => points[index];
    }

    public partial class Shader : Object { }

    public partial class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
        }
    }

    public partial class Texture : Object { }

    public partial class Texture2D : Texture { }

    // The host makes sprites with `new Sprite { name = ... }` or Sprite.Create.
    public partial class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }
}
