/*
 * Booster with an optional pusher object. Start hides the pusher and moves it to the rocket
 * frame's Z position. It is then shown exactly while the booster is on, after the base class
 * updates timing and particles.
 */
namespace Frantics.Rocket
{
	using UnityEngine;

	public class RocketEcoBooster : RocketBooster
	{
		[SerializeField]
		public GameObject		m_Pusher;

		protected override void Start()
		{
			base.Start();

			if (m_Pusher)
			{
				m_Pusher.SetActive(false);
			}

			RocketFrame frame = GetComponentInParent<RocketFrame>();
			if (frame && m_Pusher)
			{
				Vector3 pos = m_Pusher.transform.position;
				pos.z = frame.transform.position.z;
				m_Pusher.transform.position = pos;
			}
		}

		public override void BoosterEnabled(bool on, float forceFrac)
		{
			base.BoosterEnabled(on, forceFrac);

			if (m_Pusher)
			{
				m_Pusher.SetActive(on);
			}
		}
	}
}
