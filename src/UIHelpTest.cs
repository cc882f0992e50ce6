using UnityEngine;
using Frantics.UIServer;

/// <summary>
/// Right and left arrows step forward and back through the help screens.
/// </summary>
public class UIHelpTest : MonoBehaviour {

	public UIHelp uihelp;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
		if(Input.GetKeyDown(KeyCode.RightArrow))
		{
			uihelp.NextStep();
		}
		
		if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			uihelp.PreviousStep();
		}
	}
}
