/*
 * Byte-backed chair UI client state with a single mine-placement value.
 */
namespace Frantics.Chair
{
    public enum ChairUIClientStates : byte
    {
        MINE_PLACEMENT = 22
    }
}
