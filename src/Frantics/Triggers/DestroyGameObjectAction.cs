/*
 * When fired, destroys the object that entered the trigger if destroyTriggeringObject is set, then
 * each listed object. Every object gets the ExtendedMonoBehaviour clean-up before it is handed to
 * Destroy.
 */
using GalvoNor;

using UnityEngine;

namespace Frantics.Triggers
{
	public class DestroyGameObjectAction : BaseAction
	{
		
		#region Public
		
		public static string path { get { return "Basic/"; } }
		
		[Header("'Destroy Game Object' Specific Settings")]
		public bool destroyTriggeringObject					= false;
		public GameObject[] destroyGameObjects				= null;
		
		#endregion Public
		
		
		
		
		
		
		#region Events
		
		protected override void PerformAction(Collider other)
		{
			base.PerformAction(other);
			
			if (destroyTriggeringObject)
			{
				ExtendedMonoBehaviour.CleanUpExtendedMonoBehaviours(other.gameObject);
				Destroy(other.gameObject);
			}
			
			for (int i = 0; i < destroyGameObjects.Length; i++)
			{
				// Empty slots, and objects already destroyed, compare equal to null in Unity and
				// are skipped.
				if (destroyGameObjects[i] != null)
				{
					ExtendedMonoBehaviour.CleanUpExtendedMonoBehaviours(destroyGameObjects[i]);
					Destroy(destroyGameObjects[i]);
				}
			}
		}
		
		#endregion Events
		
		
		
		
		
	}
}
