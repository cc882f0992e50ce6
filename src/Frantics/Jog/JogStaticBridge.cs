/*
 * Opens every door in m_Doors and plays the door-open sound once when the bridge puzzle is solved.
 * Success is called by JogStaticBridgeButtons, which finds this component through
 * GetComponentInParent.
 */
using static D;
using GalvoNor;
using System.Collections.Generic;
using UnityEngine;

namespace Frantics.Jog
{
    public class JogStaticBridge : BaseGameObject, IJogSceneContextInjector
    {
        [SerializeField]
        private List<JogDragonDoor> m_Doors = new List<JogDragonDoor>();

        public JogSceneContext JogSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);
        }

        public void Success()
        {
            for (int i = 0; i < m_Doors.Count; i++)
            {
                GameLog.Invoke("Bridge Suceeded.", null);
                // With an empty door list nothing opens, but the sound still plays.
                m_Doors[i].Open();
            }
            AudioHelper.PlayAudio(AudioList.Sounds.JOG_DOOROPEN);
        }
    }
}
