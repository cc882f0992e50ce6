using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text mesh effect for the effect test scene: each glyph quad is lifted along a sine wave whose
/// height is m_size, e.g. m_size 10 moves the glyphs between -10 and +10 units. The mesh is only
/// rebuilt when the Graphic's vertices are marked dirty (see PE_FancyTextTest).
/// </summary>
public class PE_FancyTextEffect : BaseMeshEffect
{
    #region Settings

    // Vertices per glyph quad in the vertex list of a UI text.
    private const int c_verticesPerGlyph = 4;

    // Phase step between neighbouring glyphs, in radians.
    private const float c_wavePhaseStep = 0.5f;

    /// <summary>Height of the wave in mesh units; PE_FancyTextTest drives it from 0 to 100.</summary>
    public float m_size = 10.0f;

    #endregion

    #region Properties

    /// <summary>The Graphic whose mesh this effect edits.</summary>
    public Graphic Gfx
    {
        get
        {
            return graphic;
        }
    }

    #endregion

    #region BaseMeshEffect

    public override void ModifyMesh(VertexHelper vh)
    {
        // Skip when the effect is disabled or the mesh is empty.
        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }

        UIVertex vertex = new UIVertex();
        for (int i = 0; i < vh.currentVertCount; i++)
        {
            vh.PopulateUIVertex(ref vertex, i);
            // All four corners of a glyph share its offset, so the glyph moves without distorting.
            int glyphIndex = i / c_verticesPerGlyph;
            vertex.position.y += Mathf.Sin(glyphIndex * c_wavePhaseStep) * this.m_size;
            vh.SetUIVertex(vertex, i);
        }
    }

    #endregion
}
