/*
 * Declares the launcher's m_NormalisedSwipe field, a Vector2 holding a swipe.
 */
using UnityEngine;

public partial class ClientSwipeLauncher
{
    private Vector2 m_NormalisedSwipe;
}
