/*
 * Forwards the private EndOfAnimation callback, which an Animator can call by name as an animation
 * event, to listeners of a UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationCallback : MonoBehaviour
{
    public UnityEvent OnEndOfAnimationEvent = new UnityEvent();

    private void EndOfAnimation()
    {
        if( OnEndOfAnimationEvent != null )
        {
            OnEndOfAnimationEvent.Invoke();
        }
        else
        {
            D.GameLog("No Listners for OnEndOfAnimationEvent");
        }
    }
}
