// Stand-in for UnityEngine's text layout types: TextAnchor, wrap modes, UIVertex, TextGenerationSettings
// and TextGenerator. The generator lays text out with plain metrics (a glyph is half the font size wide,
// a full-width CJK glyph the whole size, a line is size x lineSpacing high), wraps at spaces (or inside a
// word that does not fit) when wrapping is on, and gives 4 vertices per character plus a final empty
// quad, as the uGUI generator of the game's Unity version does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color color;
        public Vector2 uv0;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public sealed class TextGenerator
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();

        public IList<UIVertex> verts => m_Verts;
        public int lineCount { get; private set; }

        internal static Vector2 AnchorPivot(TextAnchor anchor) =>
            new Vector2((int)anchor % 3 * 0.5f, 1f - (int)anchor / 3 * 0.5f);

        /// <summary>
        /// Unlike Unity's generator, this stub never reads the font, font style, rich-text flag or
        /// vertical overflow. Rich-text tags are laid out as ordinary glyphs rather than parsed,
        /// lines past the extents are kept, and the method returns true for every input.
        /// </summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            str ??= "";
            float size = settings.fontSize > 0 ? settings.fontSize : 14;
            float lineHeight = size * (settings.lineSpacing > 0 ? settings.lineSpacing : 1f);
            float scale = settings.scaleFactor > 0 ? settings.scaleFactor : 1f;
            Vector2 ext = settings.generationExtents;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && ext.x > 0;

            // Assign each character to a line.
            var lineOf = new int[str.Length];
            var widths = new List<float> { 0 };
            int line = 0, lineStart = 0, breakAt = -1;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                float adv = Advance(c, size);
                if (wrap && c != ' ' && c != '\n' && i > lineStart && widths[line] + adv > ext.x)
                {
                    int from = breakAt > lineStart ? breakAt : i;
                    line++;
                    widths.Add(0);
                    widths[line - 1] = 0;
                    for (int j = lineStart; j < from; j++) widths[line - 1] += Advance(str[j], size);
                    for (int j = from; j < i; j++) { lineOf[j] = line; widths[line] += Advance(str[j], size); }
                    lineStart = from;
                    breakAt = -1;
                }
                lineOf[i] = line;
                widths[line] += adv;
                if (c == ' ') breakAt = i + 1;
                if (c == '\n')
                {
                    line++;
                    widths.Add(0);
                    lineStart = i + 1;
                    breakAt = -1;
                }
            }
            lineCount = line + 1;

            Vector2 anchor = AnchorPivot(settings.textAnchor);
            float xMin = -settings.pivot.x * ext.x;
            float yMax = (1 - settings.pivot.y) * ext.y;
            float top0 = yMax - (ext.y - lineCount * lineHeight) * (1 - anchor.y);
            var penX = new float[lineCount];
            for (int k = 0; k < lineCount; k++) penX[k] = xMin + (ext.x - widths[k]) * anchor.x;

            float x = xMin, bottom = top0 - lineHeight;
            for (int i = 0; i < str.Length; i++)
            {
                int k = lineOf[i];
                float adv = Advance(str[i], size);
                float top = top0 - k * lineHeight;
                x = penX[k];
                bottom = top - lineHeight;
                AddQuad(x, top, x + adv, bottom, scale, settings.color);
                penX[k] += adv;
                x = penX[k];
            }
            AddQuad(x, bottom + lineHeight, x, bottom, scale, settings.color);
            return true;
        }

        static float Advance(char c, float size) => c == '\n' ? 0 : c >= '\u2E80' ? size : size * 0.5f;

        void AddQuad(float x0, float y0, float x1, float y1, float scale, Color color)
        {
            void Add(float x, float y, float u, float v) =>
                m_Verts.Add(new UIVertex { position = new Vector3(x * scale, y * scale, 0), normal = new Vector3(0, 0, -1), color = color, uv0 = new Vector2(u, v) });
            Add(x0, y0, 0, 1);
            Add(x1, y0, 1, 1);
            Add(x1, y1, 1, 0);
            Add(x0, y1, 0, 0);
        }
    }
}
