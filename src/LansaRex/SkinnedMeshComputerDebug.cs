/*
 * Draws debug rays for the vertex normals that SkinnedMeshComputer produces, and lets a left click
 * pick one vertex to draw. Start subscribes DrawVertices to OnResultsReady, so rays are drawn only
 * when UpdateTransforms runs. A click bakes the current skinned pose into a temporary MeshCollider
 * and raycasts it from the mouse. It then stores the first vertex of the hit triangle as the
 * selection and destroys the temporary object.
 */
using UnityEngine;

namespace LansaRex
{
	/// <summary>
	/// Example debugging, not meant for release.
	/// </summary>
	public class SkinnedMeshComputerDebug : MonoBehaviour
	{
		/// <summary>
		/// -1 draws every vertex; any other value limits drawing to that index.
		/// </summary>
		private int m_SelectedIndex = -1;
	
		void Start () {
			var authoring = GetComponent<SkinnedMeshComputer>();
			authoring.OnResultsReady += DrawVertices;
		}

		void DrawVertices(SkinnedMeshComputer mesh) {

			// Only registered indices are written by UpdateTransforms; other entries keep their
			// zero defaults, so they give zero-length rays.
			for (var i = 0; i < mesh.vertexCount; i++) {
				if ( m_SelectedIndex != -1 && m_SelectedIndex != i ) {
					continue;
				}
				
				var origin = mesh.vertices[i];
				var normal = mesh.normals[i];
				var color = Color.green;
				Debug.DrawRay(origin, normal * 0.1f, color);
			}
		}

		private void Update()
		{
			if ( Input.GetMouseButtonDown(0) ) {
				
				var authoring = GetComponent<SkinnedMeshComputer>();

				var origMesh = new Mesh();
				authoring.skin.BakeMesh(origMesh);

				GameObject tmp = new GameObject();
				tmp.transform.position = authoring.transform.position;
				tmp.transform.rotation = authoring.transform.rotation;
				// Passing true keeps the world pose copied above while reparenting.
				tmp.transform.SetParent(authoring.transform.parent, true);

				var collider = tmp.AddComponent<MeshCollider>();
				collider.convex = false;
				collider.sharedMesh = origMesh;
				collider.convex = false;
				
				var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				if (collider.Raycast(ray, out var hit, 1000.0F)) {
					Debug.DrawLine(ray.origin, hit.point, Color.red, 0.5f);
					
					// Runs only for j = 0, so the first corner of the hit triangle is picked;
					// triangles holds three indices per triangle, so triangleIndex 4 reads entry
					// 12.
					for ( var j = 0; j < 1; j++ ) {
						// find indexed vertex
						var vertexIndex = origMesh.triangles[(hit.triangleIndex * 3) + j];
						Debug.Log("vertexIndex "+vertexIndex);
						
						m_SelectedIndex = vertexIndex;
						GameObject go = new GameObject("Result");
						// The position is set before parenting with worldPositionStays false, so
						// the baked vertex coordinate is kept as local to the computer's
						// transform.
						go.transform.localPosition = origMesh.vertices[vertexIndex];
						go.transform.SetParent(authoring.transform, false);
					}
				}

				DestroyImmediate(tmp);
			}
		}
	}
}
