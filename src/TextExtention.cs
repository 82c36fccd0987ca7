using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spaces are swapped for a placeholder before layout so that the generator cannot wrap at them.
/// The placeholder glyphs are then left out of the mesh, which leaves gaps.
/// </summary>
public class TextExtention : Text
{
    private int[]    m_whiteSpaceIndexies;      // スペースがあるindex配列
    private const char m_tempCharacter = '|';   // TextGeneratorによる改行を無視されるために挿入しておく対象の文字
    private readonly UIVertex[] m_TempVerts = new UIVertex[4];   // Populate to be used for the affected letter
    [NonSerialized] private string m_replacedText = string.Empty;

    [Tooltip( "半角スペースで自動改行する機能を無効にするか" )]
	[SerializeField]
    private bool m_isIgnoreAutoSpaceNewLine = true;

    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        // With the flag off, this behaves as a plain Text and the text is not rewritten.
        if (!m_isIgnoreAutoSpaceNewLine)
        {
            base.OnPopulateMesh(toFill);
            return;
        }
        
        if (font == null)
            return;
		
        // m_Text keeps its spaces (it is what the scene saves); the generator gets a copy with
        // placeholders. "a b c" gives indices {1,3} and the copy "a|b|c".
        if (m_Text != m_replacedText)
        {
            m_whiteSpaceIndexies  = this.AnyIndexOf(m_Text, ' ');
            m_replacedText        = m_Text.Replace(' ', m_tempCharacter);
        }

        // We don't care if we the font Texture changes while we are doing our Update.
        // The end result of cachedTextGenerator will be valid for this instance.
        // Otherwise we can get issues like Case 619238.
        m_DisableFontTextureRebuiltCallback = true;

        Vector2 extents = rectTransform.rect.size;

        var settings = GetGenerationSettings(extents);
        cachedTextGenerator.Populate(m_replacedText, settings);

        Rect inputRect = rectTransform.rect;

        // get the text alignment anchor point for the text in local space
        Vector2 textAnchorPivot = GetTextAnchorPivot(alignment);
        Vector2 refPoint = Vector2.zero;
        // Right alignment anchors on xMax and bottom alignment on yMin. Everything else uses xMin
        // and yMax.
        refPoint.x = (textAnchorPivot.x == 1 ? inputRect.xMax : inputRect.xMin);
        refPoint.y = (textAnchorPivot.y == 0 ? inputRect.yMin : inputRect.yMax);

        // Determine fraction of pixel to offset text mesh.
        Vector2 roundingOffset = PixelAdjustPoint(refPoint) - refPoint;

        // Apply the offset to the vertices
        IList<UIVertex> verts                       = cachedTextGenerator.verts;
        float unitsPerPixel                         = 1 / pixelsPerUnit;
        // The last four vertices, one quad, are not drawn.
        int vertCount                               = verts.Count - 4;

        toFill.Clear();
        if (roundingOffset != Vector2.zero)
        {
            for (int i = 0; i < vertCount; ++i)
            {
                // i & 3 is i mod 4, the vertex's place in its quad. A quad is emitted once its
                // fourth vertex is filled.
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex]           = verts[i];
                // Converts pixels to units: with pixelsPerUnit 2, a position of 10 becomes 5.
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                m_TempVerts[tempVertsIndex].position.x += roundingOffset.x;
                m_TempVerts[tempVertsIndex].position.y += roundingOffset.y;
                if (tempVertsIndex == 3)
                {
                    // The quad index is compared with character positions. This assumes one quad
                    // per character. For example, i = 7 is quad 1, which is skipped when index 1
                    // held a space.
                    var match  = i / 4;
                    if (this.IsMatchTempIndex(match))
                    {
                        continue;
                    }
                    toFill.AddUIVertexQuad(m_TempVerts);
                }
            }
        }
        else
        {
            for (int i = 0; i < vertCount; ++i)
            {
                int tempVertsIndex = i & 3;
                m_TempVerts[tempVertsIndex] = verts[i];
                m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
                if (tempVertsIndex == 3)
                {
                    var match  = i / 4;
                    if (this.IsMatchTempIndex(match))
                    {
                        continue;
                    }
                    toFill.AddUIVertexQuad(m_TempVerts);
                }
            }
        }
        m_DisableFontTextureRebuiltCallback = false;
    }

    private int[] AnyIndexOf(string text, char temp = ' ')
    {
        var list = new List<int>();
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] == temp)
                list.Add(i);
        }
        return list.ToArray();
    }

    private bool IsMatchTempIndex(int index)
    {
        if (m_whiteSpaceIndexies == null)
        {
            return false;
        }

        var ret = 0 <= Array.IndexOf(m_whiteSpaceIndexies, index);
        return ret;
    }
}
