/*
 * Finish zone for the tutorial. Each player who enters for the first time is recorded by id and
 * plays its finish effect. Once the recorded count equals the player count, the sucker object is
 * hidden and the collider disabled. OnEnable clears the list and hides the sucker, and
 * StartSucking shows it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Frantics;
using GalvoNor;
using UnityEngine;

namespace Frantics.Rocket
{
public class RocketTutorialVacuum : BaseGameObject, IRocketSceneContextInjector
{
    [SerializeField] GameObject m_Sucker;
    public RocketServerSceneContext Rocket { get; set; }

    List<int> m_FinishedPlayerIds = new List<int>();

    Collider m_cachedCollider;
    /// <summary>
    /// Looks up the Collider on first use and caches it. The new modifier hides the base member of
    /// the same name.
    /// </summary>
    new public Collider cachedCollider
    {
        get
        {
            if (m_cachedCollider == null)
                m_cachedCollider = GetComponent<Collider>();
            return m_cachedCollider;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        this.Inject(gameObject);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // A fresh list on each enable means a re-enabled vacuum starts with no finished players.
        m_FinishedPlayerIds = new List<int>();
        m_Sucker.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        // GetComponentInParent lets a collider on any child of the player count.
        RocketPlayer rp = other.GetComponentInParent<RocketPlayer>();
        if (rp != null)
        {
            D.GameLog("player " + rp.PlayerID 
                      + " reached Finish! - m_FinishedPlayerIds: " 
                      + string.Join(", ", m_FinishedPlayerIds.Select(x => x.ToString()).ToArray()));
            var id = rp.PlayerID;
            if(!m_FinishedPlayerIds.Contains(id))
            {
                m_FinishedPlayerIds.Add(id);
                rp.PlayFinishEffectAndDeactivate();
            }

            // Checked after every entry, repeats included. For example, with 3 players the third
            // distinct id hides the sucker and turns off the trigger.
            if (m_FinishedPlayerIds.Count == Rocket.PlayerManager.PlayerCount)
            {
                m_Sucker.SetActive(false);
                cachedCollider.enabled = false;
            }
        }
    }

    public void StartSucking()
    {
        m_Sucker.SetActive(true);
    }
}
}
