// Stand-in for the post-processing stack v1 models (UnityEngine.PostProcessing): PostProcessingModel, DepthOfFieldModel, AmbientOcclusionModel,
// ScreenSpaceReflectionModel; holders of their switches and settings, nothing is rendered.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public abstract class PostProcessingModel
    {
        [SerializeField]
        private bool m_Enabled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                if (value)
                {
                    OnValidate();
                }
            }
        }

        public abstract void Reset();

        public virtual void OnValidate()
        {
        }
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel
    {
        public enum KernelSize
        {
            Small,
            Medium,
            Large,
            VeryLarge
        }

        [Serializable]
        public struct Settings
        {
            public float focusDistance;
            public float aperture;
            public float focalLength;
            public bool useCameraFov;
            public KernelSize kernelSize;

            public static Settings defaultSettings
            {
                get
                {
                    return new Settings
                    {
                        focusDistance = 10f,
                        aperture = 5.6f,
                        focalLength = 50f,
                        useCameraFov = false,
                        kernelSize = KernelSize.Medium
                    };
                }
            }
        }

        [SerializeField]
        private Settings m_Settings = Settings.defaultSettings;

        public Settings settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }

        public override void Reset()
        {
            m_Settings = Settings.defaultSettings;
        }
    }

    [Serializable]
    public class AmbientOcclusionModel : PostProcessingModel
    {
        /// <summary>
        /// This stub's empty body and lack of settings differ from the post-processing stack, where
        /// Reset restores the ambient occlusion default settings.
        /// </summary>
        public override void Reset()
        {
        }
    }

    [Serializable]
    public class ScreenSpaceReflectionModel : PostProcessingModel
    {
        /// <summary>
        /// This stub's empty body and lack of settings differ from the post-processing stack, where
        /// Reset restores the screen-space reflection default settings.
        /// </summary>
        public override void Reset()
        {
        }
    }
}
