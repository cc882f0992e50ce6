using System;
using System.Linq;
using Frantics.Avatars;
using UnityEngine;

namespace LansaRex {
	/// <summary>
	/// Attach to a mesh rig that uses a SkinnedMeshRenderer. 
	/// Provides direct access to vertex position, normal, tangent without skinning errors.
	/// Use when applying an existing customization without adding/moving vertices.
	/// </summary>
	public class SkinnedMeshComputer : MonoBehaviour, ITransformCustomizable
	{
		internal Mesh mesh;
		internal SkinnedMeshRenderer skin;
		internal int vertexCount;

		// these are not set via mesh.<xxx> methods but managed manually
		internal Vector3[] bindVertices; // original bind vertices
		internal Vector3[] bindNormals; // original bind normals
		// these hold results per frame/ buffered
		internal Vector3[] vertices;
		internal Vector3[] normals;

		[NonSerialized] public Action<SkinnedMeshComputer> OnResultsReady = null;
		
		Matrix4x4[] meshBindPoses;
		Matrix4x4[] boneMatrices; 
		BoneWeight[] boneWeights; // 4 floats for weights, 4 ints for indices
		
		GameObject m_ColliderObject;

		/// <summary>
		/// Indices of vertices skinned each update; starts empty, so by default no vertex is
		/// computed.
		/// </summary>
		int[] m_TrackedVertices = new int[0];

		public bool IsActiveAndEnabled => isActiveAndEnabled;
		/// <summary>
		/// The controller orders updates by this value when it runs customizable transforms.
		/// </summary>
		public int UpdateOrder => 10;

		public void RegisterForPositionUpdate(int vertexIndex)
		{
			// Duplicates are skipped so a vertex is never skinned twice per update. The array is
			// replaced, not grown in place.
			if ( !m_TrackedVertices.Contains(vertexIndex) ) {
				m_TrackedVertices = m_TrackedVertices.Add(vertexIndex);
			}
		}
		
		/// <summary>
		/// Builds a hidden child object holding a static MeshCollider from a bake of the shared
		/// mesh, for raycasts against the skin.
		/// </summary>
		public void InitCollider() {
			
			m_ColliderObject = new GameObject();

			// Synchronize the baked mesh with whatever the SkinnedMeshRenderer's sharedMesh is - even when initializing before camera is activated
			var skinnedMeshRendererTmp = m_ColliderObject.AddComponent<SkinnedMeshRenderer>();
			skinnedMeshRendererTmp.sharedMesh = skin.sharedMesh;
			var mesh = new Mesh();
			skinnedMeshRendererTmp.BakeMesh(mesh);

			var meshCollider = m_ColliderObject.AddComponent<MeshCollider>();
			meshCollider.sharedMesh = mesh;
			meshCollider.convex = false;
			m_ColliderObject.transform.SetParent(transform, false);
			
			// The temporary renderer is only needed for the bake; the collider keeps its own
			// reference to the baked mesh.
			DestroyImmediate(skinnedMeshRendererTmp);
			
			//the collider gameobject gets set inactive
			m_ColliderObject.SetActive(false);
		}
		
		public GameObject GetMeshColliderObject() {
			return m_ColliderObject;
		}
		
		/// <summary>
		/// Only valid for registered vertices after UpdateTransforms has run; other entries stay at
		/// zero.
		/// </summary>
		public Vector3 PositionOfVertex(int vertexIndex)
		{
			return vertices[vertexIndex];
		}

		public Vector3 NormalOfVertex(int vertexIndex)
		{
			return normals[vertexIndex];
		}
		
		// ==========================================================
		// setup
		//
		void Awake()
		{
			skin = GetComponent<SkinnedMeshRenderer>();

			// Bind data is read from the shared mesh, so a customization applied to it afterwards
			// needs a fresh read of these arrays.
			mesh = skin.sharedMesh;
			vertexCount = mesh.vertexCount;
			
			vertices = new Vector3[vertexCount];
			normals = new Vector3[vertexCount];
            
			meshBindPoses = mesh.bindposes;
			// One matrix per bone; bind poses are indexed with the same bone index, so both arrays
			// must match in length.
			boneMatrices = new Matrix4x4[skin.bones.Length];
            
			boneWeights = mesh.boneWeights;

			// get bind vertices and normals - these include any applied mesh customization
			bindVertices = mesh.vertices;
			bindNormals = mesh.normals;
		}

		/// <summary>
		/// Called after a new mesh has been customized.
		/// </summary>
		public void Initialize()
		{
			
		}

		/// <summary>
		/// Drops every tracked vertex; positions already computed remain in the result arrays.
		/// </summary>
		public void ClearData()
		{
			m_TrackedVertices = new int[0];
		}

		// ==========================================================
		// public api
		//
		public void UpdateTransforms()
		{
			var bones = skin.bones;
			for (var i = 0; i < boneMatrices.Length; i++)
			{
				// Bone world matrix times bind pose moves a bind-space vertex to the bone's
				// current world pose.
				boneMatrices[i] = bones[i].localToWorldMatrix * meshBindPoses[i];
			}

			// linear weighted skinning of tracked vertices
			var skinMatrix = new Matrix4x4();
			for ( var i = 0; i < m_TrackedVertices.Length; i++ ) {
				var index = m_TrackedVertices[i];
				var weight = boneWeights[index];
				
				// weighted linear blend of bone matrices
				var m0 = boneMatrices[weight.boneIndex0];
				var m1 = boneMatrices[weight.boneIndex1];
				var m2 = boneMatrices[weight.boneIndex2];
				var m3 = boneMatrices[weight.boneIndex3];
				
				// Blends all 16 entries; with weights 0.5 and 0.5 over two bones each entry is
				// their average. Weights are assumed to sum to 1.
				for ( var n = 0; n < 16; n++ ) {
					skinMatrix[n] = m0[n] * weight.weight0 + m1[n] * weight.weight1 + m2[n] * weight.weight2 + m3[n] * weight.weight3;
				}
				
				vertices[index] = skinMatrix.MultiplyPoint3x4(bindVertices[index]);
				// Normalized because a blended matrix can scale the normal.
				normals[index] = skinMatrix.MultiplyVector(bindNormals[index]).normalized;
			}

			// Listeners run after every tracked vertex is updated, so they see a consistent frame.
			if ( OnResultsReady != null ) {
				OnResultsReady(this);
			}
		}
	}
}
