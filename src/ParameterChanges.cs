/*
 * On state entry and exit, looks up the configured name among the animator's parameters and acts
 * according to its type; the other callbacks are empty overrides.
 */
using System.Linq;

using UnityEngine;

/// <summary>
/// Sets a bool or trigger parameter on the animator when the state is entered and exited
/// </summary>
public class ParameterChanges : StateMachineBehaviour {

    public string OnEnterParameter;
    public string OnExitParameter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SetParameter(animator, OnEnterParameter);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        SetParameter(animator, OnExitParameter);
    }

    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }

    public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {

    }

    /// <summary>
    /// A name that is empty or matches no parameter does nothing. A Bool is always set to true,
    /// never false, a Trigger is fired, and Float or Int parameters are left alone.
    /// </summary>
    private void SetParameter(Animator animator, string parameterName)
    {
        if (!HasParameterType(animator, parameterName))
            return;

        // First cannot throw here because HasParameterType has just found a match; the first
        // parameter with this name is used.
        var param = animator.parameters.First(p => p.name == parameterName);
        switch (param.type) {
            case AnimatorControllerParameterType.Bool:
                animator.SetBool(parameterName, true);
                break;
            case AnimatorControllerParameterType.Trigger:
                animator.SetTrigger(parameterName);
                break;
        }
    }

    private bool HasParameterType(Animator animator, string parameterName)
    {
        return animator.parameters.Any(p => p.name == parameterName);
    }
}
