/*
 * Empty component with no fields or behaviour; attaching it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PS4ErrorHandler : MonoBehaviour
{
}
