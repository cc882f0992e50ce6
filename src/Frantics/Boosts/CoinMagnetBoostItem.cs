/*
 * Boost that pulls objects tagged "Objective" toward the player while it is attached. On attach it
 * collects the active objects with that tag, then follows spawn and removal events to keep the
 * list current. Each Update moves every object within m_Radius toward the item and plays the
 * particle effect and magnet sound while at least one object is moving. A separate timer stops the
 * effect before the boost ends, and detaching stops the effect and removes both event listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using LansaRex;
using ObjectSpawnedEvent = Frantics.Spawners.ObjectSpawnerController.ObjectSpawnedEvent;
using GalvoNor.Audio;

namespace Frantics.Boosts
{
	public class CoinMagnetBoostItem : BoostItem
	{
		public ParticleSystem m_ParticleSystem;
		public float m_Radius = 4.0f;
		public float m_RepelStrength = 6.0f;

		List<GameObject> m_CoinList = new List<GameObject>();
		/// <summary>
		/// Cleared once the emission timer reaches m_StopEmissionTime.
		/// </summary>
		bool b_TimerActive = false;
		float m_EmissionTimer = 0.0f;
		float m_StopEmissionTime;
		bool m_IsEffectActive = false;
		GalvoNor.Audio.AudioClipHandle m_MagnetAudio;

		public override BoostType ItemType
		{
			get
			{
				return BoostType.CoinMagnet;
			}
		}

		protected override void Start()
		{
			base.Start();

			// Example: a 10 second duration with a 2 second particle lifetime stops emission at 8
			// seconds, so the last particles end together with the boost.
			m_StopEmissionTime = m_DurationOfEffect - m_ParticleSystem.GetStartLifetime();
		}

		public override void AttachedToPlayer( Frantics.PlayerComponents.ServerPlayer player, bool resetTimer = true )
		{
			base.AttachedToPlayer( player, resetTimer );

			b_TimerActive = true;

			// Only objects active in the hierarchy at attach time are taken here; later ones
			// arrive through OnCoinCreated.
			m_CoinList = new List<GameObject>( GameObject.FindGameObjectsWithTag( "Objective" ) ).Where( c => c.activeInHierarchy  ).ToList();

			GalvoNor.KNEvents.Instance.AddListener<ObjectSpawnedEvent>( OnCoinCreated );
			GalvoNor.KNEvents.Instance.AddListener<Frantics.Spawners.ObjectSpawnerController.ObjectRemovedEvent>( OnCoinRemoved );
		}
		
		void OnCoinCreated( ObjectSpawnedEvent e )
		{
			if( !e.GameObject.CompareTag( "Objective" ) )
			{
				return;
			}
			
			m_CoinList.Add( e.GameObject );
		}
		
		void OnCoinRemoved( Frantics.Spawners.ObjectSpawnerController.ObjectRemovedEvent e )
		{
			if( !e.GameObject.CompareTag( "Objective" ) )
			{
				return;
			}
			
			m_CoinList.Remove( e.GameObject );
		}

		protected override void Update()
		{
			base.Update();

			if( IsAttached == false ) return;
			
			// only count down if timer active
			if( b_TimerActive )
			{
				m_EmissionTimer += Time.deltaTime;
				if( m_EmissionTimer >= m_StopEmissionTime )
				{
					b_TimerActive = false;
					StopEmission();
				}
			}

			// Drops entries whose objects have been destroyed, using Unity's null comparison.
			m_CoinList = m_CoinList.Where( c => c != null).ToList();
			
			Vector3 direction = Vector3.zero;
			float distance = 0f;
			bool pull = false;
			
			for( int i = 0; i < m_CoinList.Count; i++ )
			{
				if( m_CoinList[i] == null )
				{
					continue;
				}
				
				// The direction points from the magnet to the object, so subtracting the velocity
				// below moves the object toward the magnet.
				direction = m_CoinList[i].transform.position - transform.position;
				distance = direction.magnitude;

				if( distance < m_Radius )
				{
					// Strength falls off linearly: with radius 4 and distance 1 the multiplier is
					// 0.75, so a strength of 6 moves the object 4.5 units per second, and at
					// distance 4 or more it does not move.
					float multiplier = ( 1 - ( distance / m_Radius ) );
					Vector3 velocity = direction.normalized * multiplier * m_RepelStrength * Time.deltaTime;

					m_CoinList[i].transform.position -= velocity;

					pull = true;
				}
			}
			
			if( pull )
			{
				StartEmission();
			}
			else
			{
				StopEmission();
			}
		}
		
		void StartEmission()
		{
			// m_IsEffectActive turns this and StopEmission into no-ops when the effect is already
			// in the requested state, so calling them every frame does not restart the sound.
			if( m_ParticleSystem == null || m_IsEffectActive ) return;

			m_MagnetAudio = AudioHelper.PlayAudio( AudioList.Sounds.KINGS_MAGNETIC_HAT );
			
			m_ParticleSystem.Play();
			m_IsEffectActive = true;
		}
		
		void StopEmission()
		{
			if( m_ParticleSystem == null || m_IsEffectActive == false ) return;
			
			m_ParticleSystem.Stop();
			
			m_IsEffectActive = false;

			if( m_MagnetAudio != null )
			{
				AudioHelper.StopAudio( m_MagnetAudio );
			}
		}
		
		public override void DetachedFromPlayer( bool destroySelf = false )
		{
			StopEmission();

			// The listeners are removed before the base call, which may destroy the item.
			GalvoNor.KNEvents.Instance.RemoveListener<ObjectSpawnedEvent>( OnCoinCreated );
			GalvoNor.KNEvents.Instance.RemoveListener<Frantics.Spawners.ObjectSpawnerController.ObjectRemovedEvent>( OnCoinRemoved );			

			base.DetachedFromPlayer( destroySelf );
		}

		protected override void OnDestroy()
		{
			AudioHelper.StopAudio( m_MagnetAudio );

			base.OnDestroy();
		}
	}
}
