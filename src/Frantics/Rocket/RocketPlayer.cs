/*
 * Runs one player's rocket on the server through five states (idle, assemble, starting line, race
 * and race finish). Awake registers each state's enter, update, exit and fixed-update handlers.
 * Button events from the global event bus and gyro axis updates from the player manager set motor
 * flags and a rotation input. The starting-line and race fixed updates pass those values to the
 * frame's engine on each physics step. The Parts dictionary is the vehicle's source of truth:
 * gifting and trading edit it, and UpdateVehicleParts rebuilds the frame, boosters, specials and
 * boost items from it. Stun timing, the release cooldown and the client state's
 * ActionButtonInteractable flag together decide when race input is accepted.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Frantics;
using Frantics.Avatars;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.Audio;
using LansaRex.Trophies;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Rocket {
  /// <summary>
  /// Rocket is read by the button handlers, gifting, part rebuilding and finishing, so it must be
  /// set before any of them run.
  /// </summary>
  public class RocketPlayer : ServerPlayer, IRocketSceneContextInjector {
    public RocketServerSceneContext Rocket { get; set; }

    /// <summary>
    /// The cast holds as long as the base sync state comes from CreateSyncState below, which
    /// returns a RocketClientState.
    /// </summary>
    public RocketClientState ClientState {
        get { return (RocketClientState) BaseClientState; }
    }

    public override Frantics.UIClient.BaseClientState CreateSyncState() {
        return new RocketClientState();
    }

    /// <summary>
    /// Keys passed to CreateState and ChangeState; the button handlers check for RACE or
    /// STARTING_LINE, and the axis handler checks for RACE only.
    /// </summary>
    public enum EPlayerState {
      IDLE = 3,
      ASSEMBLE = 4,
      STARTING_LINE = 5,
      RACE = 6,
      RACE_FINISH = 7
    }

    [SerializeField] private float m_FinishedRaceFlyOffSpeed = 500;
    [SerializeField] private Vector3 m_TrailOffsetFromAvatar = new Vector3(-2f, 0, 0);
    /// <summary>
    /// Filled in call order by AddGiftToPlayer; repeated gifts to the same player are kept as
    /// duplicate entries.
    /// </summary>
    private List<RocketPlayer> m_GiftToPlayersHistory = new List<RocketPlayer>();
    private RocketFrame m_Frame;
    /// <summary>
    /// Written only through EnableMotor and read on each physics step by the starting-line and race
    /// fixed updates.
    /// </summary>
    private bool m_IsLeftSpeederDown;
    private bool m_IsRightSpeederDown;

    [SerializeField] private Canvas m_WorldCanvas;
    [SerializeField] private Image m_FuelFillImg;
    [SerializeField] private Transform m_TopHeightLine;
    /// <summary>
    /// Only ever raised, by OnRaceFixedUpdate when the frame climbs above it; Reset leaves it
    /// unchanged.
    /// </summary>
    private float m_MaxReachedHeight;
    private Vector3 m_DefaultWorldCanvasPos;

    private bool m_IsKilled;
    /// <summary>
    /// Forced to 0 outside RACE and while stunned; otherwise it holds the axis X value that is
    /// passed to UpdateEngine.
    /// </summary>
    private float m_RotationInput;

    //DEV: Sound - Engine sound
    private AudioClipHandle m_MotorSoundSource;

    /// <summary>
    /// Set by each release that gets past the release checks; IsInButtonCooldown measures the
    /// cooldown from this time.
    /// </summary>
    private float m_LastButtonReleaseTimeStamp;

    [SerializeField] private RectTransform m_SelectedCircleUI;
    [SerializeField] private GameObject m_SelectedCircle;

    [SerializeField] private ParticleList.ParticleSystems m_FinishParticles;

    public RocketFrame Frame {
      get { return m_Frame; }
    }

    /// <summary>
    /// Null until ApplyParts is called, and UpdateVehicleParts does nothing while it is null.
    /// </summary>
    public Dictionary<RocketPartPosition, List<IRocketPart>> Parts { get; private set; }

    public float MaxReachedHeight {
      get { return m_MaxReachedHeight; }
    }

    /// <summary>
    /// Set together with GiftPartPosition by GiveGiftPart and kept until the next gift.
    /// </summary>
    public IRocketPart GiftPart { get; private set; }

    public RocketPartPosition GiftPartPosition { get; private set; }
    public Vector3 AssemblePickupPosition { get; set; }

    public List<RocketPlayer> GiftToPlayersHistory {
      get { return m_GiftToPlayersHistory; }
    }

    protected override void Awake() {
      base.Awake();
      this.Inject(gameObject);

      // Arguments are the update, enter and exit handlers in that order; the three states that
      // move the frame also add a fixed-update handler, so engine forces run in the physics step.
      CreateState(EPlayerState.IDLE, null, OnIdleEnter, null);
      CreateState(EPlayerState.ASSEMBLE, OnAssembleUpdate, OnAssembleEnter, null);
      CreateState(EPlayerState.STARTING_LINE, null, OnStartLineEnter, OnStartLineExit)
        .onFixedUpdateState += OnStartLineFixedUpdate;
      CreateState(EPlayerState.RACE, OnRaceUpdate, OnRaceEnter, OnRaceExit)
        .onFixedUpdateState += OnRaceFixedUpdate;
      CreateState(EPlayerState.RACE_FINISH, null, OnRaceFinishEnter, OnRaceFinishExit)
        .onFixedUpdateState += OnRaceFinishFixedUpdate;

      // Hidden here; UpdateHeightLine moves the line but never activates it.
      m_TopHeightLine.gameObject.SetActive(false);
      m_DefaultWorldCanvasPos = m_WorldCanvas.transform.localPosition;
    }

    protected override void Start() {
      base.Start();

      // The debug vehicle bypasses Parts, so a later UpdateVehicleParts call returns early unless
      // Parts is set.
      if (DBG_ApplyDBGParts) {
        //This will apply a pretty standard vehicle and will automatically set the game state to Race
        DBGInitializeVehicle();
        ChangeState(EPlayerState.RACE);
      }
    }

    protected override void Update() {
      base.Update();

      // Moves the frame from the previous target to the current one over
      // m_FrameTargetMoveDuration. Example: a 2.5 s duration with 1.25 s elapsed gives t = 0.5,
      // which is halfway.
      if (m_IsDoingFrameIdleMovement) {
        Frame.cachedTransform.localPosition = Vector3.Lerp(m_LastFrameIdleTarget, m_FrameIdleTarget,
          Mathf.Clamp01((Time.time - m_LastFrameTargetChangeTimeStamp) / m_FrameTargetMoveDuration));

        // When a leg ends, the reached position becomes the new start and a new target is picked
        // within 0.2 units of the base. The duration picked at start is reused for every leg.
        if (Time.time - m_LastFrameTargetChangeTimeStamp > m_FrameTargetMoveDuration) {
          m_LastFrameIdleTarget = Frame.cachedTransform.localPosition;
          m_FrameIdleTarget = m_FrameIdleBasePosition + Random.insideUnitSphere * 0.2f;
          m_LastFrameTargetChangeTimeStamp = Time.time;
        }
      }
    }

    /// <summary>
    /// Movement is toggled only by switching the child rigidbodies between kinematic and
    /// non-kinematic.
    /// </summary>
    public override void EnableMovement() {
      EnablePhysics(true);
    }

    public override void DisableMovement() {
      EnablePhysics(false);
    }

    public void AddGiftToPlayer(RocketPlayer toPlayer) {
      m_GiftToPlayersHistory.Add(toPlayer);
    }

    protected override void OnPlayerInitialized() {
      base.OnPlayerInitialized();

      // Each handler receives the button events of every player and filters them by guid, because
      // the subscription is global.
      KNEvents.Instance.AddListener<RocketButtonDownMessageEvent>(OnPlayerButtonDownEvent);
      KNEvents.Instance.AddListener<RocketButtonUpMessageEvent>(OnPlayerButtonUpEvent);


      m_SelectedCircleUI.GetComponentInChildren<PlayerColoredGraphic>().SetPlayer(PlayerData);

      // The IDLE enter handler reactivates the game object.
      ChangeState(EPlayerState.IDLE);

      FloorIndicator.SetOffsetFromGround(0.5f);
      FloorIndicator.StartScale = 4f;
      FloorIndicator.DisableArrows();
      FloorIndicator.gameObject.SetActive(false);

      // The ring and the sparkles are both optional children; a missing one is skipped.
      PlayerColoredGraphic surroundRing = m_SelectedCircle.GetComponentInChildren<PlayerColoredGraphic>();
      if (surroundRing) {
        surroundRing.SetPlayer(PlayerData);
      }

      ParticleSystemRenderer sparkles = m_SelectedCircle.GetComponentInChildren<ParticleSystemRenderer>();
      if (sparkles) {
        MaterialPropertyChanger.Instance.SetColor(sparkles, "_Tint", PlayerData.AvatarColor);
      }

      // If the circle was active, this also triggers the sitting-idle animation, because
      // ShowHighlight animates only when hiding a circle that was visible.
      ShowHighlight(false);

      AvatarView.transform.rotation = Quaternion.Euler(0, 180f, 0);

      // Registered with this player's Guid; OnUpdateAxis does no player filtering of its own.
      SceneContext.PlayerManager.AddListenerForAxis(Guid, OnUpdateAxis);
    }

    /// <summary>
    /// Zeroing the stun timestamp keeps OnRaceUpdate's stun-end branch from running, since that
    /// branch needs a positive timestamp. m_TimeToStun and the height record are kept, and the
    /// action button is re-enabled.
    /// </summary>
    public override void Reset() {
      base.Reset();

      m_IsKilled = false;
      m_LastStunTimeStamp = 0;
      if (Frame != null) {
        Frame.RestoreDefaultMass();
      }

      ClientState.ActionButtonInteractable = true;
    }
    
    #region Button Input Events

    //CD 355 - Rocket handles the input for the button events
    private void OnPlayerButtonDownEvent(RocketButtonDownMessageEvent e) {
      //CD 355 - Get which player corresponds to the guid
      int playerIndex = this.Rocket.PlayerManager.GetPlayerIndex(e.PlayerGuid);
      //CD 355 - Filter by player
      if (playerIndex != PlayerID) {
        return;
      }

      // A press while the button is non-interactable is dropped without being marked held, so the
      // matching release is ignored as well.
      if (!ClientState.ActionButtonInteractable) {
        return;
      }

      // The held flag is set before the state check, so a press outside the racing states still
      // counts as held; the release then only clears it.
      m_ButtonIsHeld = true;

      if (CurrentState != (System.Enum) EPlayerState.RACE && CurrentState != (System.Enum) EPlayerState.STARTING_LINE) {
        return;
      }

      // Any pending delayed shutdown from an earlier release is cancelled first; otherwise it
      // could switch the motor off while the button is held.
      StopDisableBoosterDelayed();
      EnableMotor(true, true);

      // The impulse size comes from the type of the first right booster, so this needs at least
      // one right booster, as First does.
      if (RocketRules.Instance.ApplyImpulseOnButtonPress && Frame != null) {
        Frame.Body.AddForce(
          Frame.cachedTransform.up * RocketRules.Instance.GetImpulseFromBooster(Frame.BoostersRight.First().Type),
          ForceMode.Impulse);
      }
    }

    //CD 355
    private void OnPlayerButtonUpEvent(RocketButtonUpMessageEvent e) {
      int playerIndex = this.Rocket.PlayerManager.GetPlayerIndex(e.PlayerGuid);
      if (playerIndex != PlayerID) {
        return;
      }

      // OnRaceUpdate clears the held flag when the button becomes non-interactable, so a release
      // after a stun or cooldown starts does nothing.
      if (!ClientState.ActionButtonInteractable || !m_ButtonIsHeld) {
        return;
      }

      m_ButtonIsHeld = false;

      if (CurrentState != (System.Enum) EPlayerState.RACE && CurrentState != (System.Enum) EPlayerState.STARTING_LINE) {
        return;
      }

      StopDisableBoosterDelayed();

      // The motor runs on for the longest stopping delay among the right boosters. Example: delays
      // of 0, 0.3 and 0.5 start a 0.5 s coroutine, while all zeros stop it at once. Max throws on
      // an empty booster list.
      float maxDelay = Frame.BoostersRight.Max(b => b.GetStoppingDelay());

      if (maxDelay == 0) {
        EnableMotor(false, false);
      } else {
        m_DisableBoosterDelayedCR = DisableBoosterDelayed(maxDelay);
        StartCoroutine(m_DisableBoosterDelayedCR);
      }


      // The cooldown is measured only from releases that passed every check above.
      m_LastButtonReleaseTimeStamp = Time.time;
    }

    /// <summary>
    /// Runs the same release path as the event handler but skips the guid, interactable and held
    /// checks.
    /// </summary>
    public void ButtonUp() {
      m_ButtonIsHeld = false;

      if (CurrentState != (System.Enum) EPlayerState.RACE && CurrentState != (System.Enum) EPlayerState.STARTING_LINE) {
        return;
      }

      StopDisableBoosterDelayed();

      float maxDelay = Frame.BoostersRight.Max(b => b.GetStoppingDelay());

      if (maxDelay == 0) {
        EnableMotor(false, false);
      } else {
        m_DisableBoosterDelayedCR = DisableBoosterDelayed(maxDelay);
        StartCoroutine(m_DisableBoosterDelayedCR);
      }


      m_LastButtonReleaseTimeStamp = Time.time;
    }

    /// <summary>
    /// Keeps at most one delayed shutdown alive; clearing the field lets the null check tell
    /// whether one is pending.
    /// </summary>
    private void StopDisableBoosterDelayed() {
      if (m_DisableBoosterDelayedCR != null) {
        StopCoroutine(m_DisableBoosterDelayedCR);
        m_DisableBoosterDelayedCR = null;
      }
    }

    private IEnumerator DisableBoosterDelayed(float delay) {
      // WaitForSeconds counts scaled time, so a time-scale pause also delays the shutdown.
      yield return new WaitForSeconds(delay);

      EnableMotor(false, false);
    }

    //CD 355
    private void OnUpdateAxis(GyroAxisMessage axis) {
      // Cleared first, so every early return leaves no tilt; the stun branch also zeroes it, so a
      // stunned player cannot steer.
      m_RotationInput = 0;

      if (CurrentState != (System.Enum) EPlayerState.RACE) {
        return;
      }

      if (IsStunned()) {
        m_RotationInput = 0;
      } else {
        m_RotationInput = axis.GetCalculatedX();
      }
    }

    /// <summary>
    /// Toggles only the frame body's collider and the first right booster's collider, and does
    /// nothing if the frame body has no collider.
    /// </summary>
    public void EnableCollider(bool enable) {
      if (Frame.cachedRigidbody.GetComponent<Collider>() != null) {
        Frame.cachedRigidbody.GetComponent<Collider>().enabled = enable;
        Frame.BoostersRight[0].GetComponent<Collider>().enabled = enable;
      }
    }

    #endregion

    #region Rocket Functionality

    public void ApplyParts(Dictionary<RocketPartPosition, List<IRocketPart>> parts) {
      // Stores the caller's dictionary by reference, so later edits through the trading methods
      // change that same dictionary.
      Parts = parts;
    }

    //CD 590 - The rocket Server sends the player the parts
    public void GiveGiftPart(IRocketPart part, RocketPartPosition position) {
      RocketRules rules = RocketRules.Instance;
      // For the client, the part is encoded as a one-item parts string and the slot as a byte;
      // UIState moves the client to the choice screen.
      ClientState.CurrentPartString = rules.GetPartsString(new List<IRocketPart>() {part});
      ClientState.CurrentPartPosition = (byte) position;
      ClientState.UIState = UIClientStates.PLAYER_CHOICE;
      // If the action timeout runs out, the game state's SkipGifting is called for this player.
      this.GiftPart = part;
      this.GiftPartPosition = position;
      //CD 196 - Start timer to give opportunity to choose
      this.Rocket.ServerUI.StartActionTimeout(
        delegate { this.Rocket.SpecificGameState.SkipGifting(this); })
        ;
    }

    /// <summary>
    /// Rebuilds the vehicle from Parts. The avatar and world canvas are moved back under
    /// m_VisualParent before the old frame is cleared. Then a frame and each booster, special and
    /// boost item are instantiated under this transform and attached.
    /// </summary>
    public void UpdateVehicleParts(bool attachAvatar) {
      if (Parts == null) {
        return;
      }

      if (m_Frame) {
        AvatarView.transform.SetParent(m_VisualParent);
        m_WorldCanvas.transform.SetParent(m_VisualParent);

        m_Frame.ClearParts();
        m_Frame = null;
      }

      List<RocketBooster> boostersLeft = new List<RocketBooster>();
      List<RocketBooster> boostersRight = new List<RocketBooster>();
      List<RocketSpecial> specials = new List<RocketSpecial>();
      List<RocketBoostItem> boostItems = new List<RocketBoostItem>();

      bool hasFrame = false;
      // Counts non-default parts: frames and boosters only when their type differs from the part
      // manager's default, specials and boost items always.
      int count = 0;

      RocketPartManager partManager = Rocket.PartManager;

      foreach (List<IRocketPart> list in Parts.Values) {
        for (int i = 0; i < list.Count; i++) {
          if (list[i] is RocketFrame) {
            // Only the first frame in dictionary enumeration order is instantiated; later frames
            // still add to the count if they are not the default type.
            if (!hasFrame) {
              m_Frame = Instantiate((RocketFrame) list[i], transform);
              m_Frame.transform.position = transform.position;
              m_Frame.transform.localRotation = Quaternion.identity;
              hasFrame = true;
            }
            if (partManager.DefaultFrameType != ((RocketFrame) list[i]).Type) {
              count++;
            }
          }
          else if (list[i] is RocketBooster) {
            RocketBooster booster = Instantiate((RocketBooster) list[i], transform);
            booster.Initialize(this, Rocket);
            boostersRight.Add(booster);

            //DEV: Sound - Engine sound
            m_MotorSoundSource = AudioClipHandle.ReleaseHandle(m_MotorSoundSource);
            m_MotorSoundSource = AudioHelper.GetAudio(booster.Stats.MotorSound, cachedTransform);

            if (partManager.DefaultBoosterType != ((RocketBooster) list[i]).Type) {
              count++;
            }
          }
          else if (list[i] is RocketSpecial) {
            RocketSpecial special = Instantiate((RocketSpecial) list[i], transform);
            special.Initialize(this, Rocket);
            specials.Add(special);
            count++;
          }
          else if (list[i] is RocketBoostItem) {
            RocketBoostItem boostItem = Instantiate((RocketBoostItem) list[i], transform);
            boostItem.Initialize(this, Rocket);
            boostItems.Add(boostItem);
            count++;
          }
        }
      }

      // Five or more non-default parts unlock the designer trophy when at least one player is
      // human. Example: a custom frame, two custom boosters and two specials give a count of 5.
      if (count >= 5) {
        if (Rocket.PlayerManager.Players.Any(p => !p.PlayerData.IsControlledByAI)) {
          TrophyManager.Instance.UnlockFranticsTrophy(TrophiesType.DESIGNER);
        }
      }

      // Requires a frame entry in Parts; without one, m_Frame is still null after the clear above.
      m_Frame.Player = this;
      m_Frame.AttachParts(boostersLeft, boostersRight, specials, boostItems,
        attachAvatar ? AvatarView : null);

      // Falls back to the generic jet sound when no booster supplied one.
      if (m_MotorSoundSource == null) {
        m_MotorSoundSource = AudioHelper.GetAudio(AudioList.Sounds.ROCKET_JET, cachedTransform);
      }

      foreach (var renderer in GetComponentsInChildren<PlayerColoredRenderer>(true)) {
        renderer.SetPlayer(PlayerData);
      }

      // The rebuilt vehicle starts with the motor off and no pending shutdown.
      StopDisableBoosterDelayed();

      EnableMotor(false, false);
    }

    public void EnablePhysics(bool enable) {
      // Called without includeInactive, so rigidbodies on inactive children keep their current
      // kinematic setting.
      foreach (var rb in GetComponentsInChildren<Rigidbody>()) {
        rb.isKinematic = !enable;
      }
    }

    /// <summary>
    /// Sets only the flags and the engine sound; the thrust comes from the fixed-update handlers
    /// reading these flags. Play is skipped while already playing, so repeated presses don't
    /// restart the sound.
    /// </summary>
    private void EnableMotor(bool leftDown, bool rightDown) {
      m_IsLeftSpeederDown = leftDown;
      m_IsRightSpeederDown = rightDown;

      if (m_MotorSoundSource != null) {
        if (m_IsLeftSpeederDown || m_IsRightSpeederDown) {
          if (!m_MotorSoundSource.IsPlaying) {
            m_MotorSoundSource.Play();
          }
        } else {
          m_MotorSoundSource.Stop();
        }
      }
    }

    #endregion

    public void EnableWidget(bool active) {
      // An inactive widget gets a scale of 0 instead of being disabled.
      AvatarWidget.WidgetScale = active ? SceneContext.ServerUI.WidgetSetup.WidgetScale : 0;
    }

    public void ReceivingPart() {
      AvatarView.TriggerAnimation("Look Up Loop");
    }

    //CD 590: For Trophy behaviour, prevent the vehicle from further movement
    public void Kill() {
      // Stops only the fixed-update engine calls; the state machine and physics keep running, and
      // Reset clears the flag.
      m_IsKilled = true;
    }

    #region Whack a boost Stun Event

    //CD 590 - Starts a "stun" event, that damages the vehicle by a certain period and a disable input
    public void Stun(bool disableInput, float duration) {
      D.GameLog(
        "Stun - player: " + PlayerID + ", disableInput: " + disableInput + ", duration: " + duration, null);

      // The pocket star special scales the duration by the rules' modifier. Example: 2 s with a
      // modifier of 0.5 becomes 1 s.
      if (Frame.Specials.Find((s) => s.Type == RocketSpecial.SpecialType.POCKET_STAR) != null) {
        duration *= RocketRules.Instance.PocketStarModifier;
      }

      // A new stun restarts the window from now instead of adding to the remaining time.
      m_LastStunTimeStamp = Time.time;
      m_TimeToStun = duration;
      m_InputDisabledDuringStun = disableInput;

      // The motor stops at once, with no release delay, and any pending shutdown is cancelled.
      StopDisableBoosterDelayed();
      EnableMotor(false, false);
      Frame.PlayStunEffect();
      AudioHelper.PlayAudio(AudioList.Sounds.ROCKET_TOUCHINGLASERS);
    }

    //CD 590 - True if the player was stun in the last seconds
    public bool IsStunned() {
      // Inclusive window: a stun at 10 s lasting 2 s reports true up to and including 12 s.
      return Time.time - m_LastStunTimeStamp <= m_TimeToStun;
    }

    //CD 590 - Freeze override state for trophy statistic
    public bool CanFreeze() {
      // Measured from the time OnRaceUpdate stamped at the end of the last stun; before any stun
      // that stamp is 0, so this is true once game time exceeds the delay.
      return Time.time - m_LastStunEndedTimeStamp > RocketRules.Instance.FreezeRepetitionDelay;
    }

    //CD 590 - True if the player can't accelerate by pressing any button during the Stun, otherwise False
    public bool IsInputBlockedByStun() {
      return IsStunned() && m_InputDisabledDuringStun;
    }

    public bool IsInButtonCooldown() {
      // Example: a release at 5 s with a 0.3 s cooldown blocks the button up to and including 5.3
      // s.
      return Time.time - m_LastButtonReleaseTimeStamp <= RocketRules.Instance.ActionButtonCooldown;
    }


    private void UpdateHeightLine() {
      // Takes only the height from the record and places the line at world x and z of 0.
      m_TopHeightLine.position = new Vector3(0, m_MaxReachedHeight, 0);
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Showing plays the sound and the pick-me animation on every call; hiding animates only if the
    /// circle was visible, so repeated hides do nothing.
    /// </summary>
    public void ShowHighlight(bool show) {
      bool wasActive = m_SelectedCircle.gameObject.activeSelf;

      m_SelectedCircle.gameObject.SetActive(show);

      if (show) {
        AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_SURPRISED, AvatarInfo.AvatarID);
        AvatarView.TriggerAnimation("Pick Me");
      } else if (wasActive) {
        AvatarView.TriggerAnimation("Sitting Idle");
      }
    }

    #endregion

    //CD 790 - Methods for online trading
    #region Online Trading

    public List<IRocketPart> GetVehiclePartsAtPosition(RocketPartPosition partPosition) {
      // Returns the stored list itself, so changes to it alter Parts; returns null for an empty
      // slot.
      if (!Parts.ContainsKey(partPosition)) {
        return null;
      }

      return Parts[partPosition];
    }

    public void ReplacePartAtPosition(RocketPartPosition partPosition, IRocketPart part) {
      // The whole existing list for the slot is dropped, then the vehicle is rebuilt with the
      // avatar attached and its rigidbodies made kinematic.
      if (Parts.ContainsKey(partPosition)) {
        Parts.Remove(partPosition);
      }

      Parts.Add(partPosition, new List<IRocketPart> {part});

      UpdateVehicleParts(true);
      EnablePhysics(false);
      AvatarView.TriggerAnimation("Got Gift");
    }

    public void AddPartAtPosition(RocketPartPosition partPosition, IRocketPart part) {
      // Adding a frame replaces the frame slot instead of appending to it.
      if (partPosition == RocketPartPosition.FRAME) {
        ReplacePartAtPosition(partPosition, part);
        return;
      }

      if (!Parts.ContainsKey(partPosition)) {
        Parts.Add(partPosition, new List<IRocketPart>());
      }

      // A part is added only if the slot holds no part of the same type; a duplicate still
      // triggers the rebuild below.
      if (part is RocketBooster && Parts[partPosition].Find(p => ((RocketBooster) p).Type == ((RocketBooster) part).Type) == null) {
        Parts[partPosition].Add(part);
      }

      if (part is RocketSpecial && Parts[partPosition].Find(p => ((RocketSpecial) p).Type == ((RocketSpecial) part).Type) == null) {
        Parts[partPosition].Add(part);
      }

      if (part is RocketBoostItem && Parts[partPosition].Find(p => ((RocketBoostItem) p).Type == ((RocketBoostItem) part).Type) == null) {
        Parts[partPosition].Add(part);
      }

      // Rebuilds on every call, even when nothing was added.
      UpdateVehicleParts(true);
      EnablePhysics(false);
      AvatarView.TriggerAnimation("Got Gift");
    }

    #endregion

    #region Race States

    public void ReachedFinish(int placement) {
      // The state changes first, so the finish enter handler stops the motor before the game state
      // is told of the placement, which is stored as a byte.
      ChangeState(EPlayerState.RACE_FINISH);
      ClientState.UIState = ERocketClientUIState.REACHED_FINISH; ;
      ClientState.CurrentRacePosition = (byte) placement;

      ((RocketGameState) Rocket.GameState).PlayerReachedFinish(this, placement);
    }

    public void PlayFinishEffectAndDeactivate() {
      ParticleHelper.PlayParticleSystem(m_FinishParticles, Frame.transform.position, Vector3.up);
      ParticleHelper.PlayParticleSystem(ParticleList.ParticleSystems.PRT_OMNI_FIREWORKS_GREEN,
        Frame.transform.position, Vector3.up);

      // Deactivating the object also stops its Update and the state callbacks; the IDLE enter
      // handler turns it back on.
      cachedGameObject.SetActive(false);
    }

    public void SetPhasedOut(bool enabled) {
      // Phasing out deactivates the object and zeroes the frame body's velocities, so phasing back
      // in starts from rest.
      gameObject.SetActive(!enabled);
      if (enabled) {
        Frame.Body.velocity = Vector3.zero;
        Frame.Body.angularVelocity = Vector3.zero;
      }
    }

    #endregion

    #region Frame Idle Animation

    public void StartFrameIdleMovement() {
      m_IsDoingFrameIdleMovement = true;

      // The current frame position becomes the base that targets wander around and that
      // EndFrameIdleMovement restores.
      m_FrameIdleBasePosition = Frame.cachedTransform.localPosition;
      m_LastFrameIdleTarget = m_FrameIdleBasePosition;
      m_FrameIdleTarget = m_FrameIdleBasePosition + Random.insideUnitSphere * 0.2f;
      m_LastFrameTargetChangeTimeStamp = Time.time;
      // Float overload, so the leg duration is picked once anywhere between 2 and 3 s.
      m_FrameTargetMoveDuration = Random.Range(2, 3f);
    }

    public void EndFrameIdleMovement() {
      m_IsDoingFrameIdleMovement = false;
      // Snaps back to the base position, wherever the current leg had reached.
      Frame.cachedTransform.localPosition = m_FrameIdleBasePosition;
    }

    #endregion

    #region FSM Callbacks

    //CD 355 - General
    private void OnIdleEnter(FSMState fromState) {
      gameObject.SetActive(true);
    }

    //CD 355 - ASSEMBLE
    private void OnAssembleEnter(FSMState fromState) {
      // During assembly the widget follows the player root; from the starting line on it follows
      // the frame.
      AvatarWidget.Follower.GameObjectToFollow = transform;

      gameObject.SetActive(true);

      // Rebuilt with the avatar attached; the rigidbodies stay kinematic until the race enter
      // handler turns physics on.
      UpdateVehicleParts(true);

      EnablePhysics(false);
    }

    private void OnAssembleUpdate() {
    }

    //CD 355 - STARTING LINE
    private void OnStartLineEnter(FSMState fromState) {
      AvatarView.TriggerAnimation("Sitting Idle");
      AvatarWidget.Follower.GameObjectToFollow = m_Frame.transform;
      AvatarWidget.Follower.Offset = RocketRules.Instance.RaceOffset;

      if (ClientState != null) {
        ClientState.CurrentRacePosition = 255;
        ClientState.UIState = UIClientStates.EMPTY;
      }
    }

    private void OnStartLineExit(FSMState toState) { }

    private void OnStartLineFixedUpdate() {
      if (m_Frame != null && !m_IsKilled) {
        // The engine also runs at the starting line; the debug flags are ORed in, and the third
        // argument is false while stunned.
        m_Frame.UpdateEngine(m_IsLeftSpeederDown || DBG_LeftSpeederDown, m_IsRightSpeederDown || DBG_RightSpeederDown, !IsStunned(), m_RotationInput);
      }
    }

    //CD 355 - RACE
    private void OnRaceEnter(FSMState fromState) {
      // Physics turns on here, then the rules' start force is applied to the frame body once.
      EnablePhysics(true);
      Frame.Body.AddForce(RocketRules.Instance.StartRoundBoostForce);

      if (ClientState != null) {
        ClientState.CurrentRacePosition = 255;
      }

      if (ClientState != null) {
        ClientState.CurrentRacePosition = 255;
        ClientState.UIState = UIClientStates.ACTION_BUTTON;
      }
    }

    private void OnRaceExit(FSMState toState) { }

    private void OnRaceUpdate() {
      bool wasButtonInteractable = ClientState.ActionButtonInteractable;
      // Each frame the button becomes non-interactable while a stun blocks input or the release
      // cooldown runs.
      bool canUseButton = !IsInputBlockedByStun() && !IsInButtonCooldown();

      ClientState.ActionButtonInteractable = canUseButton;

      // Only when interactable turns to non-interactable is the held press dropped and the motor
      // stopped, so holding the button does not keep thrusting.
      if (wasButtonInteractable && !canUseButton) {
        m_ButtonIsHeld = false;
        EnableMotor(m_ButtonIsHeld, m_ButtonIsHeld);
      }

      //CD 590 - If the stun event time has finished
      if (m_LastStunTimeStamp > 0 && Time.time - m_LastStunTimeStamp > m_TimeToStun) {
        //CD 590 - Stops the booster coroutine
        StopDisableBoosterDelayed();
        //CD 590 - Stop the  booster engine sound
        EnableMotor(false, false);
        //CD 590 - Disable stun FX and rigidbody mass override
        if (Frame != null) {
          Frame.ClearEffects();
          Frame.RestoreDefaultMass();
        }

        // Zeroing the timestamp makes this cleanup run once per stun; the end time it records is
        // what CanFreeze reads.
        m_LastStunTimeStamp = 0;
        m_LastStunEndedTimeStamp = Time.time;
      }
    }

    private void OnRaceFixedUpdate() {
      if (m_Frame != null && !m_IsKilled) {
        m_Frame.UpdateEngine(m_IsLeftSpeederDown || DBG_LeftSpeederDown, m_IsRightSpeederDown || DBG_RightSpeederDown, !IsStunned(), m_RotationInput);

        // The height line moves only when the record rises.
        if (m_Frame.transform.position.y > m_MaxReachedHeight) {
          m_MaxReachedHeight = m_Frame.transform.position.y;
          UpdateHeightLine();
        }
      }
    }

    //CD 355 - RACE FINISH
    private void OnRaceFinishEnter(FSMState fromState) {
      // Cancels any delayed shutdown and stops the motor, then removes the avatar from camera
      // tracking after the rules' delay and disables the boosters.
      StopDisableBoosterDelayed();
      EnableMotor(false, false);

      ((RocketCameraController) this.Rocket.CameraController).UntrackObject(AvatarView.gameObject,
        RocketRules.Instance.RaceCameraDelayRemoveTracking);
      m_Frame.DisableBoosters();
    }


    private void OnRaceFinishFixedUpdate() {
    }

    private void OnRaceFinishExit(FSMState toState) { }

    #endregion

    #region DEBUG - Construction and Setup

    [SerializeField] [Header("DEBUG CONSTRUCTION / TESTING")]
    private bool DBG_ApplyDBGParts = false;

    private bool DBG_LeftSpeederDown = false;
    private bool DBG_RightSpeederDown = false;
    [SerializeField] private RocketFrame m_DBGFramePrefab;
    [SerializeField] private RocketBooster m_DBGBoosterLeft;
    [SerializeField] private RocketBooster m_DBGBoosterRight;
    [SerializeField] private RocketSpecial m_DBGSpecial;
    [SerializeField] private RocketBoostItem m_DBGBoostItem;
    [SerializeField] private PlayerAvatarView m_DBGAvatarPrefab;

    /// <summary>
    /// Builds a fixed vehicle from serialized prefabs without going through Parts, so no booster
    /// Initialize call and no motor sound are set up here.
    /// </summary>
    private void DBGInitializeVehicle() {
      m_Frame = Instantiate(m_DBGFramePrefab, transform);
      m_Frame.transform.position = transform.position;
      RocketBooster left = Instantiate(m_DBGBoosterLeft, transform);
      RocketBooster right = Instantiate(m_DBGBoosterRight, transform);

      RocketSpecial special = null;
      if (m_DBGSpecial) {
        special = Instantiate(m_DBGSpecial, transform);
      }

      PlayerAvatarView avatar = null;
      if (m_DBGAvatarPrefab) {
        avatar = Instantiate(m_DBGAvatarPrefab, transform);
      }

      m_Frame.AttachParts(new List<RocketBooster> {left}, new List<RocketBooster> {right},
        new List<RocketSpecial> {special}, new List<RocketBoostItem>(0), avatar);
    }

    #endregion

    #region Stun Member Variables

    /// <summary>
    /// A timestamp of 0 means no stun is waiting for cleanup; m_TimeToStun keeps the last duration
    /// after the stun ends.
    /// </summary>
    private float m_LastStunTimeStamp;
    private float m_TimeToStun;
    private bool m_InputDisabledDuringStun;

    #endregion

    #region Button Input Events

    /// <summary>
    /// Set by an accepted press and cleared by a release or when the button becomes
    /// non-interactable.
    /// </summary>
    private bool m_ButtonIsHeld;
    private float m_LastStunEndedTimeStamp;

    #endregion

    #region Frame Idle Animation

    /// <summary>
    /// Idle wander state: the base position, the current leg's start and end, when the leg began
    /// and how long each leg lasts.
    /// </summary>
    private bool m_IsDoingFrameIdleMovement;
    private Vector3 m_FrameIdleBasePosition;
    private Vector3 m_LastFrameIdleTarget;
    private Vector3 m_FrameIdleTarget;
    private float m_LastFrameTargetChangeTimeStamp;
    private float m_FrameTargetMoveDuration;

    #endregion

      // CD 743
      private IEnumerator m_DisableBoosterDelayedCR;
  }
}
