// Stand-in for uGUI (UnityEngine.UI) and its Canvas and CanvasGroup: the components keep the state the
// scripts set and read (colours, sprites, text, values, interactable); Graphic and Text build their
// meshes as uGUI does (in OnPopulateMesh; nothing calls it, since nothing is drawn); Button.Press is
// the host's click.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper : System.IDisposable
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void AddVert(Vector3 position, Color color, Vector2 uv0) =>
            m_Verts.Add(new UIVertex { position = position, normal = new Vector3(0, 0, -1), color = color, uv0 = uv0 });
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = m_Verts.Count;
            for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void Dispose() => Clear();
    }

    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// Takes the first Canvas found walking up from this transform, even a disabled one, and
        /// looks it up again on each call; uGUI's Graphic.canvas takes the nearest parent canvas
        /// that is active and enabled.
        /// </summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) return c;
                }
                return null;
            }
        }

        public virtual void SetNativeSize() { }

        /// <summary>No pixel-perfect canvas here: the point is returned as it is.</summary>
        public Vector2 PixelAdjustPoint(Vector2 point) => point;

        /// <summary>A quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        /// <summary>The sprite's size in pixels (at the canvas's 100 reference pixels per unit).</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            float k = 100f / m_Sprite.pixelsPerUnit;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width * k, m_Sprite.rect.height * k);
        }
    }

    public class Text : MaskableGraphic, IStandInClone
    {
        static Font s_DefaultFont;

        protected string m_Text = "";
        protected bool m_DisableFontTextureRebuiltCallback;
        Font m_Font = DefaultFont();
        int m_FontSize = 14;
        float m_LineSpacing = 1f;
        bool m_RichText = true;
        TextAnchor m_Alignment = TextAnchor.UpperLeft;
        HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        TextGenerator m_TextCache;

        static Font DefaultFont() => s_DefaultFont ??= new Font("Arial");

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public Font font { get => m_Font; set => m_Font = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }

        public TextGenerator cachedTextGenerator => m_TextCache ??= new TextGenerator();

        /// <summary>Pixels per unit of the canvas (its scale factor; 1 without a canvas).</summary>
        public float pixelsPerUnit
        {
            get
            {
                var c = canvas;
                return c != null && c.scaleFactor > 0 ? c.scaleFactor : 1f;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
        {
            font = m_Font,
            color = color,
            fontSize = m_FontSize,
            lineSpacing = m_LineSpacing,
            richText = m_RichText,
            scaleFactor = pixelsPerUnit,
            textAnchor = m_Alignment,
            verticalOverflow = m_VerticalOverflow,
            horizontalOverflow = m_HorizontalOverflow,
            generationExtents = extents,
            pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f),
        };

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor) => TextGenerator.AnchorPivot(anchor);

        /// <summary>One quad per character from the generator, in units, as uGUI's Text does.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (font == null) return;
            m_DisableFontTextureRebuiltCallback = true;
            Rect inputRect = rectTransform.rect;
            cachedTextGenerator.Populate(text, GetGenerationSettings(inputRect.size));
            Vector2 pivot = GetTextAnchorPivot(alignment);
            var refPoint = new Vector2(pivot.x == 1 ? inputRect.xMax : inputRect.xMin, pivot.y == 0 ? inputRect.yMin : inputRect.yMax);
            Vector2 offset = PixelAdjustPoint(refPoint) - refPoint;
            IList<UIVertex> verts = cachedTextGenerator.verts;
            float unitsPerPixel = 1 / pixelsPerUnit;
            int vertCount = verts.Count - 4;
            var quad = new UIVertex[4];
            toFill.Clear();
            for (int i = 0; i < vertCount; ++i)
            {
                int q = i & 3;
                quad[q] = verts[i];
                quad[q].position *= unitsPerPixel;
                quad[q].position.x += offset.x;
                quad[q].position.y += offset.y;
                if (q == 3) toFill.AddUIVertexQuad(quad);
            }
            m_DisableFontTextureRebuiltCallback = false;
        }

        void IStandInClone.OnCloned() => m_TextCache = null;
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>interactable, and no CanvasGroup above (up to one that ignores its parents) turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }

        // Stand-in for a listener wired in the inspector: target's method gets each click or change (with
        // the new value where the method takes one); the target is an Object field, so Instantiate points it
        // at the copy.
        MonoBehaviour m_PersistentTarget;
        string m_PersistentMethod;

        public void AddPersistentListener(MonoBehaviour target, string method)
        {
            m_PersistentTarget = target;
            m_PersistentMethod = method;
        }

        protected void InvokePersistent(object value)
        {
            if (m_PersistentTarget == null) return;
            try
            {
                var m = m_PersistentTarget.GetType().GetMethod(m_PersistentMethod, System.Type.EmptyTypes);
                if (m != null) m.Invoke(m_PersistentTarget, null);
                else m_PersistentTarget.GetType().GetMethod(m_PersistentMethod, new[] { value.GetType() }).Invoke(m_PersistentTarget, new[] { value });
            }
            catch (System.Exception e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    public class Button : Selectable, IStandInClone
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>Stand-in for a tap on the button (the host's click): runs the onClick listeners if the
        /// button is active, enabled and interactable; returns whether it did.</summary>
        public bool Press()
        {
            if (!IsActive() || !IsInteractable()) return false;
            m_OnClick.Invoke();
            InvokePersistent(null);
            return true;
        }

        // Listeners added by code are not copied by Instantiate, as in Unity.
        void IStandInClone.OnCloned() => m_OnClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        float m_MaxValue = 1f, m_Value;
        bool m_WholeNumbers;

        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value, false); } }

        /// <summary>Clamped to 0..max (rounded with wholeNumbers); a change calls the inspector's listener.</summary>
        public float value { get => m_Value; set => Set(value, true); }

        void Set(float input, bool sendCallback)
        {
            // There is no minValue here. The range always runs from 0 to maxValue, or from
            // maxValue to 0 when maxValue is negative. uGUI's Slider clamps between its own
            // minValue and maxValue, and invokes its onValueChanged event, which this stub lacks.
            float v = Mathf.Clamp(input, Mathf.Min(0, m_MaxValue), Mathf.Max(0, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (!sendCallback) return;
            InvokePersistent(v);
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;

        /// <summary>
        /// The value is only clamped and no listener is called, whereas uGUI's Scrollbar invokes
        /// onValueChanged when the value changes.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Dropdown : Selectable, IStandInClone
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        /// <summary>The selected option's index, kept within the options (unchanged while there are none).</summary>
        public int value
        {
            get => m_Value;
            // A change calls no listener here, whereas uGUI's Dropdown invokes onValueChanged and
            // refreshes its shown caption.
            set
            {
                if (m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
            }
        }

        public void AddOptions(List<string> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); }

        void IStandInClone.OnCloned() => m_Options = new List<OptionData>(m_Options);
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        /// <summary>A change calls the inspector's onValueChanged listener, as uGUI's does.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                if (m_Text == (value ?? "")) return;
                m_Text = value ?? "";
                InvokePersistent(m_Text);
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
