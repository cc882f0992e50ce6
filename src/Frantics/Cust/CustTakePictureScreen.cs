/*
 * When shown, this camera screen starts the avatar widget's webcam and the first-run sound
 * overlay. A tap grabs a webcam frame and shows it on the widget. It then plays the shutter sound
 * and a delayed scanning sound and hands the picture to the screen manager, which holds the next
 * screen for at least the minimum delay.
 */
using GalvoNor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Cust
{
    public class CustTakePictureScreen : MonoBehaviour, ICustClientScreen
    {
        [SerializeField]
        private bool m_IsNavigatable;

        [SerializeField]
        private Button m_TakePictureButton;
        [SerializeField]
        private RectTransform m_FeedbackMarker;
        [SerializeField]
        private TMP_Text m_StateText;
        /// <summary>
        /// Passed to PhotoTaken, so by default the analyze or confirm screen appears no sooner than
        /// 2.1 s after the tap.
        /// </summary>
        [SerializeField]
        private float m_MinTakePhotoDelay = 2.1f;
        [SerializeField]
        private float m_DelayBeforeScanningSound = 0.7f;//We don't wanna hear full sound
        [SerializeField]
        private bool m_ShowAvatarWidget;
        [SerializeField]
        private RectTransform m_WidgetPosition;

        public int ScreenIdx { get; set; }

        public CustScreenManager ScreenManager {get; set;}

        public bool IsNavigatable { get { return m_IsNavigatable; } }

        public bool ShowAvatarWidget
        {
            get { return m_ShowAvatarWidget; }
        }

        public RectTransform WidgetPosition
        {
            get { return m_WidgetPosition; }
        }

        private void Awake()
        {
            // Starts hidden; it is shown only after a picture is taken.
            m_StateText.gameObject.SetActive(false);
        }

        public void EnableScreen(bool enable)
        {
            this.gameObject.SetActive(enable);
            if (enable)
            {
                ScreenManager.AvatarWidget.UpdateRingAvatar(-1);
                ScreenManager.AvatarWidget.EnableWebCam(true);

                m_TakePictureButton.gameObject.SetActive(true);
                m_StateText.SetNapText(string.Empty);

                // The manager shows this overlay only the first time; dismissing it leads on to
                // the camera check.
                ScreenManager.ShowTurnUpSoundOverlay();
            }
        }

        public void ClickedTakePictureButton()
        {
            TakePicture();
        }

        private void TakePicture()
        {
            Texture2D picture;
            // Without a webcam the tap does nothing and the button stays up. The
            // camera-unavailable overlay is the other path to a photo.
            if (ScreenManager.AvatarWidget.IsWebCamAvailable())
            {
                picture = ScreenManager.AvatarWidget.GetWebCamPicture();
            } else
            {
                return;
            }
            ScreenManager.AvatarWidget.TakePhoto(picture, true);

            // Shutter sound now; the scanning sound starts 0.7 s later by default.
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_CAMERACLICK);
            this.StartDelayedAction(() =>
            {
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_FACE_SCANNING);
            }, m_DelayBeforeScanningSound);


            // The button is hidden so a second tap can't take another photo while the analyzing
            // text shows.
            m_TakePictureButton.gameObject.SetActive(false);
            m_FeedbackMarker.gameObject.SetActive(false);
            m_StateText.gameObject.SetActive(true);
            m_StateText.SetNapText("CUST_C_Analyzing".NapLocalized());

            ScreenManager.PhotoTaken(picture, m_MinTakePhotoDelay);
        }

        private Texture2D GetDummyPicture()
        {
            Texture2D photo = Resources.Load<Texture2D>("DummyPics/Avatar_Default_Selfie");
            return PictureHelper.MakePicture(photo, 0, false);
        }
    }
}
