/*
 * Loops the Image fill from 0 to 1 every m_AnimationTime seconds, for example adding about 0.0083
 * per frame at 60 fps with a 2-second time.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UICooldownAnimation : BaseGameObject
{
    [SerializeField]
    private float m_AnimationTime;

    private float m_CurrentTime;

    Image m_UIImage;
    protected override void Awake()
    {
        base.Awake();
        m_UIImage = GetComponent<Image>();
    }


    void Update()
    {
        // Resets at the start of the frame after the fill reaches 1, so the full fill stays
        // visible for one frame.
        if (m_CurrentTime >= 1f)
        {
            m_CurrentTime = 0f;
        }
        m_CurrentTime += Time.deltaTime / m_AnimationTime;
        m_UIImage.fillAmount = m_CurrentTime;
    }
}
