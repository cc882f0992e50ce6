/*
 * Gives a final-game player a lance. Initialization instantiates the lance from the
 * server-specific assets under the player's parent, names it after the player, and initializes it
 * with the FinalRules power-move settings. The action triggers the lance's power move. Each Update
 * drives the run-animation blend parameters from rigidbody velocity and aligns the lance collider
 * with the lance's forward. Because the lance is not a child of the player, this class destroys
 * it, hides it and adds it to the player object list explicitly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LansaRex;
using GalvoNor;
using Frantics.MiteMex;
using Frantics.Psycho;
using Frantics.UIClient;

namespace Frantics.Final
{
    public class FP_Psycho_Lance : FinalPlayer
    {
        private PsychoLance m_Lance;

        [SerializeField, Header("Lance")]
        private Transform m_LanceCollider;

        private Quaternion m_WheelRotation = Quaternion.identity;

        #region Init

        protected override void OnPlayerInitialized()
        {
            base.OnPlayerInitialized();
            // The lance is a sibling of the player rather than a child, so it does not inherit the
            // player's transform and OnDestroy must remove it separately.
            m_Lance = GameObject.Instantiate(((FinalServerSpecificAssets)Final.ServerSpecificAssets).LancePrefab, this.cachedTransform.parent);           
            m_Lance.name = cachedTransform.name + "_Lance";

            // The rotation-speed setting is passed for both of the two speed arguments.
            m_Lance.Initialize(this, false, FinalRules.Instance.LancePowerMoveDuration, FinalRules.Instance.LancePowerMoveCooldown, FinalRules.Instance.LancePowerMoveRotationSpeed, FinalRules.Instance.LancePowerMoveRotationSpeed,true);
        }

        protected override void OnDestroy()
        {
            // The lance is destroyed before the base teardown runs.
            GameObject.Destroy(m_Lance.gameObject);
            base.OnDestroy();
        }

        #endregion Init

        #region Action

        protected override void OnFreeMovingEnter(FSMState fromState)
        {
            base.OnFreeMovingEnter(fromState);
            SetAnimationTrigger("Game");
            // Switches the client UI to the action button when free movement starts.
            ClientState.UIState = UIClientStates.ACTION_BUTTON;
        }

        protected override void SpecificFinalAction()
        {
#pragma warning disable 0612
            CheckForButtonPressBrakes();
#pragma warning restore 0612
            m_Lance.PowerMove();
        }

        #endregion Action

        #region Movement

        protected override void Update()
        {
            base.Update();

            UpdateRunAnimation();
            // The collider is re-aimed every frame to follow the lance's facing.
            m_LanceCollider.forward = m_Lance.cachedTransform.forward;
        }

        private void UpdateRunAnimation()
        {
            // These speeds scale velocity into the -1 to 1 range. At or above them, the value
            // clamps to the limit.
            float forwardMaxSpeed = 10f;
            float sideMaxSpeed = 5f;

            float forwardSpeed = 0;
            float sideSpeed = 0;

            var velocity = cachedRigidbody.velocity;
            forwardSpeed = Mathf.Clamp(Vector3.Dot(velocity, transform.forward) / (forwardMaxSpeed), -1, 1);
            sideSpeed = Mathf.Clamp(Vector3.Dot(velocity, transform.right) / sideMaxSpeed, -1, 1);


            // The normalized parameters map -1..1 onto 0..1. Moving forward at 5 gives 0.5, so
            // normalized 0.75, ForwardSpeed 0.5 and ForwardReverseSpeed 0. Moving backward at 5
            // gives 0.25, 0 and 0.5.
            SetAnimationParameter("ForwardNormalisedSpeed", (forwardSpeed + 1) / 2);
            SetAnimationParameter("ForwardSpeed", Mathf.Clamp01(forwardSpeed));
            SetAnimationParameter("ForwardReverseSpeed", Mathf.Abs(Mathf.Clamp(forwardSpeed, -1, 0)));

            SetAnimationParameter("SideNormalisedSpeed", (sideSpeed + 1) / 2);
            SetAnimationParameter("SideSpeed", Mathf.Clamp01(sideSpeed));
            SetAnimationParameter("SideReverseSpeed", Mathf.Abs(Mathf.Clamp(sideSpeed, -1, 0)));
        }
        #endregion Movement

        #region Visuals

        protected override List<GameObject> GetPlayerObjects()
        {
            var arr = base.GetPlayerObjects();

            // Adds the GameObject of every transform under the lance, including the root and
            // inactive ones, to the base list.
            List<GameObject> lanceCharObjects = m_Lance.GetComponentsInChildren<Transform>(true).Select(x => x.gameObject).ToList();

            arr.AddRange(lanceCharObjects);

            return arr;
        }

        #endregion Visuals
        #region Animations

        protected override string GetTrigger_Idle()
        {
            return "PSYCHO_idle";
        }

        protected override string GetTrigger_WalkSkidding()
        {
            return "PSYCHO_walk forward";
        }

        protected override string GetTrigger_Win()
        {
            return "PSYCHO_win";
        }

        protected override string GetTrigger_FallIdle()
        {
            return "PSYCHO_dizzy";
        }

        protected override string GetTrigger_BrakeInAir()
        {
            return null;
        }

        protected override string GetTrigger_BumpedInto()
        {
            return null;
        }

        #endregion Animations

        #region State
        protected override void OnDeadEnter(FSMState fromState)
        {
            base.OnDeadEnter(fromState);

            // Hide lance, if dead
            if (NumberOfLives <= 0)
            {
                // The lance is hidden only when no lives remain.
                m_Lance.gameObject.SetActive(false);
            }
        }

        public override void Reset()
        {
            // No null check here, so this relies on OnPlayerInitialized having already created the
            // lance.
            m_Lance.gameObject.SetActive(true);
            
            base.Reset();
        }
        #endregion State
    }
}
