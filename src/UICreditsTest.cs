/*
 * Runs the credits screen on a timeline. After startDelay it shows the credits, hides them after
 * hideDelay, and shows them again after another startDelay. A listener, registered first, hides
 * the credits whenever the end-of-rolling event arrives.
 */
using UnityEngine;
using System.Collections;
using Frantics.UIServer;

public class UICreditsTest : MonoBehaviour {

	public float startDelay = 2f;
	public float hideDelay = 5f;
    // Use this for initialization
   IEnumerator Start () 
	{
        GalvoNor.KNEvents.Instance.AddListener<CreditsEndRolling>(OnCreditsEndRollingEvent);

        yield return new WaitForSeconds(startDelay);

        UICredits.Instance.Show(true);

		yield return new WaitForSeconds(hideDelay);

		UICredits.Instance.Hide();

        yield return new WaitForSeconds(startDelay);

        UICredits.Instance.Show(true);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    void OnCreditsEndRollingEvent(CreditsEndRolling cer)
    {
        UICredits.Instance.Hide();
    }
}
