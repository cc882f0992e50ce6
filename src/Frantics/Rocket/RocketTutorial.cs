/*
 * Runs the rocket practice round, and only when the scene config marks a tutorial. StartTutorial
 * launches a timed coroutine: it closes the doors, plays the booster and rotation control
 * animations, then opens the doors and switches the camera to race. Each player who reaches the
 * trigger is taken off a remaining list. When that list empties, or the skip timer runs out,
 * EndTutorialSequence moves everyone to the assembly phase. m_IsFinished lets that ending run only
 * once.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using DG.Tweening;
using Frantics;
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using LansaRex.CameraSystem;
using UnityEngine;

namespace Frantics.Rocket
{
public class RocketTutorial : BaseTutorial, IRocketSceneContextInjector
{
    [SerializeField] SpawnManager m_Spawn;
    public RocketServerSceneContext Rocket { get; set; }
    [SerializeField] RocketTutorialTrigger m_Trigger;
    [SerializeField] float m_ShowAvatarsDuration = 2.5f;
    /// <summary>
    /// Filled with every player in StartTutorial and shrunk in PlayerTriggered. Reaching zero ends
    /// the tutorial early.
    /// </summary>
    List<RocketPlayer> m_RemainingPlayers = new List<RocketPlayer>();
    bool m_StartedTutorial;
    [SerializeField] GameObject m_TutorialWalls;
    public SpawnManager Spawn { get { return m_Spawn; } }
    bool m_HasPlayedAssemblyTutorial;
    public bool HasPlayedAssemblyTutorial { get { return m_HasPlayedAssemblyTutorial; } }
    bool m_IsFinished;

    Sequence m_Lifiting;

    protected override void Awake()
    {
        base.Awake();
        this.Inject(gameObject);

        // Outside tutorial mode the component disables itself and returns before the doors are
        // moved, so only tutorial scenes get this door position.
        if (!SceneContext.Config.IsTutorial)
        {
            enabled = false;
            return;
        }
        Rocket.DoorsAnimator.transform.localPosition = new Vector3(0, -47, 0);
    }

    /// <summary>
    /// Places each player on the next spawn point with the default parts and physics off. Init
    /// receives the player count before any point is requested. Physics comes back later through
    /// EnablePhysicsForPlayers.
    /// </summary>
    public void SpawnPlayers()
    {
        var list = Rocket.PlayerManager.Players;
        SetGyroEnable(false);
		m_Spawn.Init(list.Count);

        foreach (RocketPlayer player in list)
        {
            Transform point = m_Spawn.GetNextSpawnPoint();
            player.transform.position = point.position;
            player.ApplyParts(Rocket.PartManager.GetDefaultParts());
            player.UpdateVehicleParts(true);
            player.EnablePhysics(false);
        }
    }

    public override void StartTutorial()
    {
        // The flag makes repeated calls do nothing, so the coroutine and listener are set up once.
        if (m_StartedTutorial == false)
        {
            m_StartedTutorial = true;

            StartCoroutine(StartMainSequence());
            m_Trigger.gameObject.SetActive(true);
            SetActionButtonEnable(false);
            SetClientUIStates(UIClientStates.ACTION_BUTTON);

            // This listener is removed again in EndTutorialSequence.
            GalvoNor.KNEvents.Instance.AddListener<TutorialTriggerEvent>(PlayerTriggered);

            SceneContext.PlayerManager.ForEach<RocketPlayer>(p => { m_RemainingPlayers.Add(p); });
        }
    }

    /// <summary>
    /// After calibration, players enter race state with the action button and gyro turned on.
    /// </summary>
    protected override void SpecificActionAfterCalibration()
    {
        SetPlayersState(RocketPlayer.EPlayerState.RACE);
        SetActionButtonEnable(true);
        SetGyroEnable(true);
    }

    public IEnumerator StartMainSequence()
    {
        RocketRules.Instance.ApplyCustomGravity(true);
        Rocket.DoorsLightbulbs.ShowFlashing(false);
        Rocket.DoorsAnimator.SetTrigger("Close");
        // EnablePhysicsForPlayers is handed to the animation as a callback. The practice time is
        // given to the animation and also waited out on the next line.
        yield return PlaySecundaryControlAnimation("BoosterTutorial", RocketRules.Instance.ButtonPracticeTime, EnablePhysicsForPlayers);
        yield return new WaitForSeconds(RocketRules.Instance.ButtonPracticeTime);
        SetActionButtonEnable(false);

				// Once the action button is disabled, every player's button state is released
				// before the rotation phase.
				SceneContext.PlayerManager.ForEach<RocketPlayer>(p =>
				{
					p.ButtonUp();
				});

        yield return PlayControlAnimation("RotationTutorial");

        yield return new WaitForSeconds(RocketRules.Instance.MovementPracticeTime);

        Rocket.VacuumForce.StartFan();

        Rocket.DoorsAnimator.SetTrigger("OpenTutorial");
        Rocket.DoorsLightbulbs.ShowFlashing(true);

        var raceModule = ((RocketCameraController)Rocket.CameraController).GetRaceModule();
        raceModule.LockXAxis(false);
        raceModule.SetTargetPositionOffset(Vector3.zero);
        ((RocketCameraController)Rocket.CameraController).SwitchToRaceModule(1.0f);
        GalvoNor.KNEvents.Instance.Raise(new UI.UIServerMessageWidget.HideHintEvent());

        // Skip timer, measured in realtime. When it runs out the tutorial ends even if some
        // players never reached the trigger. If the trigger path already ended it, m_IsFinished
        // turns this second call into a no-op.
        yield return new WaitForPlatypusRealtime(RocketRules.Instance.TutorialSkipDuration);
        StartCoroutine(EndTutorialSequence());
    }

    void PlayerTriggered(TutorialTriggerEvent e)
    {
        // The cast assumes the guid belongs to a RocketPlayer.
        var player = (RocketPlayer)SceneContext.PlayerManager.GetPlayerFromGuid(e.PlayerGuid);
        // A player who triggers again is only removed once, so repeat triggers never shrink the
        // count twice.
        if (m_RemainingPlayers.Contains(player))
        {
            m_RemainingPlayers.Remove(player);
        }
        ((RocketCameraController)Rocket.CameraController).UntrackObject(player.AvatarView.gameObject, 0.5f);
        player.Reset();
        player.DisableMovement();
        player.BaseClientState.UIState = UIClientStates.WAIT_FOR_OTHER_PLAYERS;
        player.ButtonUp();
        player.EnableCollider(false);
        // The last remaining player to reach the trigger ends the tutorial. For example, with 3
        // players the third distinct arrival starts EndTutorialSequence.
        if (m_RemainingPlayers.Count == 0)
        {
            StartCoroutine(EndTutorialSequence());
        }
    }

    IEnumerator EndTutorialSequence()
    {
        // Both the trigger path and the skip timer start this coroutine, and only the first one
        // continues.
        if (m_IsFinished)
        {
            yield break;
        }
        m_Lifiting.Kill(false);
        GalvoNor.KNEvents.Instance.RemoveListener<TutorialTriggerEvent>(PlayerTriggered);
        m_Trigger.gameObject.SetActive(false);
        // The flag is set before any yield, so a second start that arrives while this one is
        // waiting exits at the guard.
        m_IsFinished = true;
        m_Trigger.gameObject.SetActive(false);
        Rocket.PlayerManager.ResetPlayers();
        Rocket.PlayerManager.Players.ForEach(p => p.DisableMovement());

        // Started as a separate coroutine, so moving the players runs alongside the camera switch.
        StartCoroutine(Rocket.SpecificGameState.MovePlayersToAssemblyPhase());
        SetClientUIStates(UIClientStates.LOOK_AT_TV);
        ((RocketCameraController)Rocket.CameraController).SwitchToAssembleModule(RocketRules.Instance.TutorialCameraTransitionTime);
        yield return new WaitForSeconds(RocketRules.Instance.TutorialCameraTransitionTime);
        var raceModule = ((RocketCameraController)Rocket.CameraController).GetRaceModule();
        raceModule.LockXAxis(false);
        // After the camera transition, the race module is prepared with its x axis unlocked and a
        // fixed x offset.
        raceModule.SetTargetPositionOffset(new Vector3(-2f, 0f, 0f));

        Rocket.VacuumForce.StopFan();
        // The vacuum jumps to its start height with zero jump power over
        // AssembleTransitionDuration. The practice-end event is raised only after the tween
        // completes.
        yield return Rocket.VacuumSpawn.transform.DOJump(new Vector3(0f, RocketRules.Instance.VacuumStartHeight, 0f), 0, 0, RocketRules.Instance.AssembleTransitionDuration).WaitForCompletion();
        GalvoNor.KNEvents.Instance.Raise(new Frantics.Core.PracticeRoundEndEvent());
        SceneContext.ServerUI.HidePracticeSign();
    }

    /// <summary>
    /// Turns on physics, enables the action button and makes every frame rigidbody non-kinematic,
    /// so players can move under forces.
    /// </summary>
    public void EnablePhysicsForPlayers()
    {
        SceneContext.PlayerManager.ForEach<RocketPlayer>(p =>
        {
            p.EnablePhysics(true);
        });
        SetActionButtonEnable(true);
        List<Frantics.PlayerComponents.ServerPlayer> list = Rocket.PlayerManager.Players;
        foreach (RocketPlayer player in list)
        {
            player.Frame.cachedRigidbody.isKinematic = false;
        }
    }

    public IEnumerator StartAssemblySequence()
    {
        // Sets the flag before the animation plays. -1f is the duration passed on to
        // PlaySpecificAnimation.
        m_HasPlayedAssemblyTutorial = true;
        yield return PlaySpecificAnimation("Assembly", -1f);
    }
}
}
