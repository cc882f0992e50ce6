/*
 * Plays one sound when this body collides with something, ignoring hits until a start delay has
 * passed and, unless repeats are allowed, every hit after the first sound.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PlayAudioOnCollision : MonoBehaviour
{
	private Rigidbody m_Body;

	// If initialized manually
	[SerializeField]
	private AudioList.Sounds m_SoundId;
	[SerializeField]
	private float m_MinDelay;
	[SerializeField]
	private bool m_MultiplePlaysAllowed;

	// Runtime
	private float m_FirstPlayAllowedTime;
	private bool m_HasHadCollision;

	private Rigidbody Body
	{
		get
		{
			if (m_Body == null)
			{
				m_Body = GetComponent<Rigidbody>();
			}
			return m_Body;
		}
	}

	private void Start()
	{
		m_FirstPlayAllowedTime = Time.time + m_MinDelay;
	}

	public void Initialize(AudioList.Sounds soundId, float minDelay = 0, bool multiplePlaysAllowed = false)
	{
		m_SoundId = soundId;
		m_MinDelay = minDelay;
		m_MultiplePlaysAllowed = multiplePlaysAllowed;
		// Restarts the delay window from now, replacing the one Start set if this is called after
		// Start.
		m_FirstPlayAllowedTime = Time.time + m_MinDelay;
	}


	private void OnCollisionEnter(Collision other)
	{
		if (!m_MultiplePlaysAllowed && m_HasHadCollision)
		{
			//We already had our sound
			return;
		}

		// A hit inside the delay window does not set m_HasHadCollision, so a later hit can still
		// play the sound.
		if (Time.time > m_FirstPlayAllowedTime)
		{
			AudioHelper.PlayAudio(m_SoundId);
			m_HasHadCollision = true;
		}
	}
}
