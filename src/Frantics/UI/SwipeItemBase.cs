/*
 * A swipe-carousel item that sets its icon and background colour, then places itself on an ellipse
 * from a normalised position, fading and shrinking items the farther they are from the front.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.UI
{
    [System.Serializable]
    public class SwipeItemBase : MonoBehaviour, ISwipeItem
    {
        [SerializeField]
        Image m_Image;
        [SerializeField]
        Image m_BackgroundImage;
        [SerializeField]
        float m_Width = 300;
        [SerializeField]
        float m_Height = 100;
        [SerializeField]
        Color m_BehindColor = new Color(1, 1, 1, 0.5f);
        [SerializeField]
        float m_BehindScale = 0.5f;

        public void Initialize(Sprite spr, int itemIdx, Color backgroundColor)
        {
            AtlasLoader.SetImageToSpriteFromAtlas(m_Image, spr);

            m_BackgroundImage.color = backgroundColor;
        }

        public void SetPosition(float pos)
        {
            // pos 0 (or 1) is the front at (0, -m_Height/2) and pos 0.5 is the back at (0,
            // m_Height/2). Example: pos 0.25 gives x = m_Width/2 = 150 and y = 0.
            float posRad = pos * 2 * Mathf.PI;
            float x = Mathf.Sin(posRad) * m_Width / 2;
            float y = -Mathf.Cos(posRad) * m_Height / 2;
            Vector3 newPos = transform.localPosition;
            newPos.x = x;
            newPos.y = y;
            transform.localPosition = newPos;

            // Distance from the front: 0 at pos 0 or 1, and 1 at pos 0.5. At pos 0.5 the image
            // takes m_BehindColor and scale 1 - 0.5 = 0.5; at pos 0.25 the distance is 0.5 and the
            // scale 0.75.
            float posCircleDist = (Mathf.Min(Mathf.Abs(pos), Mathf.Abs(pos - 1))) * 2;
            m_Image.color = Color.Lerp(Color.white, m_BehindColor, posCircleDist);
            Vector3 imgScale = m_Image.transform.localScale;
            imgScale = (1 - posCircleDist * m_BehindScale) * Vector3.one;
            m_Image.transform.localScale = imgScale;
        }
    }

}
