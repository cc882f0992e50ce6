/*
 * Provides two camera shots for the End scene: focusing on the fox, or loading the
 * players-position module with a 1f value and an ease-in-out curve from (0,0) to (1,1) while
 * focusing on the players' position object.
 */
using DG.Tweening;
using Frantics.Core;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.End
{
    public class EndCameraController : BaseGameCameraController
    {
        [SerializeField]
        private BaseCameraModule m_AnimalsPositionModule;

        [SerializeField]
        private GameObject m_Fox;

        [SerializeField]
        private GameObject m_PlayersPosition;

        public void FocusOnFox()
        {
            m_CameraEffectsController.FocusOnTarget(m_Fox.transform);
        }

        public void FocusOnPlayers()
        {
            LoadModule(m_AnimalsPositionModule, 1f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
            m_CameraEffectsController.FocusOnTarget(m_PlayersPosition.transform);
        }
    }
}
