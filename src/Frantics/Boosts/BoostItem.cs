/*
 * Server-side base for boost items that attach to a player. AttachedToPlayer parents the item
 * under the player's transform and tints its colored renderers. Update then advances m_Timer while
 * the item is attached, has a non-zero duration and ShouldCountdown allows it. When the timer
 * reaches the duration, TimerExpired reports back through the player's BoostExpired.
 * DetachedFromPlayer moves the item under the player's parent and can destroy it.
 */
using System.Collections.Generic;
using UnityEngine;
using Frantics.Avatars;
using GalvoNor;
using Frantics.Core;
using Frantics.PlayerComponents;

namespace Frantics.Boosts
{
	public abstract class BoostItem : BaseGameObject, ISceneContextInjector
	{
		public abstract BoostType ItemType
		{
			get;
		}

		#region Private And Protected Members

		[SerializeField]
		bool m_IsSabotageItem;

		[SerializeField]
		List<AvatarItemAttacher> m_VisualsList = new List<AvatarItemAttacher>();

		[SerializeField]
		protected float m_DurationOfEffect;

		protected ServerPlayer m_ServerPlayer;
		protected float m_Timer;
		protected AvatarItemAttacher.AttacherConfig m_OverrideAttachConfig;

		public ServerSceneContext SceneContext
		{
			get;
			set;
		}

		public bool IsSabotageItem
		{
			get
			{
				return m_IsSabotageItem;
			}
		}

		public List<AvatarItemAttacher> VisualsList
		{
			get
			{
				return m_VisualsList;
			}
		}

		public float DurationOfEffect
		{
			get
			{
				return m_DurationOfEffect;
			}
		}

		public bool IsAttached
		{
			get
			{
				// Attachment is tracked only through m_ServerPlayer, which DetachedFromPlayer
				// clears.
				return m_ServerPlayer != null;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();

			this.Inject( gameObject );
		}

		protected virtual void TimerExpired()
		{
			D.CoreLog.Invoke( "TimerExpired - this: " + gameObject, gameObject );

			m_ServerPlayer.BoostExpired( this );
		}

		public virtual void AttachedToPlayer( ServerPlayer player, bool resetTimer = true )
		{
			D.CoreLog.Invoke( "AttachToPlayer boost: " + gameObject.name + ", player: " + player.PlayerID + ", resetTimer: " + resetTimer );

			m_ServerPlayer = player;
			cachedTransform.SetParent( m_ServerPlayer.transform );
			cachedTransform.localPosition = Vector3.zero;
			cachedTransform.localRotation = Quaternion.identity;

			// Passing false keeps the elapsed time, so a re-attached boost carries on from where
			// it was.
			if( resetTimer )
			{
				m_Timer = 0.0f;
			}

			PlayerColoredRenderer[] coloredRenderers = GetComponentsInChildren<PlayerColoredRenderer>();
			for( int i = 0; i < coloredRenderers.Length; ++i )
			{
				coloredRenderers[i].SetPlayer( player.PlayerData );
			}
		}

		public virtual void DetachedFromPlayer( bool destroySelf = false )
		{
			D.CoreLog.Invoke( "DetachFromPlayer boost: " + gameObject + ", player: " + ( m_ServerPlayer ? m_ServerPlayer.PlayerID.ToString() : "NULL" ) + ", destroySelf: " + destroySelf );

			// Requires the item to be attached, since it reads m_ServerPlayer; the world position
			// is kept when the item moves under the player's parent.
			cachedTransform.SetParent( m_ServerPlayer.transform.parent, true );
			m_ServerPlayer = null;

			if( destroySelf )
			{
				GameObject.Destroy( gameObject );
			}
		}

		/// <summary>
		/// Subclasses override this to pause the countdown.
		/// </summary>
		virtual protected bool ShouldCountdown()
		{
			return true;
		}

		protected virtual void Update()
		{
			// A zero duration means the boost never expires; a 5 second duration at 50 frames per
			// second expires after about 250 frames.
			if( IsAttached && m_DurationOfEffect != 0.0f && ShouldCountdown() )
			{
				m_Timer += Time.deltaTime;

				if( m_Timer >= m_DurationOfEffect )
				{
					TimerExpired();
				}
			}
		}

		public void SetDuration( float duration )
		{
			m_DurationOfEffect = duration;
		}

		public void HideVisuals()
		{
			foreach( var visual in m_VisualsList )
			{
				// Unity's bool conversion skips entries that are unassigned or destroyed.
				if( visual )
				{
					visual.cachedGameObject.SetActive( false );
				}
			}
		}
		#endregion
	}
}
