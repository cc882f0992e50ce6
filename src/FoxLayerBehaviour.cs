/*
 * Animator state behaviour that, while enabled, plays a random entry of AvailableStates on its
 * layer once a random delay from RandomDelay has passed. OnStateEnter and every assignment to
 * Enabled re-arm that delay, and OnStateUpdate checks it each frame. Disabling crossfades the
 * layer to a state named Nothing.
 */
using UnityEngine;

public partial class FoxLayerBehaviour : StateMachineBehaviour
{
    public string[] AvailableStates;

    private float m_TriggerSwitchTime;
    private Animator m_Animator;

    private bool m_Enabled;
    public bool Enabled
    {
        set
        {
            this.m_Enabled = value;
            // Assigning either value restarts the countdown, so repeated assignments keep pushing
            // the next switch back.
            this.m_TriggerSwitchTime = Time.time + Random.Range(this.RandomDelay.x, this.RandomDelay.y);

            if (!this.m_Enabled && this.m_Animator != null)
            {
                // The setter has no layerIndex, so the index is looked up by name. m_Animator is
                // null until OnStateEnter has run, and until then no crossfade happens.
                this.m_Animator.CrossFade("Nothing", 0.15f, this.m_Animator.GetLayerIndex(this.m_LayerName));
            }
        }

        get { return this.m_Enabled; }
    }

    [SerializeField]
    private string m_LayerName;
    public string LayerName
    {
        get { return this.m_LayerName; }
    }

    public FoxLayerBehaviour()
    {
        this.AvailableStates = new string[0];
        this.RandomDelay = new Vector2(1f, 2f);

        // float.MaxValue stops OnStateUpdate from switching before a delay is armed.
        this.m_TriggerSwitchTime = float.MaxValue;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
        
        // store for own use
        this.m_Animator = animator;
        
        // store the layer name
        if (this.m_LayerName == null)
        {
            this.m_LayerName = animator.GetLayerName(layerIndex);
        }
    
        this.m_TriggerSwitchTime = Time.time + Random.Range(this.RandomDelay.x, this.RandomDelay.y);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateUpdate(animator, stateInfo, layerIndex);

        if (!this.m_Enabled || this.AvailableStates.Length == 0)
        {
            return;
        }

        if (this.m_TriggerSwitchTime < Time.time)
        {
            this.SwitchToRandomState(animator, layerIndex);
        }
    }

    private void SwitchToRandomState(Animator animator, int layerIndex)
    {
        // Random.Range with int arguments excludes the upper bound, so three states give an index
        // of 0, 1 or 2.
        var stateName = this.AvailableStates[Random.Range(0, this.AvailableStates.Length)];

        animator.Play(stateName, layerIndex);
    }
}
