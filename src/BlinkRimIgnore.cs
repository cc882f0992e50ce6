/*
 * Empty marker: BlinkRimEffect leaves any renderer on a GameObject carrying it untouched.
 */
using UnityEngine;

public class BlinkRimIgnore : MonoBehaviour { }
