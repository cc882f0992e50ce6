/*
 * Writes camera frames to numbered PNG files at a fixed capture rate. Rendering starts on F11, or
 * by itself when Time.frameCount reaches StartFramme. SetupRender then picks a fresh output folder
 * and restarts the frame counter and stopwatch. While IsRendering is set, each Update has Render
 * draw the camera into an offscreen texture of ResWidth by ResHeight, read it back and save it as
 * a file. It stops after AmountOfFrames files unless that value is 0.
 */
using System;
using UnityEngine;
using System.Diagnostics;

namespace Animatic
{
    [RequireComponent(typeof(Camera))]
    public class RealTimeRender : MonoBehaviour
    {
        Camera _camera;
        public Camera i_camera
        {
            get
            {
                if (_camera == null)
                {
                    _camera = GetComponent<Camera>();
                }
                return _camera;
            }
        }

        bool IsRendering = false;

        /// <summary>
        /// Passed to Time.captureFramerate, which moves game time on by exactly 1/FrameRate per
        /// frame however long saving takes; so 30 gives one image per 1/30 s of scene time.
        /// </summary>
        public int FrameRate = 30;
        public int ResWidth = 3840;
        public int ResHeight = 2160;
        public int StartFramme = 0;
        /// <summary>
        /// 0 means keep writing until F11 is pressed again.
        /// </summary>
        public int AmountOfFrames = 0;
        int CurrentFrame = 1;
        public string SavePath = @"C:\Users\renderuser\Desktop\MaxTools\testExport";
        public string RenderName = "New Render";
        string RealRenderName = "fdafasdfasdfds";

        float StartTime;

        Stopwatch StopWatch;

        void Start()
        {
            Time.captureFramerate = FrameRate;
        }

        string ScreenShotName()
        {
            // With CurrentFrame 7 the file is Shot_0007.png, inside the folder that FindRealFolder
            // picked.
            return string.Format("{0}\\Shot_{1:D04}.png", RealRenderName, CurrentFrame);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.F11))
            {
                ToggleRendering();
            }
            if (Time.frameCount == StartFramme)
            {
                ToggleRendering(true);
            }
            Render();
        }

        /// <summary>
        /// Picks the first SavePath\RenderName_i folder that doesn't exist yet. If _1 and _2 exist,
        /// the loop tries _1, _2 and then _3, and creates _3. After 50 tries it logs and creates
        /// the last name it tried.
        /// </summary>
        void FindRealFolder()
        {
            int i = 1;
            RealRenderName = SavePath + "\\" + RenderName + "_" + i;
            while (System.IO.Directory.Exists(RealRenderName))
            {
                RealRenderName = SavePath + "\\" + RenderName + "_" + i;
                i += 1;
                if (i == 50)
                {
                    D.CoreLog("Endless loop");
                    break;
                }
            }
            System.IO.Directory.CreateDirectory(RealRenderName);
        }

        void ToggleRendering(bool Force = false)
        {
            // A forced start still calls SetupRender when rendering is already on, so it opens a
            // new folder and numbering starts again at 1.
            IsRendering = !IsRendering;
            if (Force) IsRendering = true;
            if (IsRendering)
            {
                SetupRender();
            }
        }

        void SetupRender()
        {
            CurrentFrame = 1;
            FindRealFolder();
            if (IsRendering)
            {
                Time.captureFramerate = FrameRate;
            }
            StopWatch = new Stopwatch();
            StopWatch.Start();
        }

        void Render()
        {
            if (!IsRendering) return;

            // A new render texture and readback texture are made for every frame, so a change to
            // ResWidth or ResHeight takes effect on the next saved frame.
            RenderTexture renderTexture = new RenderTexture(ResWidth, ResHeight, 24);
            i_camera.targetTexture = renderTexture;
            Texture2D screenShot = new Texture2D(ResWidth, ResHeight, TextureFormat.RGB24, false);
            screenShot.name = "RealTimeRenderScreenshot";

            i_camera.Render();

            // ReadPixels copies from the active render texture, so the texture must be made active
            // before the read and cleared afterwards.
            RenderTexture.active = renderTexture;
            screenShot.ReadPixels(new Rect(0, 0, ResWidth, ResHeight), 0, 0);

            i_camera.targetTexture = null;
            RenderTexture.active = null;

            // The render texture is destroyed here; screenShot is destroyed after encoding.
            Destroy(renderTexture);

            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);
            string filename = ScreenShotName();

            System.IO.File.WriteAllBytes(filename, bytes);

            if(AmountOfFrames==0)
                D.CoreLog(string.Format("Frame {0} done", CurrentFrame));
            else
                D.CoreLog(string.Format("Fram {0} out of {1}", CurrentFrame, AmountOfFrames));
            CurrentFrame++;

            // Example: with AmountOfFrames 3, frames 1 to 3 are saved. After the third,
            // CurrentFrame is 4, rendering stops and the log reports 3 frames with minutes,
            // seconds and hundredths.
            if(CurrentFrame > AmountOfFrames && AmountOfFrames!=0)
            {
                IsRendering = false;
                TimeSpan ts = StopWatch.Elapsed;
                string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}:{3:00}", " ", ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
                D.CoreLog("The Render of " +(CurrentFrame-1) + " Frames took: "+elapsedTime);
            }
        }
    }
}
