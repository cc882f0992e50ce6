/*
 * A final-game player that carries a dynamite object and hands it to the first player it touches,
 * arming it as it goes. Every FinalDynamiteExploded event starts a timer of DynamiteRespawnTime,
 * after which it creates new dynamite if it holds none. RecreateDynamite replaces the held
 * dynamite, either at once or after a delay. Both coroutine handles are stopped before a new one
 * starts and when free movement ends. No dynamite is created once the game has finished.
 */
using Frantics.Final;
using System.Collections;
using UnityEngine;

namespace Frantics.Final
{
	public class FP_Chu_Dynamite : FinalPlayer
	{
		[Tooltip("Prefab for the actual dynamite object that will get passed around between players.")]
		[SerializeField]
		FinalDynamiteObject m_DynamiteObjectPrefab;        

		FinalDynamiteObject m_DynamiteObject;

		Coroutine m_SpawnNewDynamiteCR;
		Coroutine m_RecreateDynamiteCR;

		protected override void Awake()
		{
			base.Awake();
			// The handler ignores the event's contents, so any dynamite explosion starts this
			// player's respawn timer.
			GalvoNor.KNEvents.Instance.AddListener<FinalDynamiteExploded>(OnFinalDynamiteExploded);			
		}

		protected override void SpecificFinalAction()
		{
			Jump();
			base.SpecificFinalAction();
		}       

		public override void Reset()
		{            
			base.Reset();
			// Each reset replaces the dynamite immediately.
			RecreateDynamite();
		}

		public void RecreateDynamite(float delay = 0f)
		{
            if(m_RecreateDynamiteCR != null)
            {
                StopCoroutine(m_RecreateDynamiteCR);
                m_RecreateDynamiteCR = null;
			}
			if(m_SpawnNewDynamiteCR != null)
			{
				StopCoroutine(m_SpawnNewDynamiteCR);
				m_SpawnNewDynamiteCR = null;
			}

			// Only an exact zero delay acts at once; any other value defers through the coroutine.
			if (delay == 0f)
            {
                DestroyDynamite();
				CreateDynamite();
			}
            else
            {
                m_RecreateDynamiteCR = StartCoroutine(RecreateDynamiteDelayed(delay));
            }
		}

		IEnumerator RecreateDynamiteDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Called with the default zero delay, so the immediate destroy-and-create branch runs.
            RecreateDynamite();
		}

		void OnFinalDynamiteExploded(FinalDynamiteExploded e)
		{
			if(m_RecreateDynamiteCR != null)
			{
				StopCoroutine(m_RecreateDynamiteCR);
				m_RecreateDynamiteCR = null;
			}
			if(m_SpawnNewDynamiteCR != null)
			{
				StopCoroutine(m_SpawnNewDynamiteCR);
				m_SpawnNewDynamiteCR = null;
			}
			m_SpawnNewDynamiteCR = StartCoroutine(SpawnNewDynamite());
		}

		protected override void OnFreeMovingExit(GalvoNor.FSMState to)
		{
			if(m_DynamiteObject != null)
			{
                // The held dynamite's fuse sound stops along with any pending respawn or recreate.
                m_DynamiteObject.StopFuseSound();
			}
			if(m_RecreateDynamiteCR != null)
			{
				StopCoroutine(m_RecreateDynamiteCR);
				m_RecreateDynamiteCR = null;
			}
			if(m_SpawnNewDynamiteCR != null)
			{
				StopCoroutine(m_SpawnNewDynamiteCR);
				m_SpawnNewDynamiteCR = null;
			}
			base.OnFreeMovingExit(to);
		}

		IEnumerator SpawnNewDynamite()
		{
			yield return new WaitForSeconds(Final.FinalRules.DynamiteRespawnTime);

			// Skipped if dynamite was already recreated during the wait.
			if(m_DynamiteObject == null)
			{
				CreateDynamite();
			}
		}

		void CreateDynamite()
		{
			if (Final.SpecificPlayerManager.GameFinished)
				return;

			// Parented to the player's transform so it travels with the carrier.
			m_DynamiteObject = Instantiate(m_DynamiteObjectPrefab, cachedTransform);
			m_DynamiteObject.AttachVisualsToPlayer(this);
		}

		protected override void OnCollisionWithOtherPlayerEnter(FinalPlayer otherPlayer)        
		{
			base.OnCollisionWithOtherPlayerEnter(otherPlayer);
			// Passing hands the object to the other player and arms it. The reference is then
			// cleared, so later collisions pass nothing until new dynamite is created.
			if(m_DynamiteObject != null)
                {
                    m_DynamiteObject.PassToPlayer(otherPlayer);
                    m_DynamiteObject.ArmDynamite();
                }
                m_DynamiteObject = null;
		}

		protected override void OnDeadEnter(GalvoNor.FSMState fromState)
		{
			base.OnDeadEnter(fromState);
            // Dynamite is removed only after the final life.
            if (NumberOfLives <= 0)
            {
                DestroyDynamite();
            }
		}

        void DestroyDynamite()
        {
			// The field keeps its reference after Destroy; a recreate assigns the new object
			// straight after.
			if(m_DynamiteObject != null)
			{
				Destroy(m_DynamiteObject.cachedGameObject);
			}
		}
	}
}
