namespace Frantics.Rocket
{
	using System;
	using GalvoNor;
	using UnityEngine;

	/// <summary>
	/// A special part carried on the frame beside the boosters. A rocket holds any number of
	/// specials, one of each type; what a type does is read where it matters (a pocket star
	/// shortens stuns).
	/// </summary>
	public class RocketSpecial : BaseGameObject, IRocketPart
	{
		[Serializable]
		public enum SpecialType : byte
		{
			POCKET_STAR,
			ANCHOR,
			BASS_BOX,
			HAMMER,
		}

		private Rigidbody	m_Body;
		[SerializeField]
		private SpecialType	m_Type;

		private RocketPlayer		m_Player;
		private RocketServerSceneContext	m_SceneContext;

		public RocketPartType	PartType
		{
			get { return RocketPartType.SPECIAL; }
		}

		public Rigidbody Body
		{
			get
			{
				if (m_Body == null)
				{
					m_Body = GetComponent<Rigidbody>();
				}

				return m_Body;
			}
		}

		public SpecialType Type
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
