/*
 * Settings panel for choosing between gyroscope and accelerometer tilt input, stored as
 * LocalProfile.UseAccelerometer. Begin activates the panel and checks the hardware. It forces the
 * flag to fit what the device has, labels the default option, and dims unavailable options to 40%
 * alpha. EnableGyro and EnableAccelerometer change the flag only when the matching sensor exists.
 * Each of them, and Begin, then calls RefreshUI to show the on, off or unavailable marker for each
 * sensor.
 */
using Frantics.Core;
using GalvoNor;
using TMPro;
using UnityEngine;

public class UIClientSettingsInput : BaseGameObject
{
    [Header("Gyro")]
    [SerializeField]
    private GameObject m_GyroGroup;
    [SerializeField]
    private CanvasGroup m_GyroCanvasGroup;
    [SerializeField]
    private GameObject m_GyroOnObject;
    [SerializeField]
    private GameObject m_GyroOffObject;
    [SerializeField]
    private GameObject m_GyroUnavailableObject;
    [SerializeField]
    private TextMeshProUGUI m_GyroButtonLabel;

    [Header("Accelerometer")]
    [SerializeField]
    private GameObject m_AccGroup;
    [SerializeField]
    private CanvasGroup m_AccCanvasGroup;
    [SerializeField]
    private GameObject m_AccOnObject;
    [SerializeField]
    private GameObject m_AccOffObject;
    [SerializeField]
    private GameObject m_AccUnavailableObject;
    [SerializeField]
    private TextMeshProUGUI m_AccButtonLabel;

    /// <summary>
    /// m_HasGyro and m_HasAccelerometer are set by CheckInputAndRefreshUI. Before Begin they are
    /// false, so the Enable methods change nothing and RefreshUI shows both sensors as unavailable.
    /// </summary>
    private bool m_HasGyro;
    private bool m_HasAccelerometer;


    public void Begin()
    {
        cachedGameObject.SetActive(true);
        CheckInputAndRefreshUI();
    }

    public void ToggleInputMode()
    {
        // Flips the stored mode without checking hardware. It does not call RefreshUI, so the
        // markers keep their old state until another method refreshes them.
        if(LocalProfile.Instance != null)
        {
            LocalProfile.Instance.UseAccelerometer = !LocalProfile.Instance.UseAccelerometer;
        }
    }

    [ContextMenu("Enable Gyro")]
    public void EnableGyro()
    {

        if (m_HasGyro && LocalProfile.Instance != null)
        {
            LocalProfile.Instance.UseAccelerometer = false;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
        }

        RefreshUI();
    }

    [ContextMenu("Enable Accelerometer")]
    public void EnableAccelerometer()
    {

        if (m_HasAccelerometer && LocalProfile.Instance != null)
        {
            LocalProfile.Instance.UseAccelerometer = true;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
        }

        RefreshUI();
    }

    private void CheckInputAndRefreshUI()
    {
        m_HasGyro = SystemInfo.supportsGyroscope;
        // Without a gyro the accelerometer is forced on. The accelerometer check below runs
        // second, so a device with neither sensor ends up with the flag false.
        if (LocalProfile.Instance != null && !m_HasGyro)
        {
            LocalProfile.Instance.UseAccelerometer = true;
        }
        m_HasAccelerometer = SystemInfo.supportsAccelerometer;
        if (LocalProfile.Instance != null && !m_HasAccelerometer)
        {
            LocalProfile.Instance.UseAccelerometer = false;
        }

        if (m_HasGyro)
        {
            m_GyroCanvasGroup.alpha = 1f;
            // The "Default" suffix goes on the gyroscope when one exists, and otherwise on the
            // accelerometer.
            m_GyroButtonLabel.SetNapText("GEN_Settings_TiltInput_Gyroscope".NapLocalized() + " " + "GEN_Settings_TiltInput_Default".NapLocalized());
            m_AccButtonLabel.SetNapText("GEN_Settings_TiltInput_Accelerometer".NapLocalized());
        }
        else
        {
            m_GyroCanvasGroup.alpha = 0.4f;
            m_GyroButtonLabel.SetNapText("GEN_Settings_TiltInput_Gyroscope".NapLocalized());
            m_AccButtonLabel.SetNapText("GEN_Settings_TiltInput_Accelerometer".NapLocalized() + " " + "GEN_Settings_TiltInput_Default".NapLocalized());
        }

        if (m_HasAccelerometer)
        {
            m_AccCanvasGroup.alpha = 1f;
        }
        else
        {
            m_AccCanvasGroup.alpha = 0.4f;
        }

        RefreshUI();
    }

    private void RefreshUI()
    {
        // Each sensor shows exactly one of on, off or unavailable. The gyro's on and off markers
        // are the inverse of the accelerometer's, since both come from the same flag.
        if (m_HasGyro)
        {
            m_GyroOnObject.SetActive(!LocalProfile.Instance.UseAccelerometer);
            m_GyroOffObject.SetActive(LocalProfile.Instance.UseAccelerometer);
            m_GyroUnavailableObject.SetActive(false);
        }
        else
        {
            m_GyroOnObject.SetActive(false);
            m_GyroOffObject.SetActive(false);
            m_GyroUnavailableObject.SetActive(true);
        }
        if (m_HasAccelerometer)
        {
            // This reads LocalProfile.Instance directly, with no null check.
            m_AccOnObject.SetActive(LocalProfile.Instance.UseAccelerometer);
            m_AccOffObject.SetActive(!LocalProfile.Instance.UseAccelerometer);
            m_AccUnavailableObject.SetActive(false);
        }
        else
        {
            m_AccOnObject.SetActive(false);
            m_AccOffObject.SetActive(false);
            m_AccUnavailableObject.SetActive(true);
        }
    }
}
