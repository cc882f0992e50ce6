/*
 * Keeps registered transforms inside a fixed rectangle on the x–z plane by wrapping any that cross
 * an edge to the opposite side. Objects are added, removed or all cleared through events, each
 * with an extra size that shrinks its allowed area. CheckObjectBounds must be called from outside,
 * since nothing here runs it each frame.
 */
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Psycho
{
	public class PsychoBoundsManager : BaseGameObject
	{
		public class KeepObjectInBounds : KNBaseEvent
		{
			public Transform objTransform;
			public float additionalSize;
		};

		public class StopKeepObjectInBounds : KNBaseEvent
		{
			public Transform objTransform;
		};

		public class ClearAllObjects : KNBaseEvent
		{

		};

		private Dictionary<Transform, float> m_Objects;
		private Vector2 m_Bounds;

		public PsychoBoundsManager()
		{
			m_Objects = new Dictionary<Transform, float>();
			// Half-extents: x spans -19.3 to 19.3 and z spans -11.5 to 11.5.
			m_Bounds = new Vector2(19.3f, 11.5f);
		}

		protected override void Awake()
		{
			base.Awake();

			KNEvents.Instance.AddListener<KeepObjectInBounds>(OnKeepObjectInBounds);
			KNEvents.Instance.AddListener<StopKeepObjectInBounds>(OnStopKeepObjectInBounds);
			KNEvents.Instance.AddListener<ClearAllObjects>(OnClearObjects);

		}

		protected override void Start()
		{
			base.Start();
		}

		public void CheckObjectBounds()
		{
			if (m_Objects.Count != 0)
			{
				foreach (var obj in m_Objects)
				{
					Vector3 objPos = obj.Key.position;
					float objAditionalSize = obj.Value;

					//Right side
					if (objPos.x + objAditionalSize > m_Bounds.x)
					{
						// Wraps by the full width less twice the extra size: with size 1, x at
						// 19.0 (19 + 1 > 19.3) moves by 38.6 - 2 = 36.6 to -17.6, just inside the
						// left edge.
						objPos.x -= m_Bounds.x * 2 - objAditionalSize * 2;
					}
					//Left side
					else if (objPos.x - objAditionalSize < -m_Bounds.x)
					{
						objPos.x += m_Bounds.x * 2 - objAditionalSize * 2;
					}

					//Top side
					if (objPos.z + objAditionalSize > m_Bounds.y)
					{
						objPos.z -= m_Bounds.y * 2 - objAditionalSize * 2;
					}
					//Bottom side
					else if (objPos.z - objAditionalSize < -m_Bounds.y)
					{
						objPos.z += m_Bounds.y * 2 - objAditionalSize * 2;
					}

					obj.Key.position = objPos;
				}
			}
		}

		private void OnClearObjects(ClearAllObjects e)
		{
			m_Objects.Clear();
		}

		private void OnKeepObjectInBounds(KeepObjectInBounds e)
		{
			// Duplicate registrations are ignored, so the first extra size stays.
			if (m_Objects.ContainsKey(e.objTransform) == false)
				m_Objects.Add(e.objTransform, e.additionalSize);
		}

		private void OnStopKeepObjectInBounds(StopKeepObjectInBounds e)
		{
			if (m_Objects.ContainsKey(e.objTransform))
				m_Objects.Remove(e.objTransform);
		}
	}
}
