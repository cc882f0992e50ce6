/*
 * Drives one heart icon through an Animator: spawning puts it back in the layout, resets its
 * uniform scale and fires Spawn; breaking only fires Explode.
 */
using Frantics;
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAvatarHeart : BaseGameObject
{
    [SerializeField] Animator m_Animator = default;
    [SerializeField] LayoutElement m_LayoutElement = default;
    [SerializeField] float m_HeartScale = 3.968254f;

    /// <summary>
    /// Passes through to the LayoutElement, so while true the parent layout skips this heart.
    /// </summary>
    public bool IgnoreLayout
    {
        get
        {
            return m_LayoutElement.ignoreLayout;
        }
        set
        {
            m_LayoutElement.ignoreLayout = value;
        }
    }

    public void SpawnHeart()
    {
        IgnoreLayout = false;
        transform.localScale = new Vector3(m_HeartScale, m_HeartScale, m_HeartScale);
        m_Animator.SetTrigger("Spawn");
    }

    public void BreakHeart()
    {
        m_Animator.SetTrigger("Explode");
    }
}
