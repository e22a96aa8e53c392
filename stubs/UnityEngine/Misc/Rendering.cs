// Stand-in for Unity's renderers, Material, Shader, Texture and Sprite (host engine, not rebuilt): plain state, nothing is drawn.
using System.Collections.Generic;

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
    public partial class SkinnedMeshRenderer : Renderer { }

    // Keeps the points the game sets, so that tests can read what was drawn.
    public partial class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => points.Length;
            set => System.Array.Resize(ref points, Mathf.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Length) points[index] = position;
            else Debug.LogError("LineRenderer.SetPosition index out of bounds!");
        }

        public Vector3 GetPosition(int index) => points[index];

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i];
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Mathf.Min(positions.Length, points.Length);
            System.Array.Copy(points, positions, n);
            return n;
        }
    }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public partial class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();
        int owner;

        public Material(Shader shader)
        {
            owner = GetInstanceID();
            this.shader = shader;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            owner = GetInstanceID();
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        // Object.Instantiate copies fields by reference: a copy takes its own tables before writing.
        void Own()
        {
            if (owner == GetInstanceID()) return;
            owner = GetInstanceID();
            colors = new Dictionary<string, Color>(colors);
            floats = new Dictionary<string, float>(floats);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) { Own(); colors[name] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : new Color(0f, 0f, 0f, 0f);
        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name);
        public void SetFloat(string name, float value) { Own(); floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    // The host makes sprites with `new Sprite { name = ... }` or Sprite.Create.
    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }
}
