using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaRex.UI
{

/// <summary>
/// Passes events from a button up the chain
/// </summary>
public class ButtonActions : MonoBehaviour, ISelectHandler
{
	/// <summary>
	/// Sends the selected button itself, so a single listener can serve many buttons.
	/// </summary>
	public delegate void OnItemSelectedAction( GameObject item );
	public OnItemSelectedAction OnItemSelected;

    public void OnSelect(BaseEventData eventData)
    {
		if (OnItemSelected != null ) 
		{
			OnItemSelected( gameObject );
		}
    }

}
}
