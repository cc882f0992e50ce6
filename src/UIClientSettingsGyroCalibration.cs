/*
 * Walks the player through calibrating the neutral tilt angle, using four panels: intro,
 * calibration, error and complete. Open* methods show exactly one panel. While the calibration
 * panel is active, Update reads gravity from the gyro, the accelerometer, or the
 * Horizontal/Vertical axes. It smooths the y value over the last three frames, turns it into an
 * angle, and moves an indicator within the min–max band. OnConfirmCalibration saves that angle to
 * LocalProfile, or shows the error panel if the angle is out of range. The complete panel invokes
 * the Begin callback after 2 seconds.
 */
using System;
using System.Collections.Generic;
using Frantics.Core;
using GalvoNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIClientSettingsGyroCalibration : BaseGameObject
{
    [Header("Panels")]
    [SerializeField]
    private GameObject m_IntroPanel = null;
    [SerializeField]
    private GameObject m_CalibrationPanel = null;
    [SerializeField]
    private GameObject m_ErrorPanel = null;
    [SerializeField]
    private GameObject m_CompletePanel = null;

    [Header("Other")]
    [SerializeField]
    private GameObject m_WarningSign = null;

    [Header("Calibration Settings")]
    [SerializeField]
    private float m_MinAngle;
    [SerializeField]
    private float m_MaxAngle;
    [SerializeField]
    private float m_IndicatorRange;
    [SerializeField]
    private RectTransform m_DefaultCalibration = null;
    [SerializeField]
    private RectTransform m_Indicator = null;
    [SerializeField]
    private RectTransform m_CurrentCalibration = null;


    [Header("Calibration Completed")]
    [SerializeField]
    private RectTransform m_CompletedDefaultCalibration = null;
    [SerializeField]
    private RectTransform m_NewCalibration = null;

    /// <summary>
    /// Latest sensor reading, with y replaced by the three-frame average in Update.
    /// OnConfirmCalibration reads it as left by the last Update.
    /// </summary>
    private Vector3 m_Input = Vector3.zero;

    private List<float> m_InputYHistory = new List<float>();

    private float m_CompletePanelDisplayTime = 0f;

    private Action m_OnCalibrationDone = null;


    public void Begin(Action whenCalibrationDone)
    {
        Input.gyro.enabled = true;
        OpenIntroPanel();
        cachedGameObject.SetActive(true);

        m_OnCalibrationDone = whenCalibrationDone;
        // Starts the indicator at the bottom of the band, -m_IndicatorRange, until the first
        // reading arrives.
        m_Indicator.anchoredPosition = new Vector2(0f, -m_IndicatorRange);
    }

    public void OpenIntroPanel()
    {
        m_IntroPanel.SetActive(true);
        m_CalibrationPanel.SetActive(false);
        m_ErrorPanel.SetActive(false);
        m_CompletePanel.SetActive(false);
    }

    public void OpenCalibrationPanel()
    {
        AudioHelper.PlayAudio(AudioList.Sounds.GEN_BUTTON_PRESS);
        m_IntroPanel.SetActive(false);
        m_CalibrationPanel.SetActive(true);
        m_ErrorPanel.SetActive(false);
        m_CompletePanel.SetActive(false);
        SetCurrentCalibration();
    }

    public void OpenErrorPanel()
    {
        m_IntroPanel.SetActive(false);
        m_CalibrationPanel.SetActive(false);
        m_ErrorPanel.SetActive(true);
        m_CompletePanel.SetActive(false);
    }

    public void OpenCompletePanel()
    {
        m_IntroPanel.SetActive(false);
        m_CalibrationPanel.SetActive(false);
        m_ErrorPanel.SetActive(false);
        m_CompletePanel.SetActive(true);
        m_CompletePanelDisplayTime = 0f;
        SetNewCalibration();
    }

    public void OnConfirmCalibration()
    {
        if (IsInputInAllowedRange())
        {
            // The stored pitch uses the same mapping as the indicator. An averaged y of -0.5 is
            // saved as 45.
            LocalProfile.Instance.NeutralGyroPitch = Mathf.RoundToInt(-m_Input.y * 90);
            OpenCompletePanel();
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_CALIBRATION_SUCCESS);
        }
        else
        {
            OpenErrorPanel();
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_CALIBRATION_FAIL);

        }
    }

    public void ResetCalibrationToDefault()
    {
        LocalProfile.Instance.NeutralGyroPitch = LocalProfile.Instance.DefaultNeutralPitch;
        SetCurrentCalibration();
        AudioHelper.PlayAudio(AudioList.Sounds.GEN_CLIENT_CALIBRATION_SUCCESS);
    }

    private void SetCurrentCalibration()
    {
        // Maps an angle to a vertical position. The angle's fraction of the min–max span, minus
        // 0.5 and clamped to ±0.5, is doubled and multiplied by the range. With min 0, max 90 and
        // range 200, 45° sits at 0 and 90° or more at +200.
        float indicatorOffset = Mathf.Clamp(((float)(LocalProfile.Instance.DefaultNeutralPitch - m_MinAngle) / (m_MaxAngle - m_MinAngle)) - 0.5f, -0.5f, 0.5f);
        m_DefaultCalibration.anchoredPosition = new Vector2(0f, indicatorOffset * m_IndicatorRange * 2f);

        indicatorOffset = Mathf.Clamp(((float)(LocalProfile.Instance.NeutralGyroPitch - m_MinAngle) / (m_MaxAngle - m_MinAngle)) - 0.5f, -0.5f, 0.5f);
        m_CurrentCalibration.anchoredPosition = new Vector2(0f, indicatorOffset * m_IndicatorRange * 2f);
    }

    private void SetNewCalibration()
    {
        // Same mapping as SetCurrentCalibration, drawn on the complete panel's markers.
        float indicatorOffset = Mathf.Clamp(((float)(LocalProfile.Instance.DefaultNeutralPitch - m_MinAngle) / (m_MaxAngle - m_MinAngle)) - 0.5f, -0.5f, 0.5f);
        m_CompletedDefaultCalibration.anchoredPosition = new Vector2(0f, indicatorOffset * m_IndicatorRange * 2f);
        indicatorOffset = Mathf.Clamp(((float)(LocalProfile.Instance.NeutralGyroPitch - m_MinAngle) / (m_MaxAngle - m_MinAngle)) - 0.5f, -0.5f, 0.5f);
        m_NewCalibration.anchoredPosition = new Vector2(0f, indicatorOffset * m_IndicatorRange * 2f);
    }

    void Update()
    {
        if (m_CalibrationPanel.activeInHierarchy)
        {
            // Without a LocalProfile the gyro is preferred when the device has one.
            bool useAccelerometer = false;
            if (LocalProfile.Instance != null)
            {
                useAccelerometer = LocalProfile.Instance.UseAccelerometer;
            }
            m_Input = Vector3.zero;
            if (SystemInfo.supportsGyroscope && !useAccelerometer)
            {
                m_Input = Input.gyro.gravity;
            }
            else if (SystemInfo.supportsAccelerometer)
            {
                m_Input = Input.acceleration;
            }
            else
            {
                // Fallback when neither sensor exists. A Vector2 gives z = 0, which passes the z
                // check in IsInputInAllowedRange.
                m_Input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            }

            m_InputYHistory.Add(m_Input.y);
            // Keeps at most the last three y samples. The average smooths jitter in both the
            // indicator and the value saved on confirm.
            while (m_InputYHistory.Count > 3)
            {
                m_InputYHistory.RemoveAt(0);
            }
            float avgInput = 0;
            for (int i = 0; i < m_InputYHistory.Count; i++)
            {
                avgInput += m_InputYHistory[i];
            }
            m_Input.y = avgInput / m_InputYHistory.Count;

            // The indicator only moves while the reading is in range, so it stays at the last
            // valid spot and the warning sign shows instead.
            if (IsInputInAllowedRange())
            {
                float angle = -m_Input.y * 90f;
                
                float indicatorOffset = Mathf.Clamp(((float)(angle - m_MinAngle) / (m_MaxAngle - m_MinAngle)) - 0.5f, -0.5f, 0.5f);
                m_Indicator.anchoredPosition = new Vector2(0f, indicatorOffset * m_IndicatorRange * 2f);

            }
            m_WarningSign.SetActive(!IsInputInAllowedRange());
        }
        else if (m_CompletePanel.activeInHierarchy)
        {
            m_CompletePanelDisplayTime += Time.deltaTime;
            // After two seconds the callback runs once. Hiding the panel stops this branch, so it
            // does not fire again.
            if (m_CompletePanelDisplayTime > 2f)
            {
                if (m_OnCalibrationDone != null)
                {
                    m_OnCalibrationDone();
                }
                m_CompletePanel.SetActive(false);
            }
        }
    }

    private bool IsInputInAllowedRange()
    {
        // A positive z reading is always rejected, whatever the angle.
        if (m_Input.z > 0f)
        {
            return false;
        }
        var angle = -m_Input.y * 90f;
        // Both bounds are exclusive, so exactly m_MinAngle or m_MaxAngle counts as out of range.
        return angle > m_MinAngle && angle < m_MaxAngle;
    }
}
