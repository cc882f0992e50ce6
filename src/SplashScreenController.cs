/*
 * Boot-splash behaviour that, on Start, picks the client or the server path and, after a
 * half-second wait, loads that side's init scene. The server path loads the scene asynchronously
 * and logs timestamps before and after the load. The client path fades out the persistent loading
 * UI and then loads its init scene directly.
 */
using Frantics;
using GalvoNor;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenController : BaseGameObject
{
    protected override void Start()
    {
        base.Start();

        if (NetworkTypeHandler.IsClient)
        {
            StartCoroutine(LoadClientInitDelayed());
        }
        else
        {
            StartCoroutine(LoadServerInitDelayed());
        }
    }

    IEnumerator LoadServerInitDelayed()
    {
        Debug.Log("Perf-UnityReady " + Time.realtimeSinceStartup);
        yield return new WaitForSeconds(0.5f);
        Debug.Log("Perf-SCENE_INIT-start " + Time.realtimeSinceStartup);
        // Yielding the async operation suspends the coroutine until the scene has finished
        // loading, so the end timestamp is taken after that.
        yield return SceneManager.LoadSceneAsync(EssentialSceneNames.GetServerSceneName(EssentialSceneNames.SCENE_INIT));
        Debug.Log("Perf-SCENE_INIT-end " + Time.realtimeSinceStartup);
    }

    IEnumerator LoadClientInitDelayed()
    {
        yield return new WaitForSeconds(0.5f);
        // The fade starts before the scene load is requested.
        PersistantLoadUI.Instance.FadeOut();

        SceneManager.LoadScene(EssentialSceneNames.GetClientSceneName(EssentialSceneNames.SCENE_INIT));
    }
}
