/*
 * Shows a coin count that follows a given transform on screen. After a one-second pause it spawns
 * one coin animation and one coin sound per coin spent. Initialize relies on the UIFollower cached
 * in Awake; Hide only fires the animator's Hide trigger.
 */
using System.Collections;

using Frantics;
using Frantics.PELLERIXGameAnalytics;

using GalvoNor;

using TMPro;

using UnityEngine;


namespace Frantics.UIServer
{
    [RequireComponent(typeof(Animator), typeof(UIFollower))]
    public class UIAuctionCoinsSpentWidget : BaseGameObject
    {
		[SerializeField]
		private TMP_Text m_CoinsCountText;

		[SerializeField]
		private Animator m_AnimationCoinTemplate;

        private Animator m_Anim;
        private UIFollower m_Follower;
		private int m_CoinsSpent;

        protected override void Awake()
        {
            base.Awake();

            m_Anim = GetComponent<Animator>();
            m_Follower = GetComponent<UIFollower>();
        }

		public void Initialize(Transform objectToFollow, Vector2 offset, int coinsSpent)
		{
			D.CoreLog("Initialize - objectToFollow: " + objectToFollow + ", offset: " + offset + ", coinsSpent: " + coinsSpent);

			m_Follower.GameObjectToFollow = objectToFollow;
			m_Follower.Offset = offset;
			m_Follower.RunOnUpdate = true;

			m_CoinsSpent = coinsSpent;

			m_CoinsCountText.SetNapText(coinsSpent.ToString());

			// Zero or negative counts skip the routine, which also keeps the divisor below from
			// being zero.
			if (m_CoinsSpent > 0)
			{
				StartCoroutine(CountUpRoutine());
			}
		}

		public void Hide()
		{
			m_Anim.SetTrigger("Hide");
		}

		private IEnumerator CountUpRoutine()
		{
			yield return new WaitForSeconds(1f);

			float countUpDuration = 0.8f;
			// Spreads all coins over 0.8 seconds, so 4 coins give one every 0.2 s.
			float countUpInterval = countUpDuration/(float) m_CoinsSpent;

			for (var coinCount = m_CoinsSpent; coinCount > 0; coinCount--)
			{
				// Clones go under the template's parent and are activated explicitly; the template
				// itself is left as is.
				var coinAnim = Instantiate(m_AnimationCoinTemplate, m_AnimationCoinTemplate.transform.parent);
				coinAnim.gameObject.SetActive(true);
				AudioHelper.PlayAudio(AudioList.Sounds.GEN_COIN_COLLECTED);

				yield return new WaitForSeconds(countUpInterval);
			}
		}
    }
}
