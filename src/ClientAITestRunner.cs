/*
 * Runs an automated client test when the flow config enables it. The object survives scene loads,
 * runs a device check, loads each listed minigame scene in turn, then writes a text report and
 * quits. A single coroutine, started on the first scene load, checks the gyroscope, the
 * accelerometer and the webcam in sequence. Each result goes into a shared DeviceTestResult and
 * onto a growing report string. Gyro samples arrive through an event listener and accelerometer
 * samples through per-frame polling; both go into one input history that is cleared before each
 * phase and judged by IsInputValid. Progress, results, and logged errors and exceptions are sent
 * as analytics events along the way.
 */
using Frantics.Core;
using Frantics.PELLERIXGameAnalytics;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Frantics.Wrapper;
using System.IO;
using GalvoNor;
using Frantics;

public class ClientAITestRunner : BaseGameObject
{
    /// <summary>
    /// Scene names handed one by one to SceneLoader; replaced in Start by the selectable minigames
    /// when the flag below is set.
    /// </summary>
    public string[] LevelsToTest;

    [SerializeField]
    private bool m_FetchNamesFromSelectableMinigames = true;

    [SerializeField]
    private GameObject WebCamWidgetPrefab = null;

    /// <summary>
    /// Length of each sampling window in seconds; the accelerometer phase reuses the same value as
    /// the gyro phase.
    /// </summary>
    [SerializeField]
    private float m_GyroAccelTestDuration = 0.2f;                // Specified in s

    [SerializeField]
    private float m_WebcamTestDuration = 1.0f;                   // Specified in s

    /// <summary>
    /// Gates OnGyroUpdated so samples are only recorded inside the gyro window.
    /// </summary>
    private bool m_GyroTestInProgress = false;

    /// <summary>
    /// Gates the polling in Update so samples are only recorded inside the accelerometer window.
    /// </summary>
    private bool m_AccelTestInProgress = false;

    /// <summary>
    /// Position in LevelsToTest, starting at 0 and advanced only by the level loop.
    /// </summary>
    private int m_CurrentLevelIdx;
    private WebCamWidget m_WebCamWidget;
    private GenericGyro m_GenericGyro;
    /// <summary>
    /// Every field reads as its NO_RESULT value (0) until its check assigns it.
    /// </summary>
    private DeviceTestResult m_DeviceRunResult = new DeviceTestResult();

    /// <summary>
    /// Starts null, which works because C# string concatenation treats null as empty.
    /// </summary>
    private string m_Report;

    /// <summary>
    /// Shared by the gyro and accelerometer phases; cleared at the start of each so one phase's
    /// samples never count for the other.
    /// </summary>
    private List<Vector2> m_InputHistory = new List<Vector2>();

    protected override void Awake()
    {
        base.Awake();

        // Removes the runner entirely when automated testing is off.
        if (!FranticsSettings.FlowConfig.AutomatedClientTest)
        {
            Destroy(gameObject);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Repeats the setting check so no handlers, sleep change or mock client are set up when
        // testing is off.
        if (!FranticsSettings.FlowConfig.AutomatedClientTest)
        {
            return;
        }

        // Keeps the runner, its running coroutines and anything parented under it alive through
        // the scenes the test loads.
        DontDestroyOnLoad(gameObject);

        // Stops the screen from dimming or sleeping during an unattended run.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Application.logMessageReceived += OnUnityLogReceived;

        // Fetch names from selectable minigames
        if (m_FetchNamesFromSelectableMinigames)
        {
            LevelsToTest = FranticsSettings.FlowConfig.SelectableMinigames.ToArray();
        }

        // The whole test starts from the first scene load after this point.
        SceneManager.sceneLoaded += OnInitSceneLoaded;
        MyNetworkManager.Instance.BeginMockupClient();
    }

    void OnUnityLogReceived(string condition, string stackTrace, LogType type)
    {
        // Only errors and exceptions are forwarded; warnings and plain logs are ignored, and only
        // exceptions carry the stack trace.
        switch (type)
        {
            case LogType.Error:
                WWSGAHelper.SendAITestRunnerEvent("ERROR:" + condition);
                break;
            case LogType.Exception:
                WWSGAHelper.SendAITestRunnerEvent("EXCEPTION:" + condition + " - STACK:" + stackTrace);                
                break;
        }
    }

    private void OnInitSceneLoaded(Scene s, LoadSceneMode sceneMode)
    {
        RunClientTest();
        // Unsubscribing after the first call keeps the scene loads done by the level loop from
        // starting the test again.
        SceneManager.sceneLoaded -= OnInitSceneLoaded;
    }

    private void RunClientTest()
    {
        StartCoroutine(RunClientTestsCoroutine());
    }

    IEnumerator RunClientTestsCoroutine()
    {
        // Run test for set duration
        UnityEngine.Debug.Log("RunClientTestsCoroutine");
        // The device check runs to completion, including all its pauses, before the report section
        // is written.
        yield return StartCoroutine(RunDeviceTest(m_GyroAccelTestDuration));

        m_Report += "\nDevice Test Result:\n";
        // Enum.GetName yields the member's name, e.g. WEBCAM_OK, or NO_RESULT for a check that
        // never assigned a value.
        m_Report += "WebCam check:" + System.Enum.GetName(typeof(DeviceTestResult.DeviceTestCameraResultType), m_DeviceRunResult.CameraResult) + "\n";
        m_Report += "Gyroscope check:" + System.Enum.GetName(typeof(DeviceTestResult.DeviceTestGyroResultType), m_DeviceRunResult.GyroResult) + "\n";
        m_Report += "Accelerometer check:" + System.Enum.GetName(typeof(DeviceTestResult.DeviceTestAccelerometerResultType), m_DeviceRunResult.AccelResult) + "\n";
        m_Report += "\n";

       
        // If no levels set to test, early exit
        if (this.LevelsToTest.Length == 0)
        {
            // With no levels, the report is written and a quit is requested here.
            this.m_Report += "\nNo scenes set to test.";
            File.WriteAllText(Application.persistentDataPath + "/ClientTestResults.txt", m_Report);
            Application.Quit();
        }

        while (m_CurrentLevelIdx < this.LevelsToTest.Length)
        {
            // Wait until other scene has unloading
            while (SceneLoader.Instance.IsLoading)
            {
                // Waits frame by frame until any load in progress finishes before starting the
                // next one.
                yield return null;
            }

            m_Report += "\n Running the scene " + this.LevelsToTest[m_CurrentLevelIdx] + "...";

            // Blocks until LoadGame's coroutine finishes; the boolean arguments are passed as they
            // stand.
            yield return StartCoroutine(SceneLoader.Instance.LoadGame(this.LevelsToTest[m_CurrentLevelIdx], false, false, false, true));

            WWSGAHelper.SendAITestRunnerEvent("SCENE_LOADED: " + this.LevelsToTest[m_CurrentLevelIdx]);

            // Gives each loaded scene three seconds of scaled game time before moving on.
            yield return new WaitForSeconds(3.0f);

            // Go next scene
            m_CurrentLevelIdx++;
        }

        // Realtime waits ignore Time.timeScale, so a paused or slowed last scene doesn't stretch
        // the final delays.
        yield return new WaitForSecondsRealtime(3.0f);
        WWSGAHelper.SendAITestRunnerEvent("ALL_DONE");

        yield return new WaitForSecondsRealtime(10.0f);

        // Overwrites persistentDataPath/ClientTestResults.txt with the full report on each run.
        File.WriteAllText(Application.persistentDataPath + "/ClientTestResults.txt", m_Report);
        Application.Quit();
    }

    void OnGyroUpdated(GenericGyroEvents.GyroDataUpdated e)
    {
        // Keeps only the gravity X and Y of each gyro update, and only while the gyro window is
        // open.
        if(m_GyroTestInProgress)
            m_InputHistory.Add(new Vector2(e.gyroAxis.gravityX, e.gyroAxis.gravityY));
    }

    void Update()
    {
        if (m_AccelTestInProgress)
        {
            // Samples the accelerometer once per frame during its window, so the sample count
            // depends on frame rate.
            m_InputHistory.Add(new Vector2(Input.acceleration.x, Input.acceleration.y));
        }
    }

    /// <summary>
    /// Runs gyro, then accelerometer, then webcam, with a three-second pause after each result.
    /// Unsupported hardware is marked failed without sampling.
    /// </summary>
    IEnumerator RunDeviceTest(float duration)
    {
        UnityEngine.Debug.Log("RunDeviceTest - duration: " + (duration * 2.0f));

        WWSGAHelper.SendAITestRunnerEvent("START_GYRO");

        m_Report += "Initializing Gyro.\n";

        // Gyro 
        if (!SystemInfo.supportsGyroscope)
        {
            m_DeviceRunResult.GyroResult = DeviceTestResult.DeviceTestGyroResultType.GYRO_FAILED;
            m_Report += "Gyro not supported.\n";
        }
        else
        {
            m_Report += "Gyro initialized.\n";

            m_InputHistory.Clear();
            // Adds a GenericGyro component as the gyro data source; its updates arrive via the
            // KNEvents listener added next.
            m_GenericGyro = gameObject.AddComponent<GenericGyro>();
            KNEvents.Instance.AddListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdated);
            m_GyroTestInProgress = true;

            // WAIT FOR INPUTS AND STORE
            yield return new WaitForSeconds(duration);

            m_GyroTestInProgress = false;
            
            // The gyro passes only if IsInputValid finds movement in the samples collected during
            // the window.
            if (IsInputValid())
            {
                m_DeviceRunResult.GyroResult = DeviceTestResult.DeviceTestGyroResultType.GYRO_OK;
            }
            else
            {
                m_DeviceRunResult.GyroResult = DeviceTestResult.DeviceTestGyroResultType.GYRO_FAILED;
            }
        }

        // Send result for gyro
        UnityEngine.Debug.Log("RESULT_GYRO:" + m_DeviceRunResult.GyroResult.ToString());
        WWSGAHelper.SendAITestRunnerEvent("RESULT_GYRO:" + m_DeviceRunResult.GyroResult.ToString());

        // Cleared again so the flag is down on both the supported and unsupported paths.
        m_GyroTestInProgress = false;
        yield return new WaitForSeconds(3.0f);

        // Accelerometer
        WWSGAHelper.SendAITestRunnerEvent("START_ACCELEROMETER");

        m_Report += "Initializing Accelerometer.\n";

        if (!SystemInfo.supportsAccelerometer)
        {
            m_DeviceRunResult.AccelResult = DeviceTestResult.DeviceTestAccelerometerResultType.ACCEL_FAILED;
            m_Report += "Accelerometer not supported.\n";
        }
        else
        {
            m_InputHistory.Clear();
            m_AccelTestInProgress = true;

            // WAIT FOR INPUTS AND STORE
            yield return new WaitForSeconds(duration);

            m_AccelTestInProgress = false;

            if (IsInputValid())
            {
                m_DeviceRunResult.AccelResult = DeviceTestResult.DeviceTestAccelerometerResultType.ACCEL_OK;
            }
            else
            {
                m_DeviceRunResult.AccelResult = DeviceTestResult.DeviceTestAccelerometerResultType.ACCEL_FAILED;
            }

            m_Report += "Accelerometer initialized.\n";
        }

        // Send result for accelerometer
        UnityEngine.Debug.Log("RESULT_ACCELEROMETER:" + m_DeviceRunResult.AccelResult.ToString());
        WWSGAHelper.SendAITestRunnerEvent("RESULT_ACCELEROMETER:" + m_DeviceRunResult.AccelResult.ToString());

        m_AccelTestInProgress = false;
        yield return new WaitForSeconds(3.0f);

        // The webcam check runs last, nested so RunDeviceTest finishes only after it does.
        yield return StartCoroutine(CheckWebCamInput(m_WebcamTestDuration));
    }

    /// <summary>
    /// Passes when any sample after the first is non-zero and differs from the one before it. For
    /// example, [(0,0),(0.1,0.2)] passes, [(0.3,0.3),(0.3,0.3)] fails, and an empty or one-sample
    /// history fails because the loop starts at index 1. Unity's Vector2 equality is approximate,
    /// so changes below its tolerance count as no change.
    /// </summary>
    bool IsInputValid()
    {
        bool isValid = false;

        for (int i = 1; i < m_InputHistory.Count; i++)
        {
            if (m_InputHistory[i] != Vector2.zero)
            {
                if (m_InputHistory[i] != m_InputHistory[i - 1])
                {
                    isValid = true;
                    break;
                }
            }
        }
        return isValid;
    }

    /// <summary>
    /// Results are checked in this order: no device, widget unsupported, no texture, not running
    /// after the wait, no pixels, a uniform frame, and finally OK. The first failing step decides
    /// the result.
    /// </summary>
    IEnumerator CheckWebCamInput(float duration)
    {
        UnityEngine.Debug.Log("CheckWebCamInput - duration: " + duration);

        m_Report += "Initializing webcam.\n";

        WWSGAHelper.SendAITestRunnerEvent("START_CAMERA");

        if (WebCamTexture.devices.Length == 0)
        {
            m_DeviceRunResult.CameraResult = DeviceTestResult.DeviceTestCameraResultType.WEBCAM_NOT_FOUND;
        }
        else
        {
            // Passing true also finds a WebCamWidget on an inactive child of the spawned prefab.
            m_WebCamWidget = Instantiate(WebCamWidgetPrefab)
            .GetComponentInChildren<WebCamWidget>(true);
            // Parents the widget's parent under this persistent runner so the camera widget
            // survives the scene loads that follow.
            m_WebCamWidget.transform.parent.SetParent(transform);

            // Lets the current frame finish before the widget is queried.
            yield return new WaitForEndOfFrame();

            m_Report += "Webcam initialized.\n";

            if (!m_WebCamWidget.IsWebCamSupported())
            {
                m_DeviceRunResult.CameraResult = DeviceTestResult.DeviceTestCameraResultType.WEBCAM_NOT_SUPPORTED;
            }
            else
            {
                WebCamTexture camTexture = m_WebCamWidget.GetTexture();
                if (camTexture == null)
                {
                    m_DeviceRunResult.CameraResult = DeviceTestResult.DeviceTestCameraResultType.WEBCAM_NO_TEXTURE;
                }
                else
                {
                    if(!camTexture.isPlaying)
                    {
                        // Starts the texture only if it isn't already playing; the wait below then
                        // gives the camera time to deliver frames.
                        camTexture.Play();
                    }

                    yield return new WaitForSeconds(duration);

                    if (!m_WebCamWidget.IsWebCamRunning())
                    {
                        m_DeviceRunResult.CameraResult = DeviceTestResult.DeviceTestCameraResultType.WEBCAM_NOT_RUNNING;
                    }
                    else
                    {
                        Color[] texturePixels = camTexture.GetPixels();
                        if (texturePixels == null || texturePixels.Length == 0)
                        {
                            m_DeviceRunResult.CameraResult = DeviceTestResult.DeviceTestCameraResultType.WEBCAM_NO_PIXELS;
                        }
                        else
                        {
                            // Assumes a uniform frame until some pixel differs. An all-black
                            // frame, for example, ends as WEBCAM_ALL_PIXELS_SAME_COLOR.
                            m_DeviceRunResult.CameraResult = DeviceTestResult.DeviceTestCameraResultType.WEBCAM_ALL_PIXELS_SAME_COLOR;
                            Color firstFrameColor = texturePixels[0];

                            foreach (Color pixelColor in texturePixels)
                            {
                                // Compares only RGB with the first pixel, ignoring alpha; the loop
                                // does not stop early, but any single difference sets OK.
                                if (pixelColor.r != firstFrameColor.r
                                   || pixelColor.g != firstFrameColor.g
                                   || pixelColor.b != firstFrameColor.b)
                                {
                                    m_DeviceRunResult.CameraResult = DeviceTestResult.DeviceTestCameraResultType.WEBCAM_OK;
                                }
                            }
                        }
                    }
               }
            }
        }

        // Pauses three seconds before reporting, on every path including the no-device case.
        yield return new WaitForSeconds(3.0f);

        // Send result for camera
        UnityEngine.Debug.Log("RESULT_CAMERA:" + m_DeviceRunResult.CameraResult.ToString());
        WWSGAHelper.SendAITestRunnerEvent("RESULT_CAMERA:" + m_DeviceRunResult.CameraResult.ToString());
    }
}
