/*
 * Wraps the VideoPlayer on the same GameObject. Awake sets frame handling and, on Windows, routes
 * Direct audio through an added AudioSource; Update polls isPlaying and raises
 * OnVideoPlaybackChanged only on transitions. Pause and stop calls record whether playback should
 * come back after backgrounding, and SetBackgrounded combines that with the loop and finished
 * state. The focus and pause callbacks feed it only when RespondToDefaultBackgroudEvents is set.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.Video;

namespace LansaRex.Video
{
    [RequireComponent(typeof(UnityEngine.Video.VideoPlayer))]
    public class NNVideoPlayerController : GalvoNor.BaseGameObject
    {
        public delegate void OnVideoPlaybackChangedEvent(NNVideoPlayerController ctrl, bool playing);

        private UnityEngine.Video.VideoPlayer player;
        public bool RespondToDefaultBackgroudEvents;
        /// <summary>
        /// Set when loopPointReached fires and cleared only by ResetVideo.
        /// </summary>
        private bool videoFinishedAtLeastOnce;
        /// <summary>
        /// Set when PauseVideo pauses a playing video and cleared by StopVideo; SetBackgrounded
        /// resumes only when it is true.
        /// </summary>
        private bool videoPlayingBeforePause;

        public bool PauseVideoOnApplicationPause = true;
        public bool ResumeVideoOnApplicationUnpause = true;
        public OnVideoPlaybackChangedEvent OnVideoPlaybackChanged;
        /// <summary>
        /// Last playback state reported, compared each frame with VideoPlayer.isPlaying to detect
        /// edges.
        /// </summary>
        private bool m_IsPlaying;

        protected override void Awake()
        {
            base.Awake();
                VideoPlayer.loopPointReached += OnVideoFinished;
            // waitForFirstFrame delays the start until the first frame is ready, and skipOnDrop
            // lets the player drop frames to keep up with time.
            VideoPlayer.waitForFirstFrame = true;
            VideoPlayer.skipOnDrop = true;
            // Only Direct output in the Windows player or editor is switched; track 0 then plays
            // through the added AudioSource, which SetAudioVolume adjusts.
            if(VideoPlayer.audioOutputMode == VideoAudioOutputMode.Direct)
            {
                if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    AudioSource asource = gameObject.AddComponent<AudioSource>();
                    VideoPlayer.SetTargetAudioSource(0, asource);
                    VideoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
                }
            }
        }

        /// <summary>
        /// In Direct mode the given track is set only if the platform supports direct volume; in
        /// AudioSource mode the track argument is ignored and track 0's source is used.
        /// </summary>
        public void SetAudioVolume(ushort track, float volume)
        {
            if(VideoPlayer.audioOutputMode == VideoAudioOutputMode.Direct)
            {
                if(VideoPlayer.canSetDirectAudioVolume)
                {
                    VideoPlayer.SetDirectAudioVolume(track, volume);
                }
            }
            else if(VideoPlayer.audioOutputMode == VideoAudioOutputMode.AudioSource)
            {
                AudioSource asource = VideoPlayer.GetTargetAudioSource(0);
                if (asource != null)
                {
                    asource.volume = volume;
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (VideoPlayer != null)
            {
                VideoPlayer.loopPointReached -= OnVideoFinished;

                // A final poll, so a transition seen at teardown is still reported to listeners.
                CheckIfPlayingChangedAndNotify();
            }
        }

        // Update is called once per frame
        protected virtual void Update()
        {
            CheckIfPlayingChangedAndNotify();
        }

        private void CheckIfPlayingChangedAndNotify()
        {
            // Example: m_IsPlaying is false and the player starts, so one true notification is
            // sent; later frames send nothing while it keeps playing.
            if (!m_IsPlaying && VideoPlayer.isPlaying)
            {
                m_IsPlaying = true;
                NotifyPlaybackChange(m_IsPlaying);
            }
            else if (m_IsPlaying && !VideoPlayer.isPlaying)
            {
                m_IsPlaying = false;
                NotifyPlaybackChange(m_IsPlaying);
            }
        }

        #region Events
        private void NotifyPlaybackChange(bool playing)
        {
            if (OnVideoPlaybackChanged != null)
                OnVideoPlaybackChanged(this, playing);
        }

        private void OnVideoFinished(UnityEngine.Video.VideoPlayer source)
        {
            videoFinishedAtLeastOnce = true;
        }
        #endregion

        #region Shared VideoPlayer
        public UnityEngine.Video.VideoPlayer VideoPlayer
        {
            get
            {
                if (player == null)
                {
                    player = GetComponent<UnityEngine.Video.VideoPlayer>();
                }
                return player;
            }
        }
        #endregion
        #region VideoPlayerController Methods
        public void ResetVideo()
        {
            // Rewinds to frame 0 and clears the finished flag, so a non-looping video can again be
            // resumed after backgrounding.
            VideoPlayer.frame = 0;
            videoFinishedAtLeastOnce = false;
        }

        public void ResumeVideo()
        {
            if (!VideoPlayer.isPlaying)
            {
                D.Log("Resuming video!");
                VideoPlayer.Play();
            }
        }

        public void StopVideo()
        {
            if (VideoPlayer.isPlaying)
            {
                VideoPlayer.Stop();
                videoPlayingBeforePause = false;//stopped so no resume
            }
        }
        public void PauseVideo()
        {
            if (VideoPlayer.isPlaying)
            {
                D.Log("Pausing video!");
                VideoPlayer.Pause();
                videoPlayingBeforePause = true;//resume only if playing again true
            }
        }
        #endregion

        #region GameObject Lifecycle Methods

        public void SetBackgrounded(bool paused)
        {
            // Pausing needs PauseVideoOnApplicationPause; resuming needs the resume flag and a
            // prior PauseVideo. Example: a non-looping video that reached its end is not
            // restarted.
            if (paused && VideoPlayer.isPlaying && PauseVideoOnApplicationPause)
            {
                PauseVideo();
            }
            else if (!paused && !VideoPlayer.isPlaying && ResumeVideoOnApplicationUnpause && videoPlayingBeforePause)
            {
                if (VideoPlayer.isLooping || !videoFinishedAtLeastOnce)
                {
                    ResumeVideo();
                }
            }
        }

        protected void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus counts as backgrounded. Repeated calls from both callbacks have no
            // extra effect because of the isPlaying checks.
            if (RespondToDefaultBackgroudEvents)
                SetBackgrounded(!hasFocus);
        }

        protected void OnApplicationPause(bool pauseStatus)
        {
            if (RespondToDefaultBackgroudEvents)
                SetBackgrounded(pauseStatus);
        }


        #endregion                
    }
}
