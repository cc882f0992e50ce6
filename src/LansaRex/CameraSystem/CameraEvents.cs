/*
 * Declares the camera event message types, each a KNBaseEvent subclass carrying the data its
 * handlers need: objects to track or follow, shake intensity and duration, and point-of-interest
 * variables.
 */
using GalvoNor;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class CameraEvents
    {
        public class TrackGameObject : KNBaseEvent
        {
            public GameObject ObjectToTrack;
        }

        public class FollowSingleGameObject : KNBaseEvent
        {
            public Transform ObjectToTrack;
            public Vector3 LookAtOffset;
        }

        public class StopFollowSingleGameObject : KNBaseEvent
        {
            /// <summary>
            /// Defaults to true when the sender leaves it unset.
            /// </summary>
            public bool Instant = true;
        }

        public class UntrackGameObject : KNBaseEvent
        {
            public GameObject ObjectToTrack;
        }

        public class TrackingCameraCreated : KNBaseEvent
        {
            public GameObject GameObject;
        }

        public class CameraShake : KNBaseEvent
        {
            public float Intensity;
            public float Duration;
        }

        public class PointOfInterestEvent : KNBaseEvent
        {
            public GenericTrackingCamera.PointOfInterestVars poiVars;
        }
        public class StopPointOfInterestEvent : KNBaseEvent
        {
        }
    }
}
