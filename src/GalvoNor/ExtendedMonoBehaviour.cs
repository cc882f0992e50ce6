using UnityEngine;

namespace GalvoNor
{
	/// <summary>
	/// A behaviour with overridable engine messages whose hierarchy can be cleaned up (coroutines
	/// and pending invokes stopped) right before it is destroyed. Like BaseGameObject it declares
	/// no Update.
	/// </summary>
	public class ExtendedMonoBehaviour : MonoBehaviour
	{
		#region Static

		/// <summary>
		/// Cleans up every ExtendedMonoBehaviour on the object and its children, active or not: their
		/// coroutines and pending invokes are stopped. Called right before Destroy, because the engine
		/// only removes the object at the end of the frame and a coroutine could otherwise still run
		/// on it until then.
		/// </summary>
		public static void CleanUpExtendedMonoBehaviours(GameObject go)
		{
			if (go == null)
			{
				return;
			}

			ExtendedMonoBehaviour[] behaviours = go.GetComponentsInChildren<ExtendedMonoBehaviour>(true);
			for (int i = 0; i < behaviours.Length; i++)
			{
				behaviours[i].StopAllCoroutines();
				behaviours[i].CancelInvoke();
			}
		}

		#endregion // Static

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

		#endregion // Unity
	}
}
