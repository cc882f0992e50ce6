/*
 * Hides every child background, then shows each child whose name contains the level name, ignoring
 * case. If nothing matches, the generic background object is shown instead.
 */
using UnityEngine;

namespace Frantics.Auction
{
    public class AuctionBackgroundSelector : MonoBehaviour
    {
        [SerializeField] private GameObject m_GenericBackgrounds;

        // Start is called before the first frame update
        void Start()
        {

        }

        public void SetBackground(string levelName)
        {
            HideAllBackgrounds();

            bool isSomeBackgroundActive = false;

            foreach (Transform child in transform)
            {
                // Matching is by substring, so the level "Auction" also matches a child whose name
                // contains "auctionbc".
                if (child.gameObject.name.ToLower().Contains(levelName.ToLower()))
                {
                    child.gameObject.SetActive(true);
                    isSomeBackgroundActive = true;
                }
            }

            // This is the fallback when no child name matched; it is skipped if no generic
            // background is assigned.
            if(isSomeBackgroundActive == false && m_GenericBackgrounds)
            {
                m_GenericBackgrounds.SetActive(true);
            }
        }

        private void HideAllBackgrounds()
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }
}
