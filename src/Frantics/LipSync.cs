using System.Collections.Generic;
using DG.Tweening;
using GalvoNor;
using UnityEngine;

namespace Frantics
{
	/// <summary>
	/// Drives a SALSA mouth on the head mesh, copies its blend shapes to the body mesh, and scales
	/// the SALSA triggers over time by how loud each section of the current voice clip is.
	/// </summary>
	public class LipSync : BaseGameObject
	{
		[SerializeField]
		private LipSyncRules m_LipSyncRules;
		[SerializeField]
		private SkinnedMeshRenderer m_HeadMeshRenderer;
		[SerializeField]
		private SkinnedMeshRenderer m_BodyMeshRenderer;
		[SerializeField]
		private List<int> m_HeadBodyShapesMatching;
		private LipSyncRules m_LipSyncRulesRuntime;
		private CrazyMinnow.SALSA.Salsa3D m_Salsa;
		private float[] m_Samples;
		private float m_VOTime;
		private const float GOOD_VOLUME = 0.149f; //Define a "good" value for total (lipsync rule) volumes.
		private const float SILENCE_VOLUME = 0.001f; //What's the max max-volume for us to consider this silence?
		private const float BREAK_SILENCE_VOLUME = 0.05f; //What's the max max-volume for us to consider this a period of silence?
		private const int MINIMUM_SILENCE_SAMPLES = 50; //How many samples must be beneath the silence threshold to end silence measurement?

		private const int LIPSYNC_ADJUST_LEN = 1000;
		private int m_LipsyncAdjustsIndex; //What index of lipsync adjust are we on?
		private int m_LipsyncAdjustsMax; //How many adjusts will we have to make? Maximum.
		private struct LipsyncVolumeAdjust
		{
			public float Time; //Time to adjust the volume targets (and shapekey cap), relative to VO duration.
			public float Volume; //Target volume.
		}
		/// <summary>
		/// Fixed size; AnalyzeSource stops splitting before the last slot so the closing entry
		/// always fits.
		/// </summary>
		private LipsyncVolumeAdjust[] m_LipsyncAdjusts = new LipsyncVolumeAdjust[LIPSYNC_ADJUST_LEN]; //List of lipsync adjustments, set when we start playing VO, change volume to the volume at the time.

		protected override void Awake()
		{
			base.Awake();
			m_Samples = new float[10000];
			// Per-instance copy so the scaled triggers never write back into the shared rules
			// asset.
			m_LipSyncRulesRuntime = Instantiate(m_LipSyncRules);
			m_LipSyncRules.OnChanged += SetRulesData;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_LipSyncRules.OnChanged -= SetRulesData;
			Destroy(m_LipSyncRulesRuntime);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// SALSA is added on enable and destroyed on disable, so every call that touches it
			// first checks it for null.
			m_Salsa = gameObject.AddComponent<CrazyMinnow.SALSA.Salsa3D>();
			m_Salsa.skinnedMeshRenderer = m_HeadMeshRenderer;
			m_Salsa.AutoLinkMouth();

			var audioSrc = gameObject.GetComponent<AudioSource>();
			// Turned off, presumably so this component's own AudioSource does not play; the clip
			// to follow is handed in through LipSyncAudioSource.
			if (audioSrc != null)
				audioSrc.enabled = false;

			SetRulesData();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			Destroy(m_Salsa);
			m_Salsa = null;
		}

		private void LateUpdate()
		{
			// Copies after SALSA has set the head weights this frame, so the body follows the head
			// without lagging a frame.
			for (int i = 0; i < m_HeadBodyShapesMatching.Count; i++)
			{
				float weight = m_HeadMeshRenderer.GetBlendShapeWeight(m_HeadBodyShapesMatching[i]);
				m_BodyMeshRenderer.SetBlendShapeWeight(i, weight);
			}

			m_VOTime += Time.deltaTime;
			AdjustRules (m_VOTime);
		}

		private void SetRulesData()
		{
			if (m_Salsa == null)
			{
				return;
			}

			m_Salsa.saySmallTrigger = m_LipSyncRules.saySmallTrigger;
			m_Salsa.sayMediumTrigger = m_LipSyncRules.sayMediumTrigger;
			m_Salsa.sayLargeTrigger = m_LipSyncRules.sayLargeTrigger;
			m_Salsa.audioUpdateDelay = m_LipSyncRules.audioUpdateDelay;
			m_Salsa.blendSpeed = m_LipSyncRules.blendSpeed;
			m_Salsa.rangeOfMotion = m_LipSyncRules.rangeOfMotion;
		}

		public void LipSyncAudioSource(AudioSource src)
		{
			if (m_Salsa == null)
			{
				return;
			}

			AnalyzeSource (src); //Gain a set of clip adjustment values.

			m_VOTime = 0;
			m_Salsa.rangeOfMotion = m_LipSyncRules.rangeOfMotion;

			AdjustRules (m_VOTime); //Adjust the volume if needed.

			m_Salsa.audioSrc = src;
		}

		[ContextMenu("Stop")]
		public void Stop()
		{
			if (m_Salsa == null)
			{
				return;
			}

			m_Salsa.Stop();
			m_Salsa.audioSrc = null;
			m_Salsa.audioClip = null;
			m_LipsyncAdjustsMax = 0; //End the specific audio sequence.
			m_Salsa.rangeOfMotion = 0;
		}

		private void AdjustRules(float voTime)
		{
			if (m_Salsa == null)
				return; //We are not VO. We do not need this code.

			// Entries are in time order, so only the next one needs checking; at most one entry is
			// applied per frame.
			if (m_LipsyncAdjustsIndex >= m_LipsyncAdjustsMax || m_LipsyncAdjusts [m_LipsyncAdjustsIndex].Time > m_VOTime)
				return; //We're done with our adjustments.

			float volume = m_LipsyncAdjusts [m_LipsyncAdjustsIndex].Volume;
			D.FoxLog ("Changing VO lipsync volume " + volume, null);

			// Each trigger is scaled by volume / GOOD_VOLUME, so a quiet section gets lower
			// triggers and the mouth still opens. With the clamp the factor stays between
			// 0.08/0.149 ≈ 0.54 and 1; a section at 0.1 gives 0.1/0.149 ≈ 0.67 times the asset
			// triggers.
			volume = Mathf.Clamp (volume, 0.08f, GOOD_VOLUME); //We don't want volume to fall too far below the good volume - it will just be silent if we do.

			m_LipSyncRulesRuntime.saySmallTrigger = Mathf.Clamp01(volume / GOOD_VOLUME) * m_LipSyncRules.saySmallTrigger;
			m_LipSyncRulesRuntime.sayMediumTrigger = Mathf.Clamp01 (volume / GOOD_VOLUME) * m_LipSyncRules.sayMediumTrigger;
			m_LipSyncRulesRuntime.sayLargeTrigger = Mathf.Clamp01 (volume / GOOD_VOLUME) * m_LipSyncRules.sayLargeTrigger;

			m_Salsa.saySmallTrigger = m_LipSyncRulesRuntime.saySmallTrigger;
			m_Salsa.sayMediumTrigger = m_LipSyncRulesRuntime.sayMediumTrigger;
			m_Salsa.sayLargeTrigger = m_LipSyncRulesRuntime.sayLargeTrigger;
			m_LipsyncAdjustsIndex++; //Queue up the next adjustment.
		}

		private void AnalyzeSource(AudioSource src)
		{
			m_LipsyncAdjustsIndex = 0; //Set back to 0.
			m_LipsyncAdjustsMax = 0; //Set this to 0 to inform AdjustRules to skip it for now.

			// With no source there is one entry at full volume, which puts the asset triggers back
			// on the next AdjustRules call.
			if (src == null) {
				m_LipsyncAdjustsMax = 1;
				m_LipsyncAdjusts [0].Time = 0;
				m_LipsyncAdjusts [0].Volume = GOOD_VOLUME;
				return; //Force last adjustment on next frame.
			}

			AudioClip clip = src.clip; //Assume that the clip is extant and able to be retrieved by the Clip getter later.
			// GetData fills interleaved samples, so the buffer needs samples × channels floats. A
			// 2 s stereo clip at 44100 Hz needs 176400.
			long totalSamples = (long)clip.samples * (long)clip.channels;

			if (totalSamples > m_Samples.Length)
				m_Samples = new float[(int)totalSamples];

			if (!clip.GetData (m_Samples, 0)) { //Better to do it now!
				m_LipsyncAdjustsIndex = 0;
				m_LipsyncAdjustsMax = 1;
				m_LipsyncAdjusts [0].Time = 0;
				m_LipsyncAdjusts [0].Volume = GOOD_VOLUME;
				return;
			}

			// Indexes count interleaved samples, so the rate is frequency times channels to turn
			// an index into seconds.
			float sampleRate = (float)clip.frequency * clip.channels;
			float sampleSum = 0;
			float sampleTotal = 0;
			float curSample = 0;
			float silenceLength = 0;
			long lastEndSilence = 0;
			for (long i = 0; i < totalSamples; i++) {
				if (m_LipsyncAdjustsIndex > LIPSYNC_ADJUST_LEN - 2)
					break; //Do not overflow the adjustment list.

				curSample = Mathf.Abs(m_Samples [i]); //Gain max volume.
				if (curSample < SILENCE_VOLUME) {
					silenceLength++;
					continue;
				}

				// A quiet sample that comes just after silence still counts toward the average but
				// does not end the silence run.
				if (silenceLength > 0 && curSample < BREAK_SILENCE_VOLUME) {
					sampleTotal++;
					sampleSum += curSample;
					continue; //This is a bad sample - do not break the silence, and do not mark this as good sample length. Skip it.
				}

				sampleTotal++;
				sampleSum += curSample;

				// Only a gap longer than MINIMUM_SILENCE_SAMPLES closes a section. That section's
				// entry starts where the last one ended and holds the mean absolute level of every
				// counted sample since then.
				if (silenceLength > MINIMUM_SILENCE_SAMPLES) {
					float startTime = lastEndSilence / sampleRate;
					float volume = sampleSum / sampleTotal;

					m_LipsyncAdjusts[m_LipsyncAdjustsIndex].Time = startTime;
					m_LipsyncAdjusts[m_LipsyncAdjustsIndex].Volume = volume;
					m_LipsyncAdjustsIndex++; //Queue up the next adjustment.

					lastEndSilence = i;
					sampleTotal = 0;
					sampleSum = 0;
				}

				silenceLength = 0; //Reset silence.
			}
			// The tail after the last gap becomes the final entry. If nothing was counted, 0/0
			// gives NaN here.
			float newStartTime = lastEndSilence / sampleRate;
			float newVolume = sampleSum / sampleTotal;

			m_LipsyncAdjusts [m_LipsyncAdjustsIndex].Time = newStartTime;
			m_LipsyncAdjusts [m_LipsyncAdjustsIndex].Volume = newVolume;
			m_LipsyncAdjustsIndex++;

			// Max stays at 0 until this line, so AdjustRules ignores the entries while they are
			// being written.
			m_LipsyncAdjustsMax = m_LipsyncAdjustsIndex; //"Enable" the lip syncing.
			m_LipsyncAdjustsIndex = 0; //Set back to 0 - reset for next round.
		}
	}
}
