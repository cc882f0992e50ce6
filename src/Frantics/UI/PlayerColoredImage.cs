/*
 * Concrete PlayerColoredBase that colours UI Image components only; it has no members of its own.
 */
using UnityEngine.UI;

namespace Frantics.UI
{
    public class PlayerColoredImage : PlayerColoredBase<Image>
    {

    }
}
