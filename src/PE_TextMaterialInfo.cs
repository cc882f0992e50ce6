/*
 * UI mesh effect that logs, for every vertex in the text's triangle stream, its position, both UV
 * sets, normal, tangent, and color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PE_TextMaterialInfo : BaseMeshEffect
{
    public override void ModifyMesh(VertexHelper vh)
    {
        // Returns early when the effect is inactive or the mesh has no vertices, leaving the mesh
        // unchanged.
        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex>();
        // The triangle stream repeats shared vertices, so a quad logs six entries rather than
        // four.
        vh.GetUIVertexStream(vertexList);

        for (int i = 0; i < vertexList.Count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            Debug.Log("vertex " + i + " - pos: " + uiVertex.position + ", uv0: " + uiVertex.uv0.ToString("F5") +
                ", normal" + uiVertex.normal.ToString("F5") + ", tangent: " + uiVertex.tangent.ToString("F5") + ", uv1: " + uiVertex.uv1.ToString("F5") +
                ", color: " + uiVertex.color);
        }
    }



}
