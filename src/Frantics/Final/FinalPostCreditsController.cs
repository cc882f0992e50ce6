/*
 * Plays the post-credits sequence. On enable, the winner splat is hidden and every loser splat
 * animator gets its "Splat" trigger. StartFlow gives the loser splats the non-winners' body
 * materials in Players order and gives the winner splat the winner's material. It then runs a
 * coroutine that switches to the post-credits camera, places the winner at the spawn point with
 * physics on, waits five seconds and restarts the game. A player entering this object's trigger is
 * frozen and hidden, and the winner splat is shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GalvoNor;
using Frantics.PlayerComponents;

namespace Frantics.Final
{
  public class FinalPostCreditsController : BaseGameObject, IFinalSceneContextInjector
  {
    [SerializeField] private Animator[] m_LoserSplats;
    [SerializeField] private Animator m_WinnerSplat;
		[SerializeField] private Transform m_WinnerSpawnPosition;

    private ServerPlayer m_WinningPlayer;

		public FinalSceneContext Final { get; set; }

		protected override void Awake()
		{
			base.Awake();
			this.Inject(gameObject);
		}

    protected override void OnEnable()
    {
      base.OnEnable();
      m_WinnerSplat.gameObject.SetActive(false);
			for (int i = 0; i < m_LoserSplats.Length; i++)
			{
				m_LoserSplats[i].SetTrigger("Splat");
			}
    }

    public void StartFlow(ServerPlayer winningPlayer)
    {
			// Three players leave only two losers, so the third loser splat is hidden.
			if (Final.PlayerManager.PlayerCount == 3)
			{
				m_LoserSplats[2].gameObject.SetActive(false);
			}
			int loserIndex = 0;
			for (int i = 0; i < Final.PlayerManager.PlayerCount; i++)
			{
				if (Final.PlayerManager.Players[i] != winningPlayer)
				{
					// The loser index only advances past non-winners: with four players and the
					// winner at index 1, players 0, 2 and 3 use splats 0, 1 and 2.
					Renderer renderer = m_LoserSplats[loserIndex].GetComponent<Renderer>();
					if (renderer != null)
						renderer.sharedMaterial = Final.PlayerManager.Players[i].AvatarView.GetMainBodyRenderer().sharedMaterial;
					loserIndex++;
				}
			}
      m_WinningPlayer = winningPlayer;
			Renderer winnerRenderer = m_WinnerSplat.GetComponent<Renderer>();
			if (winnerRenderer != null)
				winnerRenderer.sharedMaterial = m_WinningPlayer.AvatarView.GetMainBodyRenderer().sharedMaterial;
      StartCoroutine(PostCreditsFlow());
    }

    private IEnumerator PostCreditsFlow()
    {
      ((FinalCameraController)Final.CameraController).SwitchToPostCreditsCamera();
			m_WinningPlayer.cachedTransform.position = m_WinnerSpawnPosition.position;
      // Physics is turned on with zero velocity, so the winner starts from rest at the spawn
      // position.
      m_WinningPlayer.cachedRigidbody.isKinematic = false;
      m_WinningPlayer.cachedRigidbody.velocity = Vector3.zero;

      yield return new WaitForSeconds(5f);

      Final.RestartGame();
    }

    private void OnTriggerEnter(Collider other)
    {
      ServerPlayer player = other.GetComponent<ServerPlayer>();
      if (player != null)
      {
        // Applies to any collider carrying a ServerPlayer component, not only the winner.
        player.cachedRigidbody.isKinematic = true;
        player.VisualsRoot.gameObject.SetActive(false);
        m_WinnerSplat.gameObject.SetActive(true);
				m_WinnerSplat.SetTrigger("Splat");
      }
    }
  }
}
