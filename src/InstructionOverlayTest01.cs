using UnityEngine;

/// <summary>
/// Flips the Appearing bool on the overlay animator from the context menu.
/// </summary>
public class InstructionOverlayTest01 : MonoBehaviour {

	[SerializeField] Animator m_Animator = null;
	bool b_Appearing = false;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}

    [ContextMenu("Toggle anppearing")]
    void Appear()
    {
        // The flag flips even when no animator is assigned, so it can fall out of step with the
        // animator.
        b_Appearing = !b_Appearing;

        if (m_Animator != null)
        {
            m_Animator.SetBool("Appearing", b_Appearing);
        }
    }

	
}
