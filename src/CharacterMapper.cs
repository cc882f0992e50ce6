/*
 * Bakes each vertex's world height into its mesh as a gray value from 0 to 1, stored both as
 * vertex color and as the U coordinate of UV set UVChannel. CreateUVMap gathers the meshes of
 * child skinned renderers and mesh filters and finds the lowest and highest world y across all of
 * them. It then remaps every vertex between those two heights. Start first keeps skinned meshes
 * from being culled, then bakes once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterMapper : MonoBehaviour {

	public bool debugText;
	public int UVChannel = 3;

	[HideInInspector]
	public List<Vector3> verts = new List<Vector3>();
	[HideInInspector]
	public List<Color> Colors = new List<Color>();

	void Start () {
		foreach(SkinnedMeshRenderer skmesh in GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			skmesh.updateWhenOffscreen = true;
			// A box 10000 units wide around the local origin keeps the renderer from being culled
			// by its bounds.
			skmesh.localBounds = new Bounds(Vector3.zero, Vector3.one*10000);
		}
		// Overrides any inspector value, so the bake always writes UV set 2.
		UVChannel = 2;
		CreateUVMap();
	}

	public void CreateUVMap()
	{
		verts = new List<Vector3>();
		Colors = new List<Color>();
		float lowerlimit = -10000000000;
		float upperLimits = 10000000000;

        
		SkinnedMeshRenderer[] skinnedMeshes = GetComponentsInChildren<SkinnedMeshRenderer>();
		MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

		// Runs parallel to meshes: index k holds the transform whose TransformPoint maps meshes[k]
		// into world space.
		List<Transform> Transs = new List<Transform>();
		List<Mesh> meshes = new List<Mesh>();

		foreach(SkinnedMeshRenderer skinned in skinnedMeshes)
		{
			meshes.Add(skinned.sharedMesh);
		   	Transs.Add(skinned.transform);
		}
		foreach(MeshFilter filter in meshFilters)
		{
			meshes.Add(filter.sharedMesh);
			Transs.Add(filter.transform);
		}

		int modifier =0;
		foreach(Mesh mesh in meshes)
		{
			foreach(Vector3 vert in mesh.vertices)
			{
				// Despite the names, lowerlimit ends up as the highest world y and upperLimits as
				// the lowest.
				if(Transs[modifier].TransformPoint(vert).y > lowerlimit)
					lowerlimit = Transs[modifier].TransformPoint(vert).y;
				if(Transs[modifier].TransformPoint(vert).y < upperLimits)
					upperLimits = Transs[modifier].TransformPoint(vert).y;

				verts.Add(Transs[modifier].TransformPoint(vert));
			}
			modifier++;
		}

		for(int j=0; j<meshes.Count; j++)
		{
						List<Vector2> uv = new List<Vector2>();
						Color[] vertcolors= new Color[meshes[j].vertices.Length];
						for(int i=0;i< meshes[j].vertices.Length ; i++)
						{ 
								float RemappedValue = Remap(Transs[j].TransformPoint(meshes[j].vertices[i]).y, upperLimits, lowerlimit); 
								vertcolors[i] = new Color(RemappedValue,RemappedValue,RemappedValue); 
								Colors.Add(new Color(RemappedValue,RemappedValue,RemappedValue)); 
								uv.Add(new Vector2(RemappedValue, 0.5f));
						} 
						// These writes change the shared mesh assets, so every object that uses
						// the same mesh sees them.
						meshes[j].colors = vertcolors; 
						meshes[j].SetUVs(UVChannel, uv); 
						meshes[j].RecalculateNormals();
		}
	}

	/// <summary>
	/// Linear map from minHeight..maxHeight to 0..1; with heights from 0 to 2, a vertex at y = 0.5
	/// gives 0.25.
	/// </summary>
	float Remap (float Value, float minHeight, float maxHeight)
	{ 
		float from1 = minHeight; 
		float to1 = maxHeight; 
		float from2 = 0f; 
		float to2 = 1f; 
		return from2 + (Value-from1)*(to2-from2)/(to1-from1);
	}

}
