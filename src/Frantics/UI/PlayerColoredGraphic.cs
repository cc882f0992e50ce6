/*
 * Concrete PlayerColoredBase that colours any UI Graphic; it has no members of its own.
 */
using UnityEngine.UI;

namespace Frantics.UI
{
    public class PlayerColoredGraphic : PlayerColoredBase<Graphic>
    {

    }
}
