/*
 * Unlocks one fixed trophy for each face-button press (square, triangle, circle). The object is
 * kept alive across scene loads so the test works in any scene.
 */
using UnityEngine;
using GalvoNor;
using LansaRex.Trophies;
using LansaRex;

public class TestTrophies : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{	
		DontDestroyOnLoad( gameObject );
	}

	void Update()
	{
		if( Input.GetKeyDown( PS4ControllerMap.BUTTON_SQUARE))
			TrophyManager.Instance.UnlockTrophy(TrophiesType._7);
		if( Input.GetKeyDown( PS4ControllerMap.BUTTON_TRIANGLE))
			TrophyManager.Instance.UnlockTrophy(TrophiesType._3);
		if(Input.GetKeyDown( PS4ControllerMap.BUTTON_CIRCLE))
			TrophyManager.Instance.UnlockTrophy(TrophiesType._4);
	}
}
