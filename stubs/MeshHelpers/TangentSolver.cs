// Stand-in for the outside TangentSolver helper: really computes per-vertex tangents from positions, normals, uv and triangles.
using UnityEngine;

public static class TangentSolver
{
    /// <summary>
    /// Sets mesh.tangents: for each vertex the uv-aligned direction of increasing u, made orthogonal to the normal,
    /// with w = +1 or -1 giving the handedness of the bitangent (direction of increasing v).
    /// </summary>
    public static void SolveTangents(Mesh mesh)
    {
        Vector3[] vertices = mesh.vertices;
        Vector3[] normals = mesh.normals;
        Vector2[] uv = mesh.uv;
        int[] triangles = mesh.triangles;
        int vertexCount = vertices.Length;

        var tan1 = new Vector3[vertexCount];
        var tan2 = new Vector3[vertexCount];

        if (uv.Length == vertexCount)
        {
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                int i1 = triangles[t];
                int i2 = triangles[t + 1];
                int i3 = triangles[t + 2];

                Vector3 e1 = vertices[i2] - vertices[i1];
                Vector3 e2 = vertices[i3] - vertices[i1];
                float s1 = uv[i2].x - uv[i1].x;
                float s2 = uv[i3].x - uv[i1].x;
                float t1 = uv[i2].y - uv[i1].y;
                float t2 = uv[i3].y - uv[i1].y;

                float det = s1 * t2 - s2 * t1;
                if (Mathf.Abs(det) < 1e-12F)
                {
                    continue;
                }
                float r = 1F / det;

                Vector3 sdir = (e1 * t2 - e2 * t1) * r;
                Vector3 tdir = (e2 * s1 - e1 * s2) * r;

                tan1[i1] += sdir;
                tan1[i2] += sdir;
                tan1[i3] += sdir;
                tan2[i1] += tdir;
                tan2[i2] += tdir;
                tan2[i3] += tdir;
            }
        }

        var tangents = new Vector4[vertexCount];
        for (int i = 0; i < vertexCount; i++)
        {
            Vector3 n = i < normals.Length ? normals[i] : Vector3.zero;
            Vector3 t = tan1[i];

            // Gram-Schmidt: remove the normal's part so the tangent lies in the surface.
            Vector3 tangent = (t - n * Vector3.Dot(n, t)).normalized;
            float w = Vector3.Dot(Vector3.Cross(n, t), tan2[i]) < 0F ? -1F : 1F;
            tangents[i] = new Vector4(tangent.x, tangent.y, tangent.z, w);
        }

        mesh.tangents = tangents;
    }
}
