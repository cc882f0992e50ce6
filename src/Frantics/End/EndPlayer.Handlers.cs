/*
 * Adds a private handler with an empty body, taking a byte button id.
 */
namespace Frantics.End
{
    public partial class EndPlayer
    {
        private void OnPlayerButtonDownEvent(byte buttonId)
        {
        }
    }
}
