/*
 * Subscribes at start to the background-running change event and logs each value it delivers, to
 * check that the event fires.
 */
using UnityEngine;
using LansaRex;

public class AppRunningInBackgroundTest : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
		GalvoNor.KNEvents.Instance.AddListener<AppRunningInBackgroundChanged>(OnAppRunningInBackgroundChanged);
	}

	void OnAppRunningInBackgroundChanged(AppRunningInBackgroundChanged changed)
	{
		Debug.Log("app running in back changed to: " + changed.AppRunningInBackground);
	}
}
