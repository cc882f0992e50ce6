/*
 * Crumbles a platform made of child rigidbodies. DestroyPlatforms starts the animator, sound and
 * particles, and a coroutine then waits until the first piece stops being kinematic. After that it
 * drops every piece with an outward push and swaps CurrentCollider for NextCollider. Restart
 * returns each piece to the pose Awake recorded, so the sequence can run again.
 */
using UnityEngine;
using System.Collections;
using Frantics.Final;

public class FinalBreakableParts : MonoBehaviour
{
    private Rigidbody[] Rigidbodys;
    private Animator animator;

    [SerializeField] private Collider CurrentCollider;
    [SerializeField] private Collider NextCollider;
    [SerializeField] private float StageRadius;
    [SerializeField]
    private GameObject m_ParticleEffect;

    private Vector3 CenterLocation = new Vector3(-1.0f, 19.0f, 6.6f);
    private bool IsDestroid = false;
    private float Power = 500.0f;

    /// <summary>
    /// Parallel to Rigidbodys: index i holds the world pose of Rigidbodys[i] as captured in Awake,
    /// which Restart writes back.
    /// </summary>
    private Vector3[] InitialRigidbodysLocation;
    private Quaternion[] InitialRigidbodysRotation;
    // Use this for initialization
    void Awake()
    {
        Rigidbodys = this.gameObject.GetComponentsInChildren<Rigidbody>();
        animator = this.gameObject.GetComponent<Animator>();

        InitialRigidbodysLocation = new Vector3[Rigidbodys.Length];
        InitialRigidbodysRotation = new Quaternion[Rigidbodys.Length];

        for (int i = 0; i < Rigidbodys.Length; i++)
        {
            InitialRigidbodysLocation[i] = Rigidbodys[i].transform.position;
            InitialRigidbodysRotation[i] = Rigidbodys[i].transform.rotation;
        }
    }

    public void Restart()
    {
        for (int i = 0; i < Rigidbodys.Length; i++)
        {
            Rigidbodys[i].velocity = Vector3.zero;
            // Pieces stay kinematic until the coroutine frees them, so they hold the restored pose
            // instead of falling right away.
            Rigidbodys[i].isKinematic = true;
            Rigidbodys[i].transform.position = InitialRigidbodysLocation[i];
            Rigidbodys[i].transform.rotation = InitialRigidbodysRotation[i];
        }
        IsDestroid = false;
        animator.enabled = false;
        foreach (ParticleSystem ps in m_ParticleEffect.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Clear();
        }
        m_ParticleEffect.gameObject.SetActive(false);
    }

    public void DestroyPlatforms()
    {
        // IsDestroid turns true only at the end of WaitForEndOfAnimation, and Restart clears it.
        if (IsDestroid)
        {
            return;
        }

        animator.enabled = true;
        AudioHelper.PlayAudio(AudioList.Sounds.FINAL_LEVELCRUMBLES);
        m_ParticleEffect.gameObject.SetActive(true);
        foreach (ParticleSystem ps in m_ParticleEffect.GetComponentsInChildren<ParticleSystem>())
        {
            ps.Play();
        }
        StartCoroutine(WaitForEndOfAnimation());
    }

    IEnumerator WaitForEndOfAnimation()
    {
        yield return null;
        animator.SetBool("Reset", false);
        // Requires at least one child rigidbody; nothing in this class clears isKinematic before
        // this point, so the loop polls each frame until another component does.
        while (Rigidbodys[0].isKinematic)
        {
            yield return null;
        }

        animator.SetBool("Reset", true);
        animator.enabled = false;

        //Make them fall
        AudioHelper.PlayAudio(AudioList.Sounds.ICE_ICE_FALL);

        foreach (Rigidbody rigidbody in Rigidbodys)
        {
            rigidbody.isKinematic = false;
            if (rigidbody.gameObject.GetComponent<FinalPhysicsObject>() == null)
            {
                // Pushes outward from CenterLocation with magnitude Power: a piece at (4, 19, 6.6)
                // gives (5, 0, 0), normalized to (1, 0, 0), times 500 for a 500-unit force along
                // x. Pieces carrying a FinalPhysicsObject get no push and only fall.
                Vector3 Direction = Vector3.Normalize(rigidbody.transform.position - CenterLocation) * Power;
                rigidbody.AddForce(Direction);
            }            
        }

        IsDestroid = true;
        NextCollider.gameObject.SetActive(true);
        CurrentCollider.gameObject.SetActive(false);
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
