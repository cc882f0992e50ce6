/*
 * Adds to SecretPlayer a private handler with an empty body, taking a byte button id.
 */
namespace Frantics.Secret
{
    public partial class SecretPlayer
    {
        private void OnPlayerButtonDownEvent(byte buttonId)
        {
        }
    }
}
