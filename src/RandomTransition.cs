/*
 * On state entry, sets the integer "RandomIdx" to a random value from 0 to transitionCount minus
 * 1, for example 0 to 3 when the count is 4.
 */
using System;
using UnityEngine;


public class RandomTransition : StateMachineBehaviour
{
    public int transitionCount; 
    protected int randomTransitionId = Animator.StringToHash("RandomIdx");

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int randomIdx = UnityEngine.Random.Range(0, transitionCount);
        animator.SetInteger(randomTransitionId, randomIdx);
    }
}
