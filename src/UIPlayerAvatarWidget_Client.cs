/*
 * Displays one player's photo, animal badge and player colour, and wraps a webcam widget used to
 * capture that photo. While enabled, it listens for player data updates and reapplies any update
 * whose Guid matches the stored one; setting Player applies the data directly. The photo helpers
 * place a texture in the picture and can optionally trigger the scan and flash animations.
 */
using UnityEngine; 
using GalvoNor;
using UnityEngine.UI;
using Frantics;
using Frantics.Wrapper;
using Frantics.Core;
using Frantics.Avatars;

public class UIPlayerAvatarWidget_Client : BaseGameObject
{
    [SerializeField]
    WebCamWidget m_WebCamWidget;
    [SerializeField]
    Animator m_ScanLine;
    [SerializeField]
    Animator m_Flashes;
    [SerializeField, Header("Player Photo")]
    RawImage m_Picture;
    [SerializeField, Header("Animal")]
    Image m_AnimalImage;
    [SerializeField]
    Image m_AnimalAIImage;
    [SerializeField, Header("Colorized")]
    Image[] m_ImagesToTint;

    string m_PlayerGuid;
    PlayerData m_Player;
    public PlayerData Player
    {
        get { return m_Player; }
        // The setter goes through UpdatePlayer, so assigning a player also refreshes the visuals.
        set { UpdatePlayer(value); }
    }


    protected override void OnEnable()
    {
        base.OnEnable();
        
        // The effect animators are hidden each time the widget is enabled; TakePhoto turns them
        // back on.
        if (m_ScanLine)
            m_ScanLine.gameObject.SetActive(false);

        if (m_Flashes)
            m_Flashes.gameObject.SetActive(false);

        KNEvents.Instance.AddListener<OnPlayerDataUpdated>(OnPlayerDataUpdated);
        // Reapplies a player assigned earlier, because updates raised while the widget was
        // disabled were not received.
        if (m_Player)
            UpdatePlayer(m_Player);        
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        KNEvents.Instance.RemoveListener<OnPlayerDataUpdated>(OnPlayerDataUpdated);
    }

    void OnPlayerDataUpdated(OnPlayerDataUpdated e)
    {
        // Only updates with a non-empty Guid and non-null data that match the last assigned player
        // are applied.
        if (string.IsNullOrEmpty(e.Guid) == false && e.Data != null && m_PlayerGuid == e.Guid)
        {
            UpdatePlayer(e.Data);
        }
    }
    private void UpdatePlayer(PlayerData playerData)
    {
        m_Player = playerData;
        // A null player clears m_Player but keeps the old Guid, so later updates for that Guid
        // still apply.
        if (m_Player != null)
        {
            m_PlayerGuid = playerData.Guid;

            if(m_AnimalImage != null)
            {
                m_AnimalImage.enabled = !m_Player.IsAI;
            }

            if(m_AnimalAIImage != null)
            {
                m_AnimalAIImage.enabled = m_Player.IsAI;
            }

            // The player's photo is copied only into an empty RawImage, so a photo set through
            // SetPhoto or TakePhoto is not overwritten.
            if(!m_Picture.texture)
            {
                m_Picture.texture = m_Player.AvatarPhoto;
            }

            // AI players get the sticker sprite on the AI image; other players get the ring sprite
            // on the animal image.
            if(m_Player.IsAI)
            {
                if (m_Player.Avatar && m_AnimalAIImage != null)
                {
                    AtlasLoader.SetImageToSpriteFromAtlas(m_AnimalAIImage, m_Player.Avatar.TextMessageAnimalSticker);
                }
            }
            else
            {
                if (m_Player.Avatar && m_AnimalImage != null)
                {
                    AtlasLoader.SetImageToSpriteFromAtlas(m_AnimalImage, m_Player.Avatar.AvatarRingSprite);
                }
            }

            for (int i = 0; i < m_ImagesToTint.Length; ++i)
            {
                m_ImagesToTint[i].color = m_Player.UIColor;
            }
        }
    }

    public Texture2D GetWebCamPicture()
    {
        return PictureHelper.MakePicture(m_WebCamWidget.GetTexture2D(), m_WebCamWidget.GetPictureRotation(), true);
    }

    public bool IsWebCamAvailable()
    {
        return m_WebCamWidget.IsWebCamSupported() && m_WebCamWidget.IsWebCamRunning();
    }

    public void EnableWebCam(bool enable)
    {
        m_WebCamWidget.gameObject.SetActive(enable);
    }

    public void TakePhoto(Texture2D photoTex, bool showEffects = true)
    {
        D.CoreLog("TakePhoto", null);

        SetPhoto(photoTex);
        m_WebCamWidget.gameObject.SetActive(false);

        // When showEffects is true, the scan and flash animators are switched on and triggered.
        if (showEffects)
        {
            m_ScanLine.gameObject.SetActive(true);
            m_ScanLine.SetTrigger("Scan");
            m_Flashes.gameObject.SetActive(true);
            m_Flashes.SetTrigger("Flash");
        }
    }

    public void SetPhoto(Texture2D photoTex)
    {
        m_Picture.texture = photoTex;        
    }

    public void UpdateRingAvatar(int avatarId)
    {
        if (!m_AnimalImage)
            return;

        // -1 hides the ring image; an id with no matching avatar leaves the image unchanged.
        if (avatarId == -1)
        {
            m_AnimalImage.gameObject.SetActive(false);
            return;
        }

        var avatar = AvatarDistributor.Instance.GetAvatarFromId(avatarId);

        if (avatar != null)
        {
            m_AnimalImage.gameObject.SetActive(true);
            AtlasLoader.SetImageToSpriteFromAtlas(m_AnimalImage, avatar.AvatarRingSprite);
        }
    }
}
