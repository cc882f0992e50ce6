/*
 * Breaks a platform made of child rigidbodies and can put it back. Awake records each body's world
 * pose. DestroyPlatforms starts the animation, sounds and particles, then a coroutine waits until
 * the first body is no longer kinematic, makes all bodies dynamic, pushes them outward and swaps
 * the current collider for the next one. Restart returns every body to its recorded pose and hides
 * the effects so that another break can happen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IceBreakableParts : MonoBehaviour {
    private Rigidbody[] Rigidbodys;
    private Animator animator;
    [SerializeField]
    private Collider CurrentCollider;
    [SerializeField]
    private Collider NextCollider;
    [SerializeField]
    private float StageRadius;
    private Vector3[] InitialRigidbodysLocation;
    private Quaternion[] InitialRigidbodysRotation;
    /// <summary>
    /// The outward push starts from this fixed world point, and Power sets the force applied to
    /// each piece.
    /// </summary>
    private Vector3 CenterLocation = new Vector3(-1, 19, 6.6f);
    private float Power = 500f;
    private bool IsDestroid;
    [SerializeField]
    private GameObject m_ParticleEffect;
    [SerializeField]
    private AudioList.Sounds m_DestructionVO = AudioList.Sounds.NONE;

    [SerializeField]
	private MeshCollider[] m_InternalColliders = new MeshCollider[]{};

	// Use this for initialization
	void Awake () {
        Rigidbodys = gameObject.GetComponentsInChildren<Rigidbody>();
        animator = gameObject.GetComponent<Animator>();
        InitialRigidbodysLocation = new Vector3[Rigidbodys.Length];
        InitialRigidbodysRotation = new Quaternion[Rigidbodys.Length];
        for (int i = 0; i < Rigidbodys.Length; i++)
        {
            // Index i here matches index i in Restart, which relies on the child rigidbodies not
            // changing after Awake.
            InitialRigidbodysLocation[i] = Rigidbodys[i].transform.position;
            InitialRigidbodysRotation[i] = Rigidbodys[i].transform.rotation;
        }       
	}

    public void Restart()
    {
        // Internal colliders stay off until 0.5 s after a break.
        EnableChildColliders(false);
        for (int i = 0; i < Rigidbodys.Length; i++)
        {
            Rigidbodys[i].velocity = Vector3.zero;
            Rigidbodys[i].isKinematic = true;
            Rigidbodys[i].transform.position = InitialRigidbodysLocation[i];
            Rigidbodys[i].transform.rotation = InitialRigidbodysRotation[i];
        }
        IsDestroid = false;
        animator.enabled = false;

        foreach (ParticleSystem _ps in m_ParticleEffect.GetComponentsInChildren<ParticleSystem>())
        {
            _ps.Clear();
        }

        m_ParticleEffect.gameObject.SetActive(false);
    }

    public void DestroyPlatforms()
    {
        // IsDestroid is only set at the end of the coroutine, so it blocks a second break once one
        // has finished.
        if (IsDestroid)
            return;
        animator.enabled = true;

        AudioHelper.PlayAudio(AudioList.Sounds.ICE_ICE_CRACK);

        if (m_DestructionVO != AudioList.Sounds.NONE)
        {
            AudioHelper.PlayAudio(m_DestructionVO);
        }

        m_ParticleEffect.gameObject.SetActive(true);

        foreach (ParticleSystem _ps in m_ParticleEffect.GetComponentsInChildren<ParticleSystem>())
        {
            _ps.Play();
        }
        StartCoroutine(WaitForEndOfAnimation());
    }

    IEnumerator WaitForEndOfAnimation()
    {
        yield return null;
        animator.SetBool("Reset", false);
        // This loop ends only when something else makes Rigidbodys[0] non-kinematic, since nothing
        // in this class does so first. The object needs at least one child rigidbody, or this
        // index throws.
        while (Rigidbodys[0].isKinematic)
        {
            yield return null;
        }
        animator.SetBool("Reset", true);
        animator.enabled = false;

        AudioHelper.PlayAudio(AudioList.Sounds.ICE_ICE_FALL);

        foreach (Rigidbody r in Rigidbodys)
        {
            r.isKinematic = false;
            if (r.gameObject.GetComponent<IcePhysicsObject>() == null)
            {
                // Pieces without an IcePhysicsObject are pushed away from CenterLocation. For
                // example, a piece at (4, 19, 6.6) gets direction (1, 0, 0) and force (500, 0, 0),
                // applied over one physics step.
                Vector3 _ExplosiveForce = Vector3.Normalize(r.transform.position - CenterLocation) * Power;
                r.AddForce(_ExplosiveForce);
            }
        }
        IsDestroid = true;
        NextCollider.gameObject.SetActive(true);
        CurrentCollider.gameObject.SetActive(false);

        // The pieces fall for half a second before their internal colliders turn on.
        yield return new WaitForSeconds(0.5f);
        EnableChildColliders(true);
    }

    void EnableChildColliders(bool enable)
    {
        for(int i =0; i < m_InternalColliders.
			Length; i++)
        {
            // Empty slots in the inspector array are skipped.
            if (m_InternalColliders[i] != null)
            {
                m_InternalColliders[i].enabled = enable;
            }
        }
    }

    public void DissableColliders()
    {
        NextCollider.gameObject.SetActive(false);
        CurrentCollider.gameObject.SetActive(false);
    }

    public void EnableStartCollider()
    {
        CurrentCollider.gameObject.SetActive(true);
    }

    public float GetStageRadius()
    {
        return StageRadius;
    }

    public bool IsDestroyed()
    {
        return IsDestroid;
    }
}
