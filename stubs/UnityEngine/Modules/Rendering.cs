// Stand-in for UnityEngine's rendering assets and components: Texture/Texture2D, Sprite, Material,
// Renderer, SpriteRenderer, Font and UnityEngine.U2D.SpriteAtlas. Nothing is drawn; they hold the state
// the scripts set and read (sprites, colours, material properties, sorting).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width, m_Height;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    /// <summary>A rectangle of a texture: size in pixels, pivot and pixels per unit give its bounds in world units.</summary>
    public sealed class Sprite : Object
    {
        readonly Rect m_Rect;
        readonly Vector2 m_Pivot;
        readonly float m_PixelsPerUnit;

        internal Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            m_Rect = rect;
            m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            m_PixelsPerUnit = pixelsPerUnit;
        }

        public Texture2D texture { get; }
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public float pixelsPerUnit => m_PixelsPerUnit;

        /// <summary>Local bounds in world units around the pivot.</summary>
        public Bounds bounds => new Bounds(
            new Vector3((m_Rect.width / 2 - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2 - m_Pivot.y) / m_PixelsPerUnit, 0),
            new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f));
    }

    /// <summary>Named shader properties: colours and floats.</summary>
    public class Material : Object, IStandInClone
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        internal Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var f) ? f : 0f;
        public bool HasProperty(string name) => m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name);

        void IStandInClone.OnCloned()
        {
            m_Colors = new Dictionary<string, Color>(m_Colors);
            m_Floats = new Dictionary<string, float>(m_Floats);
        }
    }

    /// <summary>As in Unity, material gives this renderer its own copy of sharedMaterial on first use; a clone
    /// shares the original's material until it asks for its own.</summary>
    public class Renderer : Component, IStandInClone
    {
        static Material s_Default;
        bool m_Enabled = true;
        Material m_SharedMaterial;
        bool m_OwnsMaterial;
        int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        public Material sharedMaterial
        {
            get => m_SharedMaterial ??= DefaultMaterial();
            set { m_SharedMaterial = value; m_OwnsMaterial = false; }
        }

        public Material material
        {
            get
            {
                if (!m_OwnsMaterial || m_SharedMaterial == null)
                {
                    var source = sharedMaterial;
                    m_SharedMaterial = new Material(source) { name = source.name + " (Instance)" };
                    m_OwnsMaterial = true;
                }
                return m_SharedMaterial;
            }
            set => sharedMaterial = value;
        }

        static Material DefaultMaterial()
        {
            if (Object.IsNull(s_Default)) s_Default = new Material { name = "Sprites-Default" };
            return s_Default;
        }

        void IStandInClone.OnCloned() => m_OwnsMaterial = false;
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>Atlas art is not here: GetSprite gives a blank sprite of that name.</summary>
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name) => (Sprite)Placeholder.Create(typeof(Sprite), name);
    }
}
