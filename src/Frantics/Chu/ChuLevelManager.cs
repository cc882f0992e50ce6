/*
 * Builds the vertical level for a round. InitialiseLevel resets the movement frame, takes a start
 * height per round from ChuRules, moves the start segment there and stacks segment prefabs below
 * it. It then enables one round layout, normal or wide by player count, whose TranslateOnAxis
 * stays off until SetItemsMoving(true). Each created segment gets generated meshes for its
 * NiPolygon children, and segments from the previous call are destroyed first, so it can be called
 * every round.
 */
using System;

using GalvoNor;
using UnityEngine;

using System.Collections.Generic;
using JetBrains.Annotations;

namespace Frantics.Chu
{
	public class ChuLevelManager : BaseGameObject, IChuSceneContextInjector
	{
		[SerializeField]
		[Header("Scene references")]
		private GameObject m_StartSegment = null;

		[SerializeField]
		private List<GameObject> m_RoundLayouts = new List<GameObject>();
        [SerializeField]
        private List<GameObject> m_RoundLayoutsWide = new List<GameObject>();
        [SerializeField]
		[Header("Prefabs")]
		private GameObject m_StartLoopingSegment = null;
		
		[SerializeField]
		private GameObject m_StartToMidTransitionSegment = null;

		[SerializeField]
		private GameObject m_MidLoopingSegment = null;

		[SerializeField]
		private GameObject m_MidToEndTransitionSegment = null;

		List<GameObject> m_CreatedSegments = new List<GameObject>();

        TranslateOnAxis m_CurrentTranslationScript;
        
		public ChuServerSceneContext ChuSceneContext { get; set; }

		protected override void Awake()
		{
			base.Awake();

			this.Inject(gameObject);

			// Every layout starts inactive; InitialiseLevel switches on at most one.
			m_RoundLayouts.ForEach(l => l.SetActive(false));
            m_RoundLayoutsWide.ForEach(l => l.SetActive(false));
        }

		protected override void Start()
		{
			base.Start();
		}

		public void InitialiseLevel(int currentRound)
		{
			ChuSceneContext.PlayerMovementFrame.Reset();
			
			// Round index is clamped, e.g. with 3 start heights round 5 uses the last one.
			float height = ChuRules.Instance.StartHeightsPerRound[Mathf.Clamp(currentRound, 0, ChuRules.Instance.StartHeightsPerRound.Count - 1)];
			
			D.GameLog("Level initialised for round: " + currentRound + "| height: " + height);
			
			m_StartSegment.transform.position = Vector3.up*height;

			CreateLevelSegmentsForHeight(height);

			bool wideLevel = ChuSceneContext.PlayerManager.PlayerCount >= ChuRules.Instance.MinPlayersForWideLevel;

			m_RoundLayouts.ForEach(l => l.SetActive(false));
			m_RoundLayoutsWide.ForEach(l => l.SetActive(false));

			if (!wideLevel)
			{
				// The layout index is not clamped: a round past the list end only logs a warning,
				// and m_CurrentTranslationScript keeps what it held before.
				if (currentRound >= m_RoundLayouts.Count)
				{
					D.GameWarning("No object layout for round: " + currentRound);
				}
				else 
				{
					m_RoundLayouts[currentRound].SetActive(true);

					// Each layout root needs a TranslateOnAxis; it is disabled here so items wait
					// for SetItemsMoving.
					m_CurrentTranslationScript = m_RoundLayouts[currentRound].GetComponent<TranslateOnAxis>();
					m_CurrentTranslationScript.SetTranslationSpeed(ChuRules.Instance.ItemMovementSpeed);
					m_CurrentTranslationScript.enabled = false;
				}
			}
			else
			{
				if (currentRound >= m_RoundLayoutsWide.Count)
				{
					D.GameWarning("No object wide layout for round: " + currentRound);
				}
				else
				{
					m_RoundLayoutsWide[currentRound].SetActive(true);

					m_CurrentTranslationScript = m_RoundLayoutsWide[currentRound].GetComponent<TranslateOnAxis>();
					m_CurrentTranslationScript.SetTranslationSpeed(ChuRules.Instance.ItemMovementSpeed);
					m_CurrentTranslationScript.enabled = false;
				}
			}

		}

		public void SetItemsMoving(bool moving)
		{
			// Acts on the translation script chosen by the latest InitialiseLevel.
			m_CurrentTranslationScript.enabled = moving;
		}

		private void CreateLevelSegmentsForHeight(float height)
		{
			// Segments start two SegmentHeight steps below the start height. Example: height 100,
			// SegmentHeight 10, threshold 15 gives 80, then (80 - 15) / 10 = 6.5, truncated to 6.
			float heightToCreateSegmentsFor = height - ChuRules.Instance.SegmentHeight * 2f;
						
			D.GameLog("Height to create segments for: " + heightToCreateSegmentsFor);
			float numSegmentsCalc = (heightToCreateSegmentsFor - ChuRules.Instance.MidEndSegmentHeightThreshold) / ChuRules.Instance.SegmentHeight;
			int numSegments = (int)numSegmentsCalc;
			D.GameLog("Num segments: " + numSegments);

			for (int i = 0; i < m_CreatedSegments.Count; ++i)
			{
				Destroy(m_CreatedSegments[i].gameObject);
			}
			m_CreatedSegments.Clear();

			// Of numSegments - 1 looping segments, the start share is rounded up: with 6 and a 0.5
			// share, ceil(2.5) = 3 start and 2 mid. Each segment sits SegmentHeight below the last
			// (80, 70, 60 start, 50 transition, 40, 30 mid, 20 end), numSegments + 1 in all. With
			// numSegments 0 or less both loops are skipped, but both transitions are still made.
			int numStartLoopingSegments = Mathf.CeilToInt((numSegments - 1) * ChuRules.Instance.StartLoopSegmentPercentage);
			int numMidLoopingSegments = (numSegments - 1) - numStartLoopingSegments;
			
			for (; numStartLoopingSegments > 0; --numStartLoopingSegments)
			{
				CreateSegmentAtHeight(heightToCreateSegmentsFor, m_StartLoopingSegment);
				heightToCreateSegmentsFor -= ChuRules.Instance.SegmentHeight;
			}

			CreateSegmentAtHeight(heightToCreateSegmentsFor, m_StartToMidTransitionSegment);
			heightToCreateSegmentsFor -= ChuRules.Instance.SegmentHeight;

			for (; numMidLoopingSegments > 0; --numMidLoopingSegments)
			{
				CreateSegmentAtHeight(heightToCreateSegmentsFor, m_MidLoopingSegment);
				heightToCreateSegmentsFor -= ChuRules.Instance.SegmentHeight;
			}
			
			CreateSegmentAtHeight(heightToCreateSegmentsFor, m_MidToEndTransitionSegment);
		}

		private void CreateSegmentAtHeight(float height, GameObject prefab)
		{
			// Parented to this object, then placed on the world Y axis at x and z zero.
			var createdSegment = Instantiate(prefab, transform);
			createdSegment.transform.position = Vector3.up*height;

			var niPolygons = createdSegment.GetComponentsInChildren<NiPolygon>();
			foreach (var niPolygon in niPolygons)
			{
				Remesh(niPolygon);
				// The MeshFilter must point at the regenerated mesh, or the prefab's own mesh
				// would be drawn.
				niPolygon.GetComponent<MeshFilter>().sharedMesh = niPolygon.mesh;
			}

			m_CreatedSegments.Add(createdSegment);
		}

		/// <summary>
		/// Vertices form rings of one entry per meta point: inner points if useInnerPolygon, else
		/// base points; then base points if inner is used; then outer points if useOuterPolygon.
		/// Walls join each ring to the next with two triangles per edge. With 4 points and both
		/// options, indices 0-3 are inner, 4-7 base and 8-11 outer.
		/// </summary>
		public void Remesh(NiPolygon niPolygon)
		{
			if (niPolygon.mesh == null)
			{
				niPolygon.mesh = new Mesh();
				niPolygon.mesh.name = "Generated Mesh";
			}

			// Cleared before the early return, so fewer than 3 points or no enabled part leaves an
			// empty mesh.
			niPolygon.mesh.Clear();

			int numMetaPoints = niPolygon.metaPoints.Count;
			if (numMetaPoints < 3 ||
			    (!niPolygon.useInnerPolygon && !niPolygon.useOuterPolygon && !niPolygon.fillPolygon))
				return;

			var vertices = new List<Vector2>();
			var triangles = new List<int>();
			var uvs = new List<Vector2>();
			var normals = new List<Vector3>();
			var colours = new List<Color>();

			for (var i = 0; i < numMetaPoints; i++)
			{
				if (niPolygon.useInnerPolygon)
				{
					vertices.Add(niPolygon.metaPoints[i].innerPoint.position);
					colours.Add(niPolygon.metaPoints[i].innerPoint.color);
					// With an inner ring the base point is skipped here and added as the second
					// ring below.
					continue;
				}

				vertices.Add(niPolygon.metaPoints[i].point.position);
				colours.Add(niPolygon.metaPoints[i].point.color);
			}

			// fill in middle
			if (niPolygon.fillPolygon)
			{
                // Runs before any later ring is added, so only the first ring is filled.
                triangles.AddRange(Triangulator.Triangulate(vertices));
			}

			// fill walls from inner to outer
			if (niPolygon.useInnerPolygon)
			{
				for (var i = 0; i < numMetaPoints; i++)
				{
					vertices.Add(niPolygon.metaPoints[i].point.position);
					colours.Add(niPolygon.metaPoints[i].point.color);
				}

				// An open polygon drops the last edge, the one that wraps from the last point back
				// to index 0.
				for (var i = 0; i < numMetaPoints - (niPolygon.closePolygon ? 0 : 1); i++)
				{
					var i0 = i + 0;
					var i1 = (i + 1) % numMetaPoints;
					var i2 = i0 + numMetaPoints;
					var i3 = i1 + numMetaPoints;
					triangles.AddRange(new[] {i0, i2, i1, i2, i3, i1});
				}
			}

			// fill walls between points and outer polygon
			if (niPolygon.useOuterPolygon)
			{
				for (var i = 0; i < numMetaPoints; i++)
				{
					vertices.Add(niPolygon.metaPoints[i].outerPoint.position);
					colours.Add(niPolygon.metaPoints[i].outerPoint.color);
				}

				for (var i = 0; i < numMetaPoints - (niPolygon.closePolygon ? 0 : 1); i++)
				{
					// The outer walls start from the base ring, which is offset by numMetaPoints
					// when an inner ring comes first.
					var i0 = i + (niPolygon.useInnerPolygon ? numMetaPoints : 0);
					var i1 = (i + 1) % numMetaPoints + (niPolygon.useInnerPolygon ? numMetaPoints : 0);
					var i2 = i0 + numMetaPoints;
					var i3 = i1 + numMetaPoints;
					triangles.AddRange(new[] {i0, i2, i1, i2, i3, i1});
				}
			}

			// offset the UV coordinates
			for (var i = 0; i < vertices.Count; i++)
			{
				// UVs come from position: moved by uvPosition, rotated by uvRotation degrees
				// around Z, then divided per axis by uvScale.
				var newUv = new Vector2(vertices[i].x, vertices[i].y);
				newUv += niPolygon.uvPosition;
				newUv = Quaternion.Euler(0, 0, niPolygon.uvRotation) * newUv;
				newUv = new Vector2(newUv.x / niPolygon.uvScale.x, newUv.y / niPolygon.uvScale.y);
				uvs.Add(newUv);
			}

			// calculate normals
			for (var i = 0; i < vertices.Count; i++)
			{
				// Every vertex gets the same flat normal facing -Z.
				normals.Add(Vector3.back);
			}

			// apply mesh
            Vector3[] vertices3D = new Vector3[vertices.Count];
            // The 2D positions become 3D with z = 0.
            for (int i = 0; i < vertices.Count; ++i)
            {
                vertices3D[i] = vertices[i];
            }

            niPolygon.mesh.vertices  = vertices3D;
			niPolygon.mesh.uv        = uvs.ToArray();
			niPolygon.mesh.triangles = triangles.ToArray();
			niPolygon.mesh.normals   = normals.ToArray();
			niPolygon.mesh.colors    = colours.ToArray();            
			// Tangents are solved last because they need the positions, UVs, normals and triangles
			// already on the mesh.
			TangentSolver.SolveTangents(niPolygon.mesh);
		}
	}
}
