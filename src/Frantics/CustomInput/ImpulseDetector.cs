using UnityEngine;
using GalvoNor;

namespace Frantics.CustomInput 
{
	/// <summary>
	/// Raised when an impulse is detected; a magnitude of -1 means the device has come to rest.
	/// </summary>
	public class AccelerationImpulseDetector_DetectedImpulse : KNBaseEvent {

		public float accelerationMagnitude;

		public AccelerationImpulseDetector_DetectedImpulse() {}
	}

	/// <summary>
	/// Spots short acceleration spikes from phone motion on the Y axis, using a low-pass filter and
	/// a change-rate check.
	/// </summary>
	public class ImpulseDetector : MonoBehaviour 
	{
		//low pass filter
		public float AccelerationLPFStrength = .1f;
		

		//attributes for detecting an impulse
		public float ImpulseThreshold = 0.1f;
		/// <summary>
		/// Seconds after an impulse during which a smaller trailing spike is taken as part of the
		/// same motion.
		/// </summary>
		public float TrailingImpulseRejectionTimeWindow = .5f;

		float lastAccelMagnitude = 0;
		float lastImpulseTimeStamp = 0;

		bool isImpulseStarted = false;

		//attributes for deciding when an impulse is over
		float timeWithNoMotion = 0;
		public float RestDetectionTime = .2f;
		public float ImpulseDerivativeThreshold = -.02f;
		/// <summary>
		/// Frame-to-frame changes below this value count as no motion.
		/// </summary>
		float restTrendThreshold = .02f;

		float lastImpulseMagnitude = 0;

		// Use this for initialization
		void Start () 
		{
			Input.gyro.enabled = true;
			// About 30 gyro samples per second.
			Input.gyro.updateInterval = .03333333f;
		}
	
		// Update is called once per frame
		void Update () 
		{
			//get the acceleration vector
			Vector3 userAccel = Input.gyro.userAcceleration;//user acc
			
			//user acceleration on Y axis as that is where the impulse appears to affect the most
			float accelerationMagnitude =  lastAccelMagnitude*AccelerationLPFStrength + (1-AccelerationLPFStrength)*userAccel.y;

			// Difference between consecutive filtered samples per frame, not per second, so the
			// thresholds depend on frame rate.
			float rateOfChange = accelerationMagnitude - lastAccelMagnitude;

			// Uses real time, so the window is not affected by Time.timeScale.
			bool isStillTrailingSpike = Time.realtimeSinceStartup - lastImpulseTimeStamp < TrailingImpulseRejectionTimeWindow;

			if(!isStillTrailingSpike)
				lastImpulseMagnitude = 0;

			//if this is somewhere nearing resting, then check for the time the subject has been idle
			if((Mathf.Abs(rateOfChange) < restTrendThreshold) || (Mathf.Abs(accelerationMagnitude) < ImpulseThreshold))
			{
				// Counts down while the reading is nearly still; any real motion resets the
				// countdown to RestDetectionTime.
				timeWithNoMotion -= Time.deltaTime;
			}
			else
			{
				timeWithNoMotion = RestDetectionTime;
			}

			// After RestDetectionTime seconds of stillness a rest event (-1) is raised, and the
			// countdown restarts, so rest events repeat while the phone stays idle.
			if(timeWithNoMotion < 0)
			{
				//if the subject has been idle for long enough, then that's an impulse
				CreateImpulse(-1f);//-1 also means that the subject has come to rest, rather than he has started any motion
				timeWithNoMotion = RestDetectionTime;
			}
			else
			{
				if(!isImpulseStarted)
				{
					//check if there is a fall in acceleration
					if(rateOfChange < ImpulseDerivativeThreshold && lastAccelMagnitude > ImpulseThreshold)
					{
						//check if this is not a little disturbance in a track that has just ended
						if(!(lastAccelMagnitude < 0.5f * lastImpulseMagnitude))
						{
							lastImpulseTimeStamp = Time.realtimeSinceStartup;

							CreateImpulse(lastAccelMagnitude);
							lastImpulseMagnitude = lastAccelMagnitude;
							isImpulseStarted = true;
						}
					}
				}
				else
				{
					//if the impulse is done, then allow checking for new impulses
					if( lastAccelMagnitude<ImpulseThreshold)
					{
						isImpulseStarted = false;
					}
				}
			}
			lastAccelMagnitude = accelerationMagnitude;		
		}

		void CreateImpulse(float impulseAmplitude)
		{
			KNEvents.Instance.Raise(new AccelerationImpulseDetector_DetectedImpulse(){accelerationMagnitude = impulseAmplitude});
		}
    }
}
