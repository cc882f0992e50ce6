/*
 * On each state entry, writes a random value from 0 to 1 to a float animator parameter.
 */
using UnityEngine;

public class RandomOffset : StateMachineBehaviour
{
    const string DefaultOffsetParameterName = "RandomOffset";
    public string OffsetParameterName = DefaultOffsetParameterName;
    protected int randomOffset = Animator.StringToHash(DefaultOffsetParameterName);

    /// <summary>
    /// Replaces the default hash with one for OffsetParameterName, so a name set in the inspector
    /// takes effect.
    /// </summary>
    void Awake()
    {
        randomOffset = Animator.StringToHash(OffsetParameterName);
    }

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat(randomOffset, Random.value);
    }
}
