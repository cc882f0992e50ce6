/*
 * On each entry into the state, gives every listed float parameter its own fresh random value from
 * 0 to 1.
 */
using System;

using UnityEngine;

/// <summary>
/// Randomizes parameters on animator
/// </summary>
public class ParameterRandomizer : StateMachineBehaviour
{
    public string[] ParameterNames;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (ParameterNames == null)
            return;

        for (int i = 0; i < ParameterNames.Length; i++) {
            animator.SetFloat(ParameterNames[i], UnityEngine.Random.value);
        }
    }
}
