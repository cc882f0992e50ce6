using GalvoNor;
using UnityEngine;

/// <summary>
/// Simple component that disables an object if a random value is below a threshold.
/// </summary>
public class ChanceToDisableObject : BaseGameObject
{
    [SerializeField] private GameObject m_ObjectToDisable;

    [Range(0f, 1f)] [SerializeField] private float m_DisableChance;

    protected override void Awake()
    {
        base.Awake();

        // With no target set, the component removes itself so Start never runs.
        if(m_ObjectToDisable == null)
        {
            Destroy(this);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Random.value is in [0,1], so a chance of 0 never disables the object and 1 almost always
        // does.
        if(Random.value < m_DisableChance)
        {
            m_ObjectToDisable.SetActive(false);
        }
    }

}
