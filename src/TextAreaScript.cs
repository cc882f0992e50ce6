/*
 * Holds one serialized public string field and has no behaviour.
 */
using UnityEngine;

public class TextAreaScript : MonoBehaviour
{
    public string longString;
}
