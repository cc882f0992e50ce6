/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Frantics.Triggers
{
    public class Selector : MonoBehaviour
    {

    }
}
