/*
 * Runs the server side of the BC auction round. A TranslateOnAxis component moves the visuals
 * until they pass a target point, the players are turned to face forward, and then the base
 * auction intro runs. It switches camera modules for the fox and betting phases and gives each
 * spawned pillow boost a material by index. After the round it counts a play and completes the
 * level, with a voice-over outro unless fast play is on. The camera controller from the scene
 * context is cast to AuctionBCCameraController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;

namespace Frantics.Auction
{
    public class AuctionBCGameState : AuctionGameState
    {
        [SerializeField] private Transform m_CameraFocusPoint;
        [SerializeField] private Transform m_VisualsTargetPoint;
        [SerializeField] private Material[] m_PillowMaterials;
        private TranslateOnAxis m_VisualsTranslateOnAxis;
        
        protected override void Awake()
        {
            base.Awake();
            m_VisualsTranslateOnAxis = m_Visuals.GetComponent<TranslateOnAxis>();
            // Disabled so the visuals stay put until GettingIntoPosition sees at least one player
            // and enables movement.
            m_VisualsTranslateOnAxis.enabled = false;
            m_BoostsParent = m_Visuals.transform;
            m_auctionTutorialAnimation = "UsePhoneCrowns";
            AuctionSceneContext.CameraEffectsController.FocusOnTarget(m_CameraFocusPoint);
        }
        
        protected override void AssignAuctionItemsRules()
        {
            if(m_Pillows != null) {
                m_Pillows.SetActive(true);
            }
            // The rules depend on both the configured mode and whether this is the last round.
            m_AuctionItemsRules = AuctionSceneContext.GameRules.GetRulesForRoundAuction(AuctionSceneContext.Config.Mode, LastRound);
        }

        protected override string GetSceneName()
        {
            return EssentialSceneNames.SCENE_AUCTION + "BC";
        }
        
        protected override IEnumerator OnIntroToAuctionStateEnter(FSMState fromState)
        {
            // Focus moves to the visuals target first. The base intro only starts after
            // GettingIntoPosition has finished moving and turning everyone.
            AuctionSceneContext.CameraEffectsController.FocusOnTarget(m_VisualsTargetPoint.transform);
            yield return StartCoroutine(GettingIntoPosition());
            yield return StartCoroutine(base.OnIntroToAuctionStateEnter(fromState));
        }

        protected override void OnBackToMinigameStateEnter(FSMState fromState)
        {
            ServerPrefs.Instance.AddMinigamePlayCount(AuctionSceneContext.LevelName);
            StartCoroutine(GoToNextGame());
        }

        private IEnumerator GoToNextGame()
        {
            // Fast play skips the half-second pause and the outro voice-over. The one-second wait
            // before completing the level runs in both cases.
            if(!ServerPrefs.Instance.FastPlay) {
                yield return new WaitForSeconds(0.5F);
                yield return StartCoroutine(SceneContext.Fox.FoxDramaController.PlayNextGameVO("Outro"));
            }
            yield return new WaitForSeconds(1F);
            FlowManager.Instance.CompleteLevel(SceneContext.LevelName);
        }

        private IEnumerator GettingIntoPosition()
        {
            yield return new WaitForSeconds(1f);

            // The turning loop below iterates over players, so it waits for at least one.
            while(m_PlayerManager.Players.Count < 1)
            {
                yield return null;
            }
            m_VisualsTranslateOnAxis.enabled = true;
            
            // Movement stops once the visuals' x is at or below the target's x.
            while(m_Visuals.transform.position.x > m_VisualsTargetPoint.position.x)
            {
                yield return null;
            }
            m_VisualsTranslateOnAxis.enabled = false;
            
            FlowManager.Instance.SetWalkPaused(true);
            
            ((AuctionBCCameraController)AuctionSceneContext.CameraController).SwitchToFoxModule();

            bool allReachedTarget = false;
            // At 250 degrees per second, a player facing backwards (180 degrees) needs 0.72
            // seconds to reach the identity rotation. RotateTowards returns the goal exactly once
            // the remaining angle fits in one step, which is what ends the loop.
            Quaternion goalRotation = Quaternion.Euler(0,0,0);
            float rotationSpeed = 250f;
            
            while(!allReachedTarget)
            {
                allReachedTarget = true;
                for(int i = 0; i < AuctionSceneContext.PlayerManager.Players.Count; i++)
                {
                    var player = AuctionSceneContext.PlayerManager.Players[i];
                    
                    player.transform.localRotation = Quaternion.RotateTowards(player.transform.localRotation, goalRotation, rotationSpeed * Time.deltaTime);
                    if(player.transform.localRotation != goalRotation)
                    {
                        allReachedTarget = false;
                    }
                }
                yield return null;
            }
            
            
            
            // Players wake up and clients switch to the intro UI only after every player faces
            // forward.
            m_PlayerManager.ChangeAllPlayerState(AuctionPlayer.EPlayerState.WAKE_UP);
            SceneContext.GenericServersideClientStateManager.UpdateAllClientStatesUI(UIClient.UIClientStates.INTRO);
        }

        protected override void ZoomedOnFox() {
            base.ZoomedOnFox();
            // Runs after the base zoom and strips crowns from every server player's avatar.
            AuctionSceneContext.PlayerManager.ForEach<PlayerComponents.ServerPlayer>(p => {
                p.AvatarView.RemoveAllCrowns();
            });
        }

        protected override IEnumerator OnBettingStateEnter(FSMState fromState)
        {
            ((AuctionBCCameraController)AuctionSceneContext.CameraController).SwitchToBetModule();
            // The widget offset of (0,150) is applied only after the base betting coroutine has
            // finished.
            yield return StartCoroutine(base.OnBettingStateEnter(fromState));
            
            foreach(AuctionPlayer player in m_PlayerManager.Players) {
                player.SetWidgetOffset(new Vector2(0,150));
            }
        }

        protected override GameObject CreateBoostInstanceFromPrefab(int index)
        {
            GameObject boostInstance = base.CreateBoostInstanceFromPrefab(index);
            if(boostInstance != null) {
                PillowMaterialController pillowController = boostInstance.GetComponentInChildren<PillowMaterialController>();
                if(pillowController != null) {
                    // Materials are indexed by the boost index, so m_PillowMaterials needs an
                    // entry for every index that can be spawned.
                    pillowController.ChangePillowMaterial(m_PillowMaterials[index]);
                }
            }
            return boostInstance;
        }

        protected override bool ShouldShowAuctionInstruction() {
            // Tutorial mode 0 hides the instruction, and every other value shows it.
            switch(ServerPrefs.Instance.TutorialMode) {
                case 1: return true;
                case 2: return true;
                case 0: return false;
                default: return true;
            }
        }

        /// <summary>
        /// Left empty so nothing happens when the hint hides.
        /// </summary>
        protected override void OnHintHidden()
        {
        }
    }
}
