/*
 * Shows one player's widget: name, photo, animal image, crowns or score, sabotage image, hearts
 * for lives, and the disconnected, AI and waiting-for-ready states. Each display setter stores its
 * value, then either calls UpdateUI at once or, while the Animator is in use, raises a flag that
 * Update consumes, so several changes in one frame cause one refresh. Player data arrives through
 * the Player property or a matching OnPlayerDataUpdated event, and both go through UpdatePlayer.
 * UpdateHearts spawns, explodes and pools hearts, and scale changes run as DOTween tweens.
 */
using DG.Tweening;
using Frantics;
using Frantics.Core;
using Frantics.Sabotages;
using GalvoNor;
using LansaRex.BelmeLix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Widget settings editable in the inspector; Mode, AnimalMode, ShowName, ShowPhoto and WidgetScale
/// match the PlayerAvatarWidget properties of the same names.
/// </summary>
[System.Serializable]
public class AvatarWidgetSetup
{
    public bool UseCustomOffset;
    /// <summary>
    /// The follower's offset from its player while following, used when UseCustomOffset is set.
    /// </summary>
    public Vector2 FollowerOffset;
    public DisplayMode Mode;
    public AnimalDisplayMode AnimalMode;
    public float Spacing = -125;
    public bool ShowName = true;
    public bool ShowPhoto = true;
    public float WidgetScale = 1;
}

public class PlayerAvatarWidget : BaseGameObject
{
    [Header("Panels")]
    [SerializeField] RectTransform m_SidePanel = default;
    [SerializeField] RectTransform m_TopLeftPanel = default;
    [Header("Player Photo")]
    [SerializeField] RectTransform m_PictureMask = default;
    [SerializeField] RawImage m_Picture = default;
    [Header("Player Name")]
    [SerializeField] Transform m_PlayerNameTag = default;
    [SerializeField] TMPro.TextMeshProUGUI m_PlayerNameText = default;
    [Header("Animal")]
    [SerializeField] Image m_AnimalImage = default;
    [Header("Crown")]
    [SerializeField] TMPro.TextMeshProUGUI m_PlayerCrownsText = default;
    [SerializeField] Image m_CrownIcon = default;
    [Header("Score")]
    [SerializeField] TMPro.TextMeshProUGUI m_ScoreBottomText = default;
    [SerializeField] TMPro.TextMeshProUGUI m_ScoreSideText = default;
    [Header("Sabotage")]
    [SerializeField] Image m_SabotageImage = default;
    [Header("Colorized")]
    [SerializeField] Image[] m_ImagesToTint = default;
    [Header("Disconnected")]
    [SerializeField] CanvasGroup m_CrownsDisconnectedPanel = default;
    [SerializeField] CanvasGroup m_ScoreDisconnectedPanel = default;
    [Header("AI")]
    [SerializeField] CanvasGroup m_AnimalInRingPanel = default;
    [SerializeField] Image m_AnimalInRingImage = default;
    [Header("Ready")]
    [SerializeField] CanvasGroup m_SidePanelWaitingForReadyPanel = default;
    [SerializeField] CanvasGroup m_WaitingForReadyPanel = default;

    [SerializeField] Image m_DeadSplatImg = default;

    /// <summary>
    /// Taken from the same GameObject in Awake; when it is null, IsAnimated and CanAnimate are
    /// false and UpdateUI uses the direct path.
    /// </summary>
    Animator m_Animator;

    /// <summary>
    /// AI-control state as of the previous UpdateUI; when it differs from the player's current
    /// state, UpdateUI plays the scale pulse.
    /// </summary>
    bool m_WasControlledByAI;
    // Hearts:
    [SerializeField] RectTransform m_HeartsPanel = default;
    [SerializeField] Animator m_HeartAnimatorTemplate = default;
    [SerializeField] float m_MinHeartsIntervalDistance = 20f;
    [SerializeField] float m_MaxHeartsIntervalDistance = 50f;
    [SerializeField] int m_HeartsForMinInvervalDistance = 3;
    [SerializeField] int m_HeartsForMaxInvervalDistance = 8;
    /// <summary>
    /// Hearts now counted as lives, in spawn order; after each UpdateHearts their count equals
    /// m_LastNumberOfLives, and the removal branch relies on this.
    /// </summary>
    List<Animator> m_HeartAnimators = new List<Animator>();
    /// <summary>
    /// Exploded hearts kept for reuse; spawning pops from here before it makes a new copy of the
    /// template.
    /// </summary>
    Stack<Animator> m_RemovedHeartAnimators = new Stack<Animator>();

    /// <summary>
    /// Deferred refresh: setters raise this while animated, and Update runs UpdateUI once and then
    /// clears it.
    /// </summary>
    bool m_ShouldUpdateUI;
    bool m_ShowLives;
    bool m_ShowPhoto = true;
    bool m_ShowName = true;
    bool m_ShowSabotages;
    int m_NumberOfLives;
    /// <summary>
    /// Number of hearts last displayed; UpdateHearts spawns or explodes the difference between this
    /// and m_NumberOfLives.
    /// </summary>
    int m_LastNumberOfLives;
    bool m_ShouldUpateScore = true;
    bool m_IsWaitingForReady;
    float m_WidgetScale = 1;
    DisplayMode m_DisplayMode;
    AnimalDisplayMode m_AnimalDisplayMode;
    PlayerData m_Player;
    Tweener m_ScaleTweener;
    Sequence m_ControlledByAISequence;

    [SerializeField] float m_HeartScale = 3.968254f;

    RectTransform m_RectTransform;
    public RectTransform RectTransform
    {
        get
        {
            if (!m_RectTransform)
            {
                m_RectTransform = GetComponent<RectTransform>();
            }
            return m_RectTransform;
        }
    }

    UIFollower m_Follower;
    public UIFollower Follower
    {
        get
        {
            if (!m_Follower)
            {
                m_Follower = GetComponent<UIFollower>();
            }

            return m_Follower;
        }
    }

    public bool ShouldUpdateUI
    {
        get
        {
            return m_ShouldUpdateUI;
        }

        set
        {
            m_ShouldUpdateUI = value;
        }
    }

    public bool IsAnimated
    {
        get
        {
            return m_Animator != null ? !m_Animator.GetBool("NoAnims") : false;
        }
        set
        {
            // Writes only when CanAnimate, so setting this on an inactive widget or one without a
            // controller has no effect.
            if (CanAnimate)
            {
                m_Animator.SetBool("NoAnims", !value);
            }
        }
    }

    public bool ShowPhoto
    {
        get
        {
            return m_ShowPhoto;
        }

        set
        {
            m_ShowPhoto = value;

            // Every display setter below follows this pattern: when animated, the refresh waits
            // for the next Update; otherwise UpdateUI runs at once.
            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public bool ShowName
    {
        get
        {
            return m_ShowName;
        }

        set
        {
            m_ShowName = value;
            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public bool ShowLives
    {
        get
        {
            return m_ShowLives;
        }

        set
        {
            m_ShowLives = value;
            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public bool ShowSabotages
    {
        get
        {
            return m_ShowSabotages;
        }
        set
        {
            m_ShowSabotages = value;

            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public int NumberOfLives
    {
        get
        {
            return m_NumberOfLives;
        }
        set
        {
            // Negative values clamp to 0, so removing 3 hearts from 2 leaves 0, not -2.
            m_NumberOfLives = Mathf.Clamp(value, 0, int.MaxValue);
            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public bool IsWaitingForReady
    {
        get
        {
            return m_IsWaitingForReady;
        }

        set
        {
            m_IsWaitingForReady = value;
            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public DisplayMode Mode
    {
        get
        {
            return m_DisplayMode;
        }

        set
        {
            m_DisplayMode = value;

            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public AnimalDisplayMode AnimalMode
    {
        get
        {
            return m_AnimalDisplayMode;
        }

        set
        {
            m_AnimalDisplayMode = value;

            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    public PlayerData Player
    {
        get
        {
            return m_Player;
        }
        set
        {
            UpdatePlayer(value);
        }
    }

    public bool ShouldUpdateScoreVisual
    {
        get
        {
            return m_ShouldUpateScore;
        }
        set
        {
            m_ShouldUpateScore = value;
            // While the flag is false, UpdatePlayer leaves the score texts alone; setting it true
            // again redraws the current PointsCount at once.
            if (value && m_Player != null)
            {
                UpdateScore(m_Player.PointsCount);
            }
        }
    }

    public float WidgetScale
    {
        get
        {
            return m_WidgetScale;
        }

        set
        {
            m_WidgetScale = value;
            if (IsAnimated)
            {
                ShouldUpdateUI = true;
            }
            else
            {
                UpdateUI();
            }
        }
    }

    bool CanAnimate
    {
        get
        {
            // Needs the component active and enabled and an Animator with a controller; otherwise
            // UpdateUI toggles objects and alphas directly.
            return isActiveAndEnabled && m_Animator != null && m_Animator.runtimeAnimatorController != null;
        }
    }

    private bool IsDOTScaling
    {
        get
        {
            // UpdateUI checks this so it does not start the AI pulse while either scale animation
            // is still playing.
            bool playingSeq = m_ControlledByAISequence != null && m_ControlledByAISequence.IsPlaying();
            bool playingTween = m_ScaleTweener != null && m_ScaleTweener.IsPlaying();

            return playingSeq || playingTween;
        }
    }

    public Vector2 FollowAnchorPos
    {
        get
        {
            return Follower.CalculateScreenPosition();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        m_Animator = GetComponent<Animator>();
        
        // The dead splat starts hidden; only UpdateHearts and VisualizeHearts turn it on.
        if(m_DeadSplatImg)
            m_DeadSplatImg.gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Listeners are added here and removed in OnDisable, so a disabled widget ignores player,
        // sabotage and reset events.
        KNEvents.Instance.AddListener<OnPlayerDataUpdated>(OnPlayerDataUpdated);
        KNEvents.Instance.AddListener<Sabotage_SendSabotage>(SetSabotageImage);
        KNEvents.Instance.AddListener<Sabotage_ResetSabotageImages>(ResetSabotageImages);

        // Restores the existing hearts before the player is applied again, since the player may
        // have changed while the widget was disabled.
        ResetHearts();

        if(m_Player)
            UpdatePlayer(m_Player);

        if (IsAnimated)
        {
            ShouldUpdateUI = true;
        }
        else
        {
            UpdateUI();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        KNEvents.Instance.RemoveListener<OnPlayerDataUpdated>(OnPlayerDataUpdated);
        KNEvents.Instance.RemoveListener<Sabotage_SendSabotage>(SetSabotageImage);
        KNEvents.Instance.RemoveListener<Sabotage_ResetSabotageImages>(ResetSabotageImages);
    }

    void Update()
    {
        if (ShouldUpdateUI)
        {
            UpdateUI();
            ShouldUpdateUI = false;
        }
    }

    /// <summary>
    /// Applies all stored display state in one pass; each section sets an Animator bool when
    /// CanAnimate, or else sets active flags and CanvasGroup alphas directly.
    /// </summary>
    void UpdateUI()
    {
        if (IsAnimated)
        {
            if (transform.localScale.x != WidgetScale)
            {
                TweenScaleWidget();
            }
        }
        else
        {
            transform.localScale = Vector3.one * m_WidgetScale;
        }

        m_PlayerNameTag.gameObject.SetActive(m_ShowName);
        if (CanAnimate)
        {
            m_Animator.SetBool("PlayerNameShown", m_ShowName);
        }

        m_HeartsPanel.gameObject.SetActive(m_ShowLives);
        // Hearts update only while lives are shown, so changes made while hidden arrive as one
        // difference: 3 shown, then set to 1, explodes two hearts.
        if (m_ShowLives)
        {
            UpdateHearts();
        }

        m_PictureMask.gameObject.SetActive(m_ShowPhoto);

        // Mode == ScoreNumberSide
        bool showSidePanel = m_DisplayMode == DisplayMode.ScoreNumberSide;
        if (CanAnimate)
        {
            m_Animator.SetBool("SidePanelShown", showSidePanel);
        }
        else
        {
            m_SidePanel.gameObject.SetActive(showSidePanel);
        }
        m_ScoreSideText.gameObject.SetActive(m_DisplayMode == DisplayMode.ScoreNumberSide);

        // Animal image/panel
        bool showAnimalImage = m_AnimalDisplayMode != AnimalDisplayMode.Hidden && (!m_Player || !m_Player.IsControlledByAI);
        bool showInRingAnimalImage = m_Player && m_Player.IsControlledByAI;
        if (CanAnimate)
        {
            m_Animator.SetBool("AnimalShown", showAnimalImage);
            m_Animator.SetBool("InRingAnimalShown", showInRingAnimalImage);
        }
        else
        {
            m_AnimalImage.gameObject.SetActive(showAnimalImage);
            // In this direct path, the alpha is 1 when the in-ring image should be shown and 0
            // otherwise; the disconnected panels below use the same mapping.
            m_AnimalInRingPanel.alpha = showInRingAnimalImage ? 1f : 0f;
        }

        // Mode == Crowns
        if (CanAnimate)
        {
            m_Animator.SetBool("TopLeftPanelShown", m_DisplayMode == DisplayMode.Crowns);
        }
        else
        {
            m_TopLeftPanel.gameObject.SetActive(m_DisplayMode == DisplayMode.Crowns);
        }
        m_CrownIcon.gameObject.SetActive(m_DisplayMode == DisplayMode.Crowns);
        m_PlayerCrownsText.gameObject.SetActive(m_DisplayMode == DisplayMode.Crowns);

        m_SabotageImage.gameObject.SetActive(m_ShowSabotages);

        if (m_Player)
        {
            // The side-panel disconnected overlay is used only in ScoreNumberSide mode, and the
            // crowns overlay in every other mode; with no bound player both stay as they are.
            bool showCrownDisconnected = m_Player.IsDisconnected && m_DisplayMode != DisplayMode.ScoreNumberSide;
            bool showScoreDisconnected = m_Player.IsDisconnected && m_DisplayMode == DisplayMode.ScoreNumberSide;
            if (CanAnimate)
            {
                m_Animator.SetBool("NormalDisconnectedShown", showCrownDisconnected);
                m_Animator.SetBool("ScoreDisconnectedShown", showScoreDisconnected);
            }
            else
            {
                m_CrownsDisconnectedPanel.alpha = showCrownDisconnected ? 1f : 0f;
                m_ScoreDisconnectedPanel.alpha = showScoreDisconnected ? 1f : 0f;
            }
        }

        // The pulse plays only when the AI flag changed since the previous UpdateUI; while a scale
        // tween or an earlier pulse is playing it is skipped, not queued.
        if (m_Player && m_WasControlledByAI != m_Player.IsControlledByAI) {
            if (!IsDOTScaling && IsAnimated)
            {
                m_ControlledByAISequence = DOTween.Sequence();
                // Timeline: a 0.1 s wait, a shrink to zero from 0.1 s to 0.37 s, and a grow back
                // to WidgetScale inserted at 0.127 s that runs until 0.527 s.
                m_ControlledByAISequence.AppendInterval(0.1f);
                m_ControlledByAISequence.Append(transform.DOScale(0f, 0.27f).SetEase(FranticsCustomEases.OutBouncy025()));
                m_ControlledByAISequence.Insert(0.127f, transform.DOScale(Vector3.one * WidgetScale, 0.4f).SetEase(FranticsCustomEases.OutBouncy025()));
            }
        }

        if (CanAnimate)
        {
            m_Animator.SetBool("WaitingForReady", IsWaitingForReady);
        }
        else
        {
            // Without the Animator, the ready overlay goes on the side panel in ScoreNumberSide
            // mode and on the main panel otherwise.
            m_WaitingForReadyPanel.alpha = (IsWaitingForReady && m_DisplayMode != DisplayMode.ScoreNumberSide) ? 1f : 0f;
            m_SidePanelWaitingForReadyPanel.alpha = (IsWaitingForReady && m_DisplayMode == DisplayMode.ScoreNumberSide) ? 1f : 0f;
        }

        // moved down slightly for ar-ar font height to match the other UI 
        if (NapLoc.Instance.CurrentLangCode.ToLower() == "ar-ar")
        {
            // ToLower makes the language match ignore case; y is set to a fixed value, not
            // shifted, so repeated refreshes don't move the text further.
            m_ScoreSideText.rectTransform.anchoredPosition = new Vector2(m_ScoreSideText.rectTransform.anchoredPosition.x, 23.5f);
        }

        m_WasControlledByAI = m_Player && m_Player.IsControlledByAI;
    }

    void OnPlayerDataUpdated(OnPlayerDataUpdated e)
    {
        // Ignores events with no Guid or no data, and any event when no player is bound; on a
        // match the widget switches to the event's PlayerData object.
        if (!string.IsNullOrEmpty(e.Guid) && e.Data != null && m_Player && m_Player.Guid == e.Guid)
        {
            UpdatePlayer(e.Data);
        }
    }

    void SetSabotageImage(Sabotage_SendSabotage sendSabotageEvent)
    {
    }

    void ResetSabotageImages(Sabotage_ResetSabotageImages resetSabotageImages)
    {
        // Turns off the Image component and clears its sprite; whether the GameObject is active
        // stays up to ShowSabotages.
        m_SabotageImage.enabled = false;
        m_SabotageImage.sprite = null;
    }

    public void UpdatePhoto(Texture2D photoTex)
    {
        m_Picture.texture = photoTex;
    }

    void UpdatePlayer(PlayerData data)
    {
        // Assigned before the null check, so passing null unbinds the player, logs an error and
        // skips the refresh.
        m_Player = data;
        if (m_Player == null)
        {
            D.UIError("Null player data!");
            return;
        }

        // An empty or null name sets null text; otherwise the name is upper-cased and passed
        // through NapEnglishRTLNameFixed.
        m_PlayerNameText.SetNapText((string.IsNullOrEmpty(m_Player.PlayerName)) ? null : m_Player.PlayerName.ToUpper().NapEnglishRTLNameFixed());

        m_Picture.texture = m_Player.AvatarPhoto;
        // Written to the field, not the property, so nothing refreshes here; the refresh at the
        // end of this method redraws the hearts.
        m_NumberOfLives = m_Player.NumberOfLives;

        if (m_Player.Avatar)
        {
            if (m_AnimalImage)
            {
                // The ring image gets the avatar's ring sprite and the in-ring image gets its
                // text-message sticker; each is skipped when its image is missing.
                AtlasLoader.SetImageToSpriteFromAtlas(m_AnimalImage, m_Player.Avatar.AvatarRingSprite);
            }

            if (m_AnimalInRingImage)
            {
                AtlasLoader.SetImageToSpriteFromAtlas(m_AnimalInRingImage, m_Player.Avatar.TextMessageAnimalSticker);
            }
        }

        if (ShouldUpdateScoreVisual)
        {
            UpdateScore(m_Player.PointsCount);
        }

        foreach (Image img in m_ImagesToTint)
        {
            img.color = m_Player.UIColor;
        }

        m_PlayerCrownsText.SetNapText("" + m_Player.CrownsCount);

        if (IsAnimated)
        {
            ShouldUpdateUI = true;
        }
        else
        {
            UpdateUI();
        }
    }

    void UpdateScore(int score)
    {
        if (m_ScoreSideText)
        {
            m_ScoreSideText.SetNapText("" + score);
        }

        if (m_ScoreBottomText)
        {
            m_ScoreBottomText.SetNapText("" + score);
        }
    }

    public Transform GetScoreTextTransform()
    {
        return m_ScoreBottomText.transform;
    }

    public RectTransform GetCrownTextTransform()
    {
        return m_PlayerCrownsText.rectTransform;
    }

    void UpdateHearts()
    {
        // A positive change spawns hearts and a negative one explodes them; going from 2 to 5
        // spawns indices 2, 3 and 4.
        int changeInLives = m_NumberOfLives - m_LastNumberOfLives;

        // Returning early also leaves the dead splat as it is when the count has not changed.
        if (changeInLives == 0)
        {
            return;
        }

        if (changeInLives > 0)
        {
            // Spawn new hearts
            for (int i = 0; i < changeInLives; i++)
            {
                int index = m_LastNumberOfLives + i;
                Animator heart = null;
                if (m_RemovedHeartAnimators.Count > 0)
                {
                    // Reuses the most recently exploded heart first; a new copy of the template,
                    // under the template's parent, is made only when the pool is empty.
                    heart = m_RemovedHeartAnimators.Pop();
                }
                else
                {
                    heart = Instantiate(m_HeartAnimatorTemplate, m_HeartAnimatorTemplate.transform.parent);
                }
                
                heart.gameObject.SetActive(true);
                // Rejoins the layout and resets scale, because a pooled heart left the layout when
                // it exploded and may have been shrunk.
                heart.GetComponent<LayoutElement>().ignoreLayout = false;
                heart.transform.localScale = new Vector3(m_HeartScale, m_HeartScale, m_HeartScale);
                heart.name = ("HeartLife_" + index);
                heart.SetTrigger("Spawn");

                m_HeartAnimators.Add(heart);
            }
        }
        else
        {
            // Remove hearts
            List<Animator> toRemove = new List<Animator>();
            // Collects the newest hearts by reading from the end before anything is removed, so
            // indices don't shift; going from 5 to 2 takes indices 4, 3 and 2.
            for (int i = 0; i < -changeInLives; i++)
            {
                Animator heart = m_HeartAnimators[m_HeartAnimators.Count - 1 - i];
                toRemove.Add(heart);
            }

            foreach (var heart in toRemove)
            {
                m_HeartAnimators.Remove(heart);
                heart.SetTrigger("Explode");
                // Exploded hearts stay active so the Explode animation can play, but leave the
                // layout so the remaining hearts close up.
                heart.GetComponent<LayoutElement>().ignoreLayout = true;
                m_RemovedHeartAnimators.Push(heart);
            }
        }

        if (m_DeadSplatImg)
            m_DeadSplatImg.gameObject.SetActive(m_NumberOfLives <= 0 && ShowLives);

        m_LastNumberOfLives = m_NumberOfLives;
    }

    /// <summary>
    /// Puts every heart in the list back to full scale, e.g. after ShrinkHearts zeroed them, fires
    /// Spawn again on a heart whose second child is inactive, and hides the splat.
    /// </summary>
    public void ResetHearts()
    {
        for (int i = 0; i < m_HeartAnimators.Count; i++)
        {
            m_HeartAnimators[i].transform.localScale = new Vector3(m_HeartScale, m_HeartScale, m_HeartScale);

            Transform heartTrf = m_HeartAnimators[i].transform.GetChild(1);
            bool heartIsActive = true;
            if (heartTrf != null)
            {
                heartIsActive = heartTrf.gameObject.activeSelf;
            }

            // i is zero-based and the test uses >=, so with NumberOfLives 2 the hearts at indices
            // 0 through 2 qualify.
            if (!heartIsActive && NumberOfLives >= i)
            {
                m_HeartAnimators[i].SetTrigger("Spawn");
            }
        }

        RemoveSplat();
    }

    /// <summary>
    /// Coroutine that shrinks hearts to zero one at a time from the last life down, waiting for
    /// each tween: 3 lives shrinks indices 2, 1, 0, and then ShowLives false hides the panel.
    /// </summary>
    public IEnumerator ShrinkHearts()
    {
        for (int i = NumberOfLives; i > 0; i--)
        {
            if (m_HeartAnimators.Count > i - 1)
            {
                yield return m_HeartAnimators[i - 1].transform.DOScale(Vector3.zero, FranticsSettings.FlowConfig.HeartShrinkDuration).WaitForCompletion();
            }
        }

        ShowLives = false;
    }

    public void RemoveSplat()
    {
        if (m_DeadSplatImg != null)
            m_DeadSplatImg.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets heart scales without animation: the first m_NumberOfLives hearts get full scale and the
    /// rest get zero, so 2 lives with 4 hearts shows indices 0 and 1.
    /// </summary>
    public void VisualizeHearts(bool showSplatIfDead = true)
    {
        if (ShowLives)
        {
            for (int i = 0; i < m_HeartAnimators.Count; i++)
            {
                m_HeartAnimators[i].transform.localScale = (i < m_NumberOfLives) ? new Vector3(m_HeartScale, m_HeartScale, m_HeartScale) : new Vector3(0, 0, 0);
            }

            if (m_DeadSplatImg)
                m_DeadSplatImg.gameObject.SetActive(m_NumberOfLives <= 0 && showSplatIfDead);
        }
    }

    /// <summary>
    /// Finishes any running AI pulse or scale tween at its end value first, so the new tween starts
    /// from that scale and only one tween drives it.
    /// </summary>
    public Tween TweenScaleWidget ()
    {
        if (m_ControlledByAISequence != null)
        {
            m_ControlledByAISequence.Kill(complete: true);
        }

        if (m_ScaleTweener != null)
        {
            m_ScaleTweener.Kill(complete: true);
        }

        float diff = (WidgetScale) - transform.localScale.x;
        // Duration grows with the square root of the change: going from 1 to 0.75 takes sqrt(0.25)
        // × 0.2 = 0.1 s, and going from 0 to 1 takes 0.2 s.
        float duration = Mathf.Pow(System.Math.Abs(diff), 0.5f) * 0.2f;

        m_ScaleTweener = transform.DOScale(WidgetScale, duration).OnComplete(() =>
        {
        });

        return m_ScaleTweener;
    }

    /// <summary>
    /// Context-menu helpers: each sets the lives flag on the field, then changes NumberOfLives,
    /// whose setter clamps at zero and refreshes.
    /// </summary>
    [ContextMenu("Add heart")]
    void DBG_AddHeart()
    {
        m_ShowLives = true;
        NumberOfLives++;
    }

    [ContextMenu("Remove heart")]
    void DBG_RemoveHeart()
    {
        m_ShowLives = true;
        NumberOfLives--;
    }

    [ContextMenu("Add 3 hearts")]
    void DBG_Add3Hearts()
    {
        m_ShowLives = true;
        NumberOfLives += 3;
    }

    [ContextMenu("Remove 3 hearts")]
    void DBG_Remove3Hearts()
    {
        m_ShowLives = true;
        NumberOfLives -= 3;
    }
}
