/*
 * Fills a bar by resizing a mask RectTransform between minimum and maximum width and/or height in
 * proportion to a fraction. It colours the image with the build colour, switching to the done
 * colour when the fraction is exactly 1 and the mask reached its maximum. Like the speech bubble,
 * it can face the main camera every frame.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

public class GenericPowerBar : BaseGameObject
{
    [SerializeField]
    private float m_MaskWidthMin;

    [SerializeField]
    private float m_MaskWidthMax = 3.0f;

    [SerializeField]
    private bool m_ChangeHeight;

    [SerializeField]
    private float m_MaskHeightMin;

    [SerializeField]
    private float m_MaskHeightMax = 2.0f;

    [SerializeField]
    private bool m_ChangeWidth = true;

    [SerializeField]
    private float m_CurrentPercentage = 0.5f;

    [SerializeField]
    private RectTransform m_Mask;

    [SerializeField]
    private Image m_Image;

    [SerializeField]
    private Color m_BuildColor = Color.red;

    [SerializeField]
    private Color m_DoneColor = Color.green;

    [SerializeField]
    private bool m_LookAtCamera = true;

    public Color BuildColor { get { return m_BuildColor; } set { m_BuildColor = value; } }
    public Color DoneColor { get { return m_DoneColor; } set { m_DoneColor = value; } }

    protected override void Start()
    {
        base.Start();
        UpdateBar(m_CurrentPercentage);
    }

    private void Update()
    {
        if (m_LookAtCamera && Camera.main != null)
        {
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
                             Camera.main.transform.rotation * Vector3.up);
        }
    }

    public void UpdateBar(float percentage)
    {
        // Uses the serialized width and height flags, then toggles RectMask2D off and on so the
        // mask clips to the new size.
        UpdateBar(percentage, m_ChangeWidth, m_ChangeHeight);

        // Force mask update //
        m_Mask.GetComponent<RectMask2D>().enabled = false;
        m_Mask.GetComponent<RectMask2D>().enabled = true;
    }

    // Force the bar image to update //
    public void UpdateBar(float percentage, bool ChangeWidth, bool ChangeHeight)
    {
        m_CurrentPercentage = percentage;

        Vector2 targetSize = m_Mask.sizeDelta;
        if (ChangeWidth)
            targetSize.x = (m_MaskWidthMax - m_MaskWidthMin) * percentage + m_MaskWidthMin;
        if (ChangeHeight)
            targetSize.y = (m_MaskHeightMax - m_MaskHeightMin) * percentage + m_MaskHeightMin;

        m_Mask.sizeDelta = targetSize;

        UpdateColor();
    }

    public void UpdateColor()
    {
        // Uses an exact comparison, so the done colour is possible only when the fraction is
        // exactly 1.0f.
        if (m_CurrentPercentage == 1.0f)
        {
            // && binds before ||, and the 0.0001 absorbs float error in sizeDelta. The check uses
            // the serialized flags, not the arguments passed to the three-argument UpdateBar.
            if ((m_Mask.sizeDelta.x + 0.0001f) >= m_MaskWidthMax && m_ChangeWidth ||
                (m_Mask.sizeDelta.y + 0.0001f) >= m_MaskHeightMax && m_ChangeHeight)
            {
                m_Image.color = DoneColor;
            }
            else
            {
                m_Image.color = m_BuildColor;
            }
        }
        else
        {
            // Use the editted color //
            m_Image.color = m_BuildColor;
        }
    }
}
