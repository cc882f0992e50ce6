/*
 * A button the player holds to confirm gyro calibration. Pressing starts a fill timer and a sound,
 * and releasing stops the sound while Update empties the fill. A full fill calls the calibration
 * page's OnConfirmCalibration.
 */
using GalvoNor;
using GalvoNor.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GyroCalibrationButton : BaseGameObject, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private UIClientSettingsGyroCalibration m_CalibrationPage;
    [SerializeField]
    private Image m_FillImage;
    [SerializeField]
    private float m_HoldDuration;
    private bool m_ButtonIsHeld;
    private float m_ButtonHeldDuration;
    private AudioClipHandle m_buttonHoldAudioHandle;


    /// <summary>
    /// Resets the hold state so that reopening the page shows an empty fill.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        m_ButtonIsHeld = false;
        m_ButtonHeldDuration = 0f;
        m_FillImage.fillAmount = 0;
    }

    #region Settings Page
    public void OnPointerDown(PointerEventData eventData)
    {
        m_ButtonIsHeld = true;
        m_ButtonHeldDuration = 0f;
        m_buttonHoldAudioHandle = AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_EVERYONEREADY);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        m_ButtonIsHeld = false;
        if(m_buttonHoldAudioHandle != null)
        {
            m_buttonHoldAudioHandle.Release();
            m_buttonHoldAudioHandle = null;
        }
    }

    void Update()
    {
        if (m_ButtonIsHeld)
        {
            m_ButtonHeldDuration += Time.deltaTime;

            // Fill is the time held divided by m_HoldDuration; with 2 s, one second held shows
            // half full.
            float fillAmount = Mathf.Clamp01(m_ButtonHeldDuration / m_HoldDuration);
            m_FillImage.fillAmount = fillAmount;

            // Once full, the page confirms and the hold sound is released; OnPointerUp checks the
            // handle for null, so it does not release it twice.
            if (fillAmount >= 1.0f)
            {
                m_CalibrationPage.OnConfirmCalibration();
                if (m_buttonHoldAudioHandle != null)
                {
                    m_buttonHoldAudioHandle.Release();
                    m_buttonHoldAudioHandle = null;
                }
            }
        }
        else
        {
            // Releasing early throws away progress, so the hold must be continuous.
            m_ButtonHeldDuration = 0.0f;
            m_FillImage.fillAmount = 0;
        }
    }
    #endregion
}
