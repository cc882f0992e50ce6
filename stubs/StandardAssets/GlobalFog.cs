// Stand-in for the Standard Assets' GlobalFog image effect (UnityStandardAssets.ImageEffects): a camera behaviour
// that is only switched on and off here; no fog is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class GlobalFog : MonoBehaviour
    {
    }
}
