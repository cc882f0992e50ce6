/*
 * A private handler taking a byte button id; its body is empty.
 */
namespace Frantics.GTBasic
{
    public partial class GTBasicPlayer
    {
        private void OnPlayerButtonDownEvent(byte buttonId)
        {
        }
    }
}
