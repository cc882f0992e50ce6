/*
 * Drives one crate's animation: a drop from above, a bounce on landing, a wobble when shaken, a
 * door blown off, and a swap to a smashed copy when struck. The caller sets the landing pose and
 * delay with SetBoxFinalTransform and then calls SetFalling. Update waits out the delay, then runs
 * the fall, bounce and shake steps in that order. On landing the fall hands over to the bounce,
 * and the bounce and shake both measure from m_FinalPos. SetReadyForWreckingBall arms collisions,
 * and the first collision after a half-second wait replaces the crate with the smashed prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Frantics.Core;
using GalvoNor;
using BaseModularCameraController = LansaRex.CameraSystem.BaseModularCameraController;
using UnityEngine;
using Random = UnityEngine.Random;

public class CustCreationBox : MonoBehaviour
{
	/// <summary>
	/// Impulse strength used by ExplodeDoor when it pushes the detached door away.
	/// </summary>
	[SerializeField] private float m_DoorExplosionForce = 15f;

	[SerializeField] private Transform m_CharacterAnchor;

	[SerializeField] private GameObject m_Door;

	[SerializeField] private Animator m_BlitzAnimator;

	[SerializeField] private GameObject m_CollisionParticlePrefab;
	[SerializeField] private GameObject m_ShakeParticlePrefab;
	[SerializeField] private GameObject m_DoorExplosionParticle;

	[Header("Animation")]
	[SerializeField] private AnimationCurve m_BounceCurve = AnimationCurve.Linear(0, 0, 1, 0);
	[SerializeField] private AnimationCurve m_BounceRotationCurve = AnimationCurve.Linear(0, 0, 1, 0);
	/// <summary>
	/// Maps the crate's local height to a uniform scale, so the crate grows or shrinks as it drops.
	/// </summary>
	[SerializeField] private AnimationCurve m_HeightToScale;
	[SerializeField] private AnimationCurve m_ShakeAmplitude;

	[SerializeField] private float m_BounceRotMagDeg = 10f;

	[Header("SmashedBox")] 
	[SerializeField] private GameObject m_SmashedBoxPrefab;
	[SerializeField] private GameObject m_SmashedBoxEffect;

	// Events
	[HideInInspector]
	public delegate void BoxTouchGroundDelegate(Transform box);
	[HideInInspector]
	public event BoxTouchGroundDelegate OnBoxCollide;

	// Objects to destroy when prefab gets destroyed
	private List<GameObject> m_ToDestroyObjects = new List<GameObject>();

	public Transform CharacterAnchor => m_CharacterAnchor;

	private bool b_Bouncing;
	private float m_BounceTimer;
	private Quaternion m_BounceRotation = Quaternion.identity;

	private float m_FallVar;
	/// <summary>
	/// Default drop height in world units above the final position, replaced by the fallHeight
	/// argument of SetBoxFinalTransform.
	/// </summary>
	private float m_FallHeight = 7;
	private Vector3 m_StartPos = Vector3.zero;
	private Vector3 m_FinalPos = Vector3.zero;
	private Quaternion m_FinalRotation = Quaternion.identity;
	/// <summary>
	/// Used as a rate rather than a time: UpdateFall adds deltaTime times this value each frame, so
	/// the default of 2 ends the fall after half a second.
	/// </summary>
	private float m_FallDuration = 2;
	private bool b_Falling;
	private bool b_DoorExploded;

	public bool DoorExploded => b_DoorExploded;

	[SerializeField] private bool b_IsTallBox;

	public bool IsTallBox => b_IsTallBox;

	private bool b_ReadyForWreckingBall = false;
	private bool b_HitByWreckingBall = false;

	private bool b_DelayActive;
	private float m_DelayTimer;
	private float m_DelayTime;

	/// <summary>
	/// Puts the crate at its start point fallHeight above pos and fixes its rotation. It does not
	/// start the fall, which also needs SetFalling. For example, pos (0,0,0) with the default
	/// height gives a start of (0,7,0).
	/// </summary>
	public void SetBoxFinalTransform(Vector3 pos, Quaternion rot, float delayTime, float fallHeight = 7)
	{
		m_FinalPos = pos;
		m_FallHeight = fallHeight;
		m_StartPos = pos + Vector3.up * m_FallHeight;
		m_FinalRotation = transform.rotation = rot;
		
		m_FallVar = 0f;
		b_DelayActive = true;
		m_DelayTime = delayTime;
		transform.position = m_StartPos;

		// Scale is set right away from the start height, so the crate already has its in-air size
		// before the first fall frame.
		var scale = m_HeightToScale.Evaluate(transform.localPosition.y);
		transform.localScale = new Vector3(scale, scale, scale);
	}

	public void SetFalling()
	{
		b_Falling = true;
	}

	void Update ()
	{
		// While the delay runs, no fall, bounce or shake step runs, so a crate told to fall stays
		// still at its start point until delayTime has passed.
		if (b_DelayActive)
		{
			m_DelayTimer += Time.deltaTime;
			if (m_DelayTimer >= m_DelayTime)
			{
				b_DelayActive = false;
			}
		}
		else
		{
			if (b_Falling)
			{
				UpdateFall();
			}

			if (b_Bouncing)
			{
				UpdateBounce();
			}

			// The shake step runs last and writes the position from m_FinalPos, so while it is
			// active it overrides the bounce's vertical offset for that frame.
			if (b_Shaking)
			{
				UpdateShake();
			}
		}
	}

	private void OnDestroy()
	{
		foreach (var obj in m_ToDestroyObjects)
		{
			// Unity's overloaded bool test skips entries that have already been destroyed
			// elsewhere.
			if (obj)
			{
				Destroy(obj);
			}
		}
	}

	private void UpdateBounce()
	{
		m_BounceTimer += Time.deltaTime;

		// The bounce ends at the time of the curve's last key. The position is still written this
		// frame, so the crate settles on the curve's final value.
		if (m_BounceTimer >= m_BounceCurve.keys[m_BounceCurve.length - 1].time)
		{
			// Animation is over, optimize
			b_Bouncing = false;
		}

		transform.position = m_FinalPos + Vector3.up * m_BounceCurve.Evaluate(m_BounceTimer);
		// Unclamped slerp lets curve values above 1 or below 0 overshoot past the random tilt or
		// swing to the other side of the final rotation.
		transform.rotation = Quaternion.SlerpUnclamped(m_FinalRotation, m_BounceRotation, m_BounceRotationCurve.Evaluate(m_BounceTimer));
	}

	private void UpdateFall()
	{
		m_FallVar += Time.deltaTime * m_FallDuration;

		// Clamping to 1 makes the position line below land exactly on m_FinalPos, and the landing
		// block runs only once because b_Falling is cleared.
		if (m_FallVar >= 1)
		{
			//We reached the end of the fall
			b_Falling = false;
			m_FallVar = 1f;

			KNEvents.Instance.Raise(new CrateFirstImpact()
			{
				sender = gameObject
			});

			//Start bounce
			b_Bouncing = true;
			m_BounceTimer = 0;
			// The bounce target keeps a 180 degree yaw and adds a random tilt on X and Z of up to
			// plus or minus m_BounceRotMagDeg (10 by default).
			m_BounceRotation = Quaternion.Euler(new Vector3(Random.Range(-m_BounceRotMagDeg, m_BounceRotMagDeg), 180, Random.Range(-m_BounceRotMagDeg, m_BounceRotMagDeg)));

			AudioHelper.PlayAudio(AudioList.Sounds.CUST_BOX_CRASH);
			
			//Create Collision Prefab
			if (m_CollisionParticlePrefab != null)
			{
				Instantiate(m_CollisionParticlePrefab, transform.position, Quaternion.Euler(0, 180f, 0), transform.parent);
			}
			
			if (OnBoxCollide != null)
			{
				OnBoxCollide(transform);
			}
		}

		// Linear step from the start to the final position. With the default start 7 units up,
		// m_FallVar 0.5 puts the crate 3.5 units above its landing spot.
		transform.position = m_StartPos + (m_FinalPos - m_StartPos) * m_FallVar;
		var scale = m_HeightToScale.Evaluate(transform.localPosition.y);

		transform.localScale = new Vector3(scale, scale, scale);
	}

	private bool b_Shaking;
	private float m_ShakeTimer;

	int m_ShakesLeftToBreak = 3;
	public int ShakesLeftToBreak
	{
		get { return m_ShakesLeftToBreak; }
		set { m_ShakesLeftToBreak = value; }
	}

	private void UpdateShake()
	{
		m_ShakeTimer += Time.deltaTime;

		if (m_ShakeTimer >= m_ShakeAmplitude.keys[m_ShakeAmplitude.length - 1].time)
		{
			// Animation is over, optimize
			b_Shaking = false;
		}

		// The Perlin sample minus 0.5 gives a smooth value of about plus or minus 0.5 that changes
		// fast over time. The shake curve scales it into a forward and back offset around the
		// final position.
		transform.position = m_FinalPos + Vector3.forward * m_ShakeAmplitude.Evaluate(m_ShakeTimer) * (Mathf.PerlinNoise(123.456f, Time.time * 22f) - 0.5f); 
	}

	[ContextMenu("StartFall")]
	public void DebugStartFall()
	{
		// Replays the drop between the currently stored start and final points, starting at once.
		StartFall(m_StartPos, m_FinalPos, true);
	}

	public void StartFall(Vector3 startPos, Vector3 finalPos, bool immediate)
	{
		m_StartPos = startPos;
		m_FinalPos = finalPos;
		transform.position = m_StartPos;
		m_FallVar = 0;
		// Passing immediate as false only places the crate at its start, and it waits for
		// SetFalling. Any bounce still running is stopped in both cases.
		b_Falling = immediate;

		b_Bouncing = false;
		m_BounceTimer = 0;
	}

	[ContextMenu("Blitz")]
	public void SelfieBlitz()
	{
		m_BlitzAnimator.SetTrigger("On");
		AudioHelper.PlayAudio(AudioList.Sounds.CUST_SELFIE_TAKEN);
	}

	[ContextMenu("Explode")]
	public void ExplodeDoor()
	{
		// The explosion happens at most once, and later calls do nothing.
		if(b_DoorExploded)
		{
			return;
		}

		b_DoorExploded = true;
		// The door is detached so that its new Rigidbody moves on its own. It is added to
		// m_ToDestroyObjects so it is still removed when the crate is destroyed.
		m_Door.transform.SetParent(null);
		Rigidbody rigidbody = m_Door.AddComponent<Rigidbody>();
		m_ToDestroyObjects.Add(m_Door);
		// The explosion origin is one unit above the crate, with a radius of 3 and an upward
		// modifier of 5, which lifts the door as it flies off.
		rigidbody.AddExplosionForce(m_DoorExplosionForce, transform.position + Vector3.up, 3, 5, ForceMode.Impulse);

		PlayAudioOnCollision collisionSound = m_Door.AddComponent<PlayAudioOnCollision>();
		collisionSound.Initialize(AudioList.Sounds.CUST_DOOR_HIT_GROUND, 0.1f, false);
		
		if (m_DoorExplosionParticle != null)
		{
			Instantiate(m_DoorExplosionParticle, transform.position, Quaternion.Euler(new Vector3(0, 180f, 0)));	
		}
		
		KNEvents.Instance.Raise(new ExplodeDoorEvent()
		{
			sender = gameObject
		});

		AudioHelper.PlayAudio(AudioList.Sounds.CUST_DOOR_FALL);
	}

	[ContextMenu("Shake")]
	public void Shake()
	{
		// An opened crate no longer shakes.
		if(b_DoorExploded)
		{
			return;
		}

		if (m_ShakeParticlePrefab != null)
		{
			Instantiate(m_ShakeParticlePrefab, transform.position, Quaternion.Euler(new Vector3(0, 180f, 0)));
		}

		b_Shaking = true;
		m_ShakeTimer = 0;

		AudioHelper.PlayAudio(AudioList.Sounds.CUST_BOX_SHAKE);
	}

	[ContextMenu("Prepare for wrecking")]
	public void SetReadyForWreckingBall()
	{
		// Make sure the box is falling
		GetComponent<Rigidbody>().isKinematic = false;

		if (IsTallBox)
		{
			var boxCollider = GetComponent<BoxCollider>();
			// The centre height of 1.25 is half of the 2.5 size, so the enlarged collider for a
			// tall box still starts at the crate's pivot.
			boxCollider.center = new Vector3(0, 1.25f, 0);
			boxCollider.size = new Vector3(1.8f, 2.5f, 1.8f);
		}

		StartCoroutine(DelayedWreckingBallReady());
	}
	private IEnumerator DelayedWreckingBallReady()
	{
		// Collisions during this real-time half second are ignored by OnCollisionEnter, so
		// contacts made while the crate settles do not smash it.
		yield return new WaitForPlatypusRealtime(.5f);

		b_ReadyForWreckingBall = true;
		yield return null;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Only the first collision after arming counts. It does not check what was hit.
		if (b_HitByWreckingBall)
		{
			return;
		}

		if (b_ReadyForWreckingBall)
		{
			b_HitByWreckingBall = true;
			AudioHelper.PlayAudio(AudioList.Sounds.CUST_WRECKING_CRASH);
            SwitchToSmashedBox();
		}
	}

    public delegate void CrateDestroyed();

    public CrateDestroyed OnCrateDestroyed;

    [ContextMenu("Switch to smashed")]
    private void SwitchToSmashedBox()
    {
        if (OnCrateDestroyed != null)
        {
            OnCrateDestroyed();
        }
     
		// The smashed copy takes the crate's pose and velocity and gets an extra forward velocity
		// change of 10, so it keeps moving as the intact crate was.
		var smashedBox = Instantiate(m_SmashedBoxPrefab, transform.position, transform.rotation);
		m_ToDestroyObjects.Add(smashedBox);
		var smashedRigidbody = smashedBox.GetComponent<Rigidbody>();

		smashedRigidbody.velocity = GetComponent<Rigidbody>().velocity;
		smashedRigidbody.angularVelocity = GetComponent<Rigidbody>().angularVelocity;
		smashedRigidbody.AddForce(Vector3.forward * 10f, ForceMode.VelocityChange);

		var smashEffect = Instantiate(m_SmashedBoxEffect, smashedBox.transform);
		m_ToDestroyObjects.Add(smashEffect);

        // The crate is deactivated rather than destroyed. The smashed copy and its effect stay
        // until the crate itself is destroyed.
        gameObject.SetActive(false);

		KNEvents.Instance.Raise(new BaseModularCameraController.ShakeCamera()
		{
			duration = 0.5f,
			intensity = 0.3f,
		});
    }

	public class CrateFirstImpact : KNBaseEvent { }
	public class ExplodeDoorEvent : KNBaseEvent { }
}
