/*
 * Walk server UI that builds its state-of-game panel once in Awake and keeps it hidden, letting
 * callers show or hide it.
 */
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Walk
{
    public class WalkServerUI : UIServer.UIServerGameSpecific
    {
        [SerializeField]
        UIStateOfGame m_UIStateOfGamePrefab;

        UIStateOfGame m_UIStateOfGame;

        protected override void Awake()
        {
            base.Awake();

            m_UIStateOfGame = Instantiate(m_UIStateOfGamePrefab, cachedTransform);

            ShowStateOfGame(false);
        }

        public void ShowStateOfGame(bool show)
        {
            m_UIStateOfGame.gameObject.SetActive(show);
            // Init runs every time the panel is shown, not only the first time.
            if (show)
                m_UIStateOfGame.Init();
        }
    }
}
