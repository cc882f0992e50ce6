/*
 * Spawns pump pickups at random points inside a box set by two corner offsets from this object's
 * position, for the length of a round. StartRound clears leftovers and starts the Round coroutine;
 * EndRound clears again and stops it. Each spawn waits until the live count drops below
 * m_MaxSimultanousPickups, which happens when PumpPickedUp removes a pickup. A random interval
 * then passes before the next spawn. When TrackPickups is on, every spawn and removal is paired
 * with a camera track or untrack event.
 */
using GalvoNor;
using LansaRex.CameraSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Bouncy
{
    public class BouncyPumpPickupManager : MonoBehaviour
	{
        [Header("Asset references")]
        [SerializeField] private BouncyPumpPickup m_PumpPickupPrefab;

        /// <summary>
        /// Loop condition for Round; EndRound clears it as well as stopping coroutines.
        /// </summary>
        private bool m_RoundActive;

        [Header("Configuration")]
        [SerializeField] private Vector3 m_LeftLowerFrontCorner = -Vector3.right;
        [SerializeField] private Vector3 m_RightUpperBackCorner = Vector3.right;
        /// <summary>
        /// Spawn points closer than this to the box center are redrawn.
        /// </summary>
        [SerializeField] private float m_MinDistFromCenter = 2f;
        [SerializeField] private float m_StartRoundDelayDuration = 8f;
        [SerializeField] private float m_MinInvervalDuration = 4f;
        [SerializeField] private float m_MaxInvervalDuration = 8f;
        [SerializeField] private int m_MaxSimultanousPickups = 1;

        private List<BouncyPumpPickup> m_PumpPickups = new List<BouncyPumpPickup>();

        public void StartRound()
        {
            ClearPickups();
            m_RoundActive = true;
            StartCoroutine(Round());
        }

        public void EndRound()
        {
            ClearPickups();
            m_RoundActive = false;
            StopAllCoroutines();
        }

        private void ClearPickups()
        {
            foreach (var pickup in m_PumpPickups)
            {
                // Unity's null check also skips pickups already destroyed elsewhere.
                if (pickup != null)
                {
                    if(BouncyRules.Instance.TrackPickups) {
                        KNEvents.Instance.Raise(new BaseModularCameraController.UntrackObjectEvent { obj = pickup.gameObject });
                    }
                    Destroy(pickup.gameObject);
                }
            }
            m_PumpPickups.Clear();
        }

        private IEnumerator Round()
        {
            // The first pickup appears m_StartRoundDelayDuration seconds after StartRound, 8 by
            // default.
            yield return new WaitForSeconds(m_StartRoundDelayDuration);
            while (m_RoundActive)
            {
                var centerPos = transform.position + new Vector3((m_LeftLowerFrontCorner.x + m_RightUpperBackCorner.x), (m_LeftLowerFrontCorner.y + m_RightUpperBackCorner.y), (m_LeftLowerFrontCorner.z + m_RightUpperBackCorner.z)) / 2f;
                var spawnPos = transform.position + new Vector3(Random.Range(m_LeftLowerFrontCorner.x, m_RightUpperBackCorner.x), Random.Range(m_LeftLowerFrontCorner.y, m_RightUpperBackCorner.y), Random.Range(m_LeftLowerFrontCorner.z, m_RightUpperBackCorner.z));

                int tries = 0;
                // Redraws while the point is too close to the center, at most 1000 times, then
                // keeps the last sample even if it is close. Example: with corners (-5,0,-5) and
                // (5,0,5) and a minimum of 2, a draw at offset (1,0,1) is 1.41 from the center and
                // is redrawn.
                while (Vector3.Distance(centerPos, spawnPos) < m_MinDistFromCenter && tries++ < 1000)
                {
                    spawnPos = transform.position + new Vector3(Random.Range(m_LeftLowerFrontCorner.x, m_RightUpperBackCorner.x), Random.Range(m_LeftLowerFrontCorner.y, m_RightUpperBackCorner.y), Random.Range(m_LeftLowerFrontCorner.z, m_RightUpperBackCorner.z));
                }

                var pickup = Instantiate(m_PumpPickupPrefab, spawnPos, Quaternion.identity);
                pickup.Initialise(this);
                if(BouncyRules.Instance.TrackPickups) {
                    KNEvents.Instance.Raise(new BaseModularCameraController.TrackObjectEvent { obj = pickup.gameObject });
                }
                m_PumpPickups.Add(pickup);

                // With the default cap of 1, the coroutine idles here every frame until
                // PumpPickedUp empties the list. The random interval only starts after that.
                while (m_PumpPickups.Count >= m_MaxSimultanousPickups)
                {
                    yield return null;
                }

                // Float Random.Range: with the defaults, the gap is between 4 and 8 seconds.
                yield return new WaitForSeconds(Random.Range(m_MinInvervalDuration, m_MaxInvervalDuration));
            }
        }

        public void PumpPickedUp(BouncyPumpPickup bouncyPumpPickup)
        {
            // Freeing a slot in the list is what lets a waiting Round loop spawn the next pickup.
            m_PumpPickups.Remove(bouncyPumpPickup);
            if(BouncyRules.Instance.TrackPickups) {
                KNEvents.Instance.Raise(new BaseModularCameraController.UntrackObjectEvent { obj = bouncyPumpPickup.gameObject });
            }
            Destroy(bouncyPumpPickup.gameObject);
        }


        private void OnDrawGizmosSelected()
        {
            // Same box and center the spawner uses. Mathf.Abs keeps the size right even if a
            // corner's components are swapped.
            Vector3 center = transform.position + new Vector3(m_RightUpperBackCorner.x + m_LeftLowerFrontCorner.x, m_RightUpperBackCorner.y + m_LeftLowerFrontCorner.y, m_RightUpperBackCorner.z + m_LeftLowerFrontCorner.z) / 2f;
            Vector3 size = new Vector3(Mathf.Abs(m_RightUpperBackCorner.x - m_LeftLowerFrontCorner.x), Mathf.Abs(m_RightUpperBackCorner.y - m_LeftLowerFrontCorner.y), Mathf.Abs(m_RightUpperBackCorner.z - m_LeftLowerFrontCorner.z));

            Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
            Gizmos.DrawCube(center, size);

            Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
            Gizmos.DrawSphere(center, m_MinDistFromCenter);
        }
    }
}
