/*
 * Runs a looping carousel whose layout comes from one slider value in [0,1), where each of n items
 * owns a slot 1/n wide. A horizontal drag moves the value away from the last stable value by the
 * drag distance divided by m_SwipeDistPerSwiwel. Ending the drag snaps to the nearest slot, and a
 * click far enough from the centre steps one slot. SlideTo reports the chosen index through the
 * callback given to InitializePanel, then animates there. Drag and click input is ignored while
 * the animation runs, and UpdateItems turns the value into each item's position and draw order.
 */
namespace Frantics.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class GenericItemSwipePanel : MonoBehaviour,
                                 IBeginDragHandler /* Keep to not have unity nonsense nan handling*/,
                                 IEndDragHandler, IDragHandler, IPointerClickHandler
    {
        [SerializeField] private SwipeItemBase m_SwipeItemTemplate = null;
        /// <summary>
        /// Sets the pixels of drag for one full turn of the loop: 800 px changes the value by 1,
        /// and 200 px by 0.25.
        /// </summary>
        [SerializeField] private float m_SwipeDistPerSwiwel = 800f;
        /// <summary>
        /// A click must land more than this far from the rect's pivot in local x to step the
        /// carousel.
        /// </summary>
        [SerializeField] private float m_ClickMinDist = 250f;
        [SerializeField] private float m_SwipeSnappingDuration = .3f;
        [SerializeField] private List<SwipeItemBase> m_SwipeItems = new List<SwipeItemBase>();

        /// <summary>
        /// Holds the live value, which changes during drags and animations; m_StableSliderValue is
        /// the value each drag starts from.
        /// </summary>
        [SerializeField, Range(0, 1)] private float m_SliderValue;

        private float m_StableSliderValue;

        private bool m_IsAnimating;
        private RectTransform m_RectTransform;

        private RectTransform CachedRectTransform
        {
            get
            {
                if (m_RectTransform == null)
                {
                    m_RectTransform = GetComponent<RectTransform>();
                }

                return m_RectTransform;
            }
        }

        private UnityAction<int> m_OnSelectItemAction;

        /// <param name="selectItemAction">returns the item index currently being slided on</param>
        public void InitializePanel(List<Sprite> sprites, List<Color> backgroundColors, UnityAction<int> selectItemAction)
        {
            D.CoreLog("InitializePanel - sprites.Count: " + sprites.Count);
            m_OnSelectItemAction = selectItemAction;

            // remove existing
            if (m_SwipeItems.Count > 0)
            {
                foreach (var item in m_SwipeItems)
                {
                    Destroy(item.gameObject);
                }

                m_SwipeItems.Clear();
            }

            // create new
            for (int i = 0; i < sprites.Count; i++)
            {
                // Clones share the template's parent, and the template itself stays in place.
                var swipeItem =
                    Instantiate(m_SwipeItemTemplate,
                                m_SwipeItemTemplate.transform.parent);
                swipeItem.gameObject.SetActive(true);
                // backgroundColors needs at least as many entries as sprites, because both are
                // indexed by i.
                swipeItem.Initialize(sprites[i], i, backgroundColors[i]);
                var slidePos = (float)i / sprites.Count;
                // Sets item i's starting position to 1 - i/n: with 4 items these are 1, 0.75, 0.5
                // and 0.25.
                swipeItem.SetPosition(1 - slidePos);
                D.CoreLog($"InitializePanel - created swipeItem  {i}, slidePos: {slidePos}, with sprite: {sprites[i]}");
                m_SwipeItems.Add(swipeItem);
            }

            D.CoreLog("InitializePanel - m_SwipeItems.Count: " + m_SwipeItems.Count);
            // Needs at least one sprite, because a count of zero makes the integer % in
            // SetCurrentItem divide by zero. With 4 items, the value 0.251 maps to index
            // (int)(1.004 + 0.001) % 4 = 1.
            m_SliderValue = (1f / m_SwipeItems.Count) + 0.001f;
            SetCurrentItem(m_SliderValue);
            UpdateItems();
        }

        private void SetCurrentItem(float value)
        {
            // The extra 0.001 absorbs float error, so a value that should equal slot k but
            // computes to k - 0.00001 still gives k; the modulo wraps a value of 1 back to index
            // 0.
            int itemIdx = (int)((value * m_SwipeItems.Count) + 0.001f) % m_SwipeItems.Count;
            D.CoreLog($"SetStableValue - value: {value}, swipeItems.Count: {m_SwipeItems.Count}, itemIdx: {itemIdx}");

            m_StableSliderValue = value;

            m_OnSelectItemAction?.Invoke(itemIdx);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (m_IsAnimating)
            {
                return;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_IsAnimating)
            {
                return;
            }

            // Measures from the press point rather than the last frame, so the value is always the
            // stable value minus the whole drag so far.
            float swipeDelta = (eventData.position.x - eventData.pressPosition.x) / m_SwipeDistPerSwiwel;
            // C# % keeps the sign of the dividend, so negative results are wrapped: a stable value
            // of 0.1 and a delta of 0.25 give -0.15, which becomes 0.85.
            m_SliderValue = (m_StableSliderValue - swipeDelta) % 1;
            if (m_SliderValue < 0)
            {
                m_SliderValue += 1;
            }

            UpdateItems();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (m_IsAnimating)
            {
                return;
            }

            float lowestDistanceValue = 0;
            float lowestDistance = float.MaxValue;

            for (int i = 0; i < m_SwipeItems.Count; i++)
            {
                float item = (float)i / m_SwipeItems.Count % 1;
                float distance = Mathf.Abs(item - m_SliderValue);
                // Measures distance around the loop: with 4 items and a value of 0.95, slot 0
                // scores min(0.95, 0.05) = 0.05, so the carousel snaps to 0.
                distance = Mathf.Min(Mathf.Abs(distance), Mathf.Abs(distance - 1)); // get shortest distance around 1
                if (distance < lowestDistance)
                {
                    lowestDistance = distance;
                    lowestDistanceValue = item;
                }
            }

            SlideTo(lowestDistanceValue);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (m_IsAnimating)
            {
                return;
            }


            var pressPosLocal = Vector2.zero;
            // Works in this rect's local space, so x is measured from the pivot, using the point
            // where the press began.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(CachedRectTransform, eventData.pressPosition, eventData.pressEventCamera, out pressPosLocal);
            if (Mathf.Abs(pressPosLocal.x) > m_ClickMinDist)
            {
                // A press right of the pivot adds one slot and a press left of it removes one:
                // with 4 items, a stable value of 0 and a left press give -0.25, which wraps to
                // 0.75.
                float clickDir = (pressPosLocal.x > 0 ? + 1f : - 1f) / m_SwipeItems.Count;
                float nextStableValue = (m_StableSliderValue + clickDir) % 1;
                if (nextStableValue < 0)
                {
                    nextStableValue++;
                }

                SlideTo(nextStableValue);
            }
        }

        private void UpdateItems()
        {
            for (int i = 0; i < m_SwipeItems.Count; i++)
            {
                // Gives item i's phase relative to the value, so the item whose slot equals the
                // value has phase 0 and gets SetPosition(1).
                float item = ((m_SliderValue - ((float)i / m_SwipeItems.Count)) % 1);
                if (item < 0)
                {
                    item += 1;
                }

                m_SwipeItems[i].SetPosition(1 - item);

                // normOffset is 0 at phase 0 and 1 at phase 0.5, so items nearer the front get
                // higher sibling indices and draw on top. For example, phase 0.25 with 4 items
                // gives index 2.
                float normOffset = Mathf.Min(Mathf.Abs(item), Mathf.Abs(item - 1)) * 2;
                m_SwipeItems[i].transform.SetSiblingIndex((int)((1 - normOffset) * m_SwipeItems.Count));
            }
        }

        private void SlideTo(float value)
        {
            SetCurrentItem(value);
            // The callback fires at the start of the slide, before the animation has moved
            // anything.
            StartCoroutine(DoAnimateToSliderValue(value));
        }

        private IEnumerator DoAnimateToSliderValue(float value)
        {
            m_IsAnimating = true;
            float duration = m_SwipeSnappingDuration;
            float startValue = m_SliderValue;
            float endTime = Time.time + duration;

            while (m_IsAnimating && Time.time < endTime)
            {
                float t = 1 - ((endTime - Time.time) / duration);
                // LerpAngle on degrees takes the short way around the loop, so going from 0.9 to
                // 0.1 passes through 1. The value can then go above 1 for a moment, and
                // UpdateItems' modulo wraps it.
                m_SliderValue = Mathf.LerpAngle(startValue * 360, value * 360, t) / 360;
                UpdateItems();
                yield return null;
            }

            // Sets the exact target, because the last loop frame ends with t below 1.
            m_SliderValue = value;
            UpdateItems();
            m_IsAnimating = false;
        }
    }
}
