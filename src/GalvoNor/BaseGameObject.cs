using UnityEngine;

namespace GalvoNor
{
	/// <summary>
	/// Base of the game's behaviours: lazily cached components and overridable engine messages.
	/// It declares no Update, FixedUpdate or LateUpdate on purpose: subclasses declare their own
	/// (some as a new virtual), and an empty one here would make every object tick.
	/// </summary>
	public class BaseGameObject : MonoBehaviour
	{
		#region Variables

		private Transform m_CachedTransform;
		private GameObject m_CachedGameObject;
		private Rigidbody m_CachedRigidbody;
		private Collider m_CachedCollider;

		#endregion // Variables

		#region Getters/Setters

		/// <summary>
		/// This object's transform, looked up once.
		/// </summary>
		public Transform cachedTransform
		{
			get
			{
				if (m_CachedTransform == null)
				{
					m_CachedTransform = transform;
				}
				return m_CachedTransform;
			}
		}

		/// <summary>
		/// This object's game object, looked up once.
		/// </summary>
		public GameObject cachedGameObject
		{
			get
			{
				if (m_CachedGameObject == null)
				{
					m_CachedGameObject = gameObject;
				}
				return m_CachedGameObject;
			}
		}

		/// <summary>
		/// The Rigidbody on this object, or null when it has none; looked up again while it is
		/// missing, so one added later is found.
		/// </summary>
		public Rigidbody cachedRigidbody
		{
			get
			{
				if (m_CachedRigidbody == null)
				{
					m_CachedRigidbody = GetComponent<Rigidbody>();
				}
				return m_CachedRigidbody;
			}
		}

		/// <summary>
		/// The first Collider on this object, or null when it has none.
		/// </summary>
		public Collider cachedCollider
		{
			get
			{
				if (m_CachedCollider == null)
				{
					m_CachedCollider = GetComponent<Collider>();
				}
				return m_CachedCollider;
			}
		}

		#endregion // Getters/Setters

		#region Unity

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		#endregion // Unity
	}
}
