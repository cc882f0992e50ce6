/*
 * Concrete PlayerColoredBase that colours UnityEngine.UI Text components; it has no members of its
 * own.
 */
using TMPro;
using UnityEngine.UI;

namespace Frantics.UI
{
    public class PlayerColoredLabel : PlayerColoredBase<Text>
    {

    }
}
