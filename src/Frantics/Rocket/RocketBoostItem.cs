/*
 * Base for rocket parts that carry a boost item. It reports the BOOST_ITEM part type, lazily
 * caches its Rigidbody, and stores the player and scene context handed to Initialize, which
 * subclasses override while calling base first.
 */
namespace Frantics.Rocket
{
	using System;
	using Boosts;
	using GalvoNor;
	using UnityEngine;

	public class RocketBoostItem : BaseGameObject, IRocketPart
	{
		[Serializable]
		public enum BoostItemType : byte
		{
			POINTY_HAT,
		}

		private Rigidbody	m_Body;

		[SerializeField]
		private string		m_DisplayName;
		[SerializeField]
		private BoostItemType	m_Type;

		private RocketPlayer		m_Player;
		private RocketServerSceneContext	m_SceneContext;

		public RocketPartType	PartType
		{
			get { return RocketPartType.BOOST_ITEM; }
		}
		
		public Rigidbody Body
		{
			get
			{
				// The body is looked up on first access and kept; the lookup repeats only while
				// the cache compares equal to null.
				if (m_Body == null)
				{
					m_Body = GetComponent<Rigidbody>();
				}

				return m_Body;
			}
		}

		public string DisplayName
		{
			get { return m_DisplayName; }
		}

		public BoostItemType Type
		{
			get { return m_Type; }
		}

		public RocketPlayer Player
		{
			get { return m_Player; }
		}

		public RocketServerSceneContext SceneContext
		{
			get { return m_SceneContext; }
		}

		public virtual void Initialize(RocketPlayer player, RocketServerSceneContext sceneContext)
		{
			m_Player = player;
			m_SceneContext = sceneContext;
		}
	}
}
