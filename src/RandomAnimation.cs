/*
 * On state entry, stores a random whole number in the float parameter "RandomAnimation"; the other
 * callbacks are empty overrides.
 */
using System;
using UnityEngine;

public class RandomAnimation : StateMachineBehaviour
{
    public int AnimationCount;

    protected int randomOffset = Animator.StringToHash("RandomAnimation");

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The integer Range leaves out its maximum, so AnimationCount 3 gives 0, 1 or 2, passed to
        // SetFloat as a float.
        animator.SetFloat(randomOffset, UnityEngine.Random.Range(0, AnimationCount));
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
