/*
 * Flips each button hint on the referenced UIButtonsAvailable with a keyboard key: Q for triangle,
 * W for circle, E for square and R for cross.
 */
using UnityEngine;
using Frantics;

public class UIButtonsAvailableTest: MonoBehaviour {

	public UIButtonsAvailable uibuttons;
	
	// Update is called once per frame
	void Update () 
	{
		
		if(Input.GetKeyDown(KeyCode.Q))
		{
			// The second argument is true only when this bit is currently clear in
			// ButtonsAvailable, so it always carries the inverse of the present state.
			uibuttons.ChangeButtonsAvailable(ButtonsAvailableType.TRIANGLE, (uibuttons.ButtonsAvailable & ButtonsAvailableType.TRIANGLE) == 0);
		}
		
		if(Input.GetKeyDown(KeyCode.W))
		{
			uibuttons.ChangeButtonsAvailable(ButtonsAvailableType.CIRCLE, (uibuttons.ButtonsAvailable & ButtonsAvailableType.CIRCLE) == 0);
		}
		if(Input.GetKeyDown(KeyCode.E))
		{
			uibuttons.ChangeButtonsAvailable(ButtonsAvailableType.SQUARE, (uibuttons.ButtonsAvailable & ButtonsAvailableType.SQUARE) == 0);
		}
		if(Input.GetKeyDown(KeyCode.R))
		{
			uibuttons.ChangeButtonsAvailable(ButtonsAvailableType.CROSS, (uibuttons.ButtonsAvailable & ButtonsAvailableType.CROSS) == 0);
		}
	}
}
