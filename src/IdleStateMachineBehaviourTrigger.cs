using UnityEngine;

/// <summary>
/// Keeps an Animator bool true while this state or sub-machine is active.
/// </summary>
public class IdleStateMachineBehaviourTrigger : StateMachineBehaviour {
    #region Private members
    
    public string               BoolParameterName = "Idling";
    #endregion
    
    // OnStateEnter is called before OnStateEnter is called on any state inside this state machine
    override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        base.OnStateEnter( animator, stateInfo, layerIndex );

        // The parameter must exist on the controller; Animator only warns when it is missing.
        animator.SetBool( BoolParameterName, true );
    }

    // OnStateExit is called before OnStateExit is called on any state inside this state machine
    override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
        base.OnStateExit( animator, stateInfo, layerIndex );

        animator.SetBool( BoolParameterName, false );
    }
}
