namespace Frantics.Psycho
{
	/// <summary>
	/// Message event raised when a player presses the lance button in the Psycho level.
	/// </summary>
	public class PsychoButtonDownMessageEvent : NetworkEvent<ButtonDownMessage>
	{
	}
}
