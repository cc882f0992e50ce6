/*
 * Logs each gyro data update event while the component is alive, subscribing in Start and
 * unsubscribing in OnDestroy so the listener never outlives its object.
 */
using UnityEngine;
using static D;

using GalvoNor;

namespace Frantics
{
	public class GenericGyroListenerDebug : MonoBehaviour
	{
		void Start() {
			//Register for events
			KNEvents.Instance.AddListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdate);
		}

		void OnDestroy()
		{
			//Unregister from events
			KNEvents.Instance.RemoveListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdate);
		}
		
		void OnGyroUpdate(GenericGyroEvents.GyroDataUpdated e)
		{
			CoreLog.Invoke("New gyroData: " + e.gyroAxis, null);
		}
	}
}
