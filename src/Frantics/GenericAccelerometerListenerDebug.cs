/*
 * Logs every accelerometer update. It subscribes in Start and unsubscribes in OnDestroy, so the
 * bus keeps no handler for a destroyed object.
 */
using UnityEngine;

namespace Frantics
{
    public class GenericAccelerometerListenerDebug : MonoBehaviour
    {
        void Start()
        {
            GalvoNor.KNEvents.Instance.AddListener<GenericAccelerometerEvents.AccelDataUpdated>(OnAccelDataUpdated);
        }
 
        void OnDestroy()
        {
            GalvoNor.KNEvents.Instance.RemoveListener<GenericAccelerometerEvents.AccelDataUpdated>(OnAccelDataUpdated);
        }

        private void OnAccelDataUpdated(GenericAccelerometerEvents.AccelDataUpdated e)
        {
            D.CoreLog("New AccelData: " + e.accelAxis.ToString());
        }
    }
}
