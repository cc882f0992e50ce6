/*
 * Knocks a set of rigidbodies over once a player passes. The trigger callback only reacts to
 * colliders on the GamePlayer layer and hands off to ForceTrigger, which is public so it can also
 * be called directly. ForceTrigger applies one impulse to every target and then locks itself.
 */
using UnityEngine;

public class FinishLineBreaker : MonoBehaviour 
{
    [SerializeField]private Rigidbody[] m_Breaktargets = null;
    [SerializeField]private float m_BreakForce = 6.0f;
	private bool b_Triggered = false;

	private void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
		{
            this.ForceTrigger(col.transform);
		}
	}

    public void ForceTrigger(Transform collidingTransform)
    {
        if (this.b_Triggered == false)
        {
            this.b_Triggered = true;

            for (int i = 0; i < this.m_Breaktargets.Length; ++i)
            {
                // Each body gets an impulse along the player's forward axis, for example forward
                // (0,0,1) with force 6 gives (0,0,6).
                this.m_Breaktargets[i].AddForce(collidingTransform.forward * this.m_BreakForce, ForceMode.Impulse);
            }
        }
    }
	
}
