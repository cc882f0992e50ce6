/*
 * Server-side screen for the rocket game. It shows and hides a part-description panel through
 * animator triggers, filling it from the rules on the injected scene context, and hides the
 * gifting hint by raising a global event. Start injects that context, so ShowPartDescription
 * depends on Start having run first.
 */
using DG.Tweening;
using Frantics;
using Frantics.UIServer;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Rocket
{
public class RocketServerUI : UIServerGameSpecific, IRocketSceneContextInjector
{
    [SerializeField] Image m_GiftItemPanel;
    [SerializeField] Text m_GiftItemText;

    [SerializeField] SpawnToFreeChildPoint m_AssembleAvatarWidgetSpawn3Players;
    [SerializeField] SpawnToFreeChildPoint m_StartLineAvatarWidgetSpawn3Players;
    [SerializeField] SpawnToFreeChildPoint m_AssembleAvatarWidgetSpawn4Players;
    [SerializeField] SpawnToFreeChildPoint m_StartLineAvatarWidgetSpawn4Players;

    public RocketServerSceneContext Rocket { get; set; }

    [SerializeField] Animator m_PartPanelAnimator;
    [SerializeField] TMP_Text m_PartPanelTitleText, m_PartPanelDescriptionText;
    [SerializeField] Image m_PartPanelPartImage;
    [SerializeField] UI.PlayerColoredImage m_PartPanelHeaderImg;

    protected override void Start()
    {
        base.Start();
        // Rocket is assigned here, after base.Start, and ShowPartDescription reads its rules.
        this.Inject(gameObject);
    }

    public void HidePlayerGifting()
    {
        GalvoNor.KNEvents.Instance.Raise(new UI.UIServerMessageWidget.HideHintEvent());
    }

    public void ShowPartDescription(RocketPartGift partPos, RocketPlayer player)
    {
        m_PartPanelAnimator.SetTrigger("Show");
        // The title is built from the part and its position together, while the description and
        // sprite come from the part definition alone.
        RocketRules.PartDefinition partDef = Rocket.RocketRules.GetDefintionFromPart(partPos.Part);

        m_PartPanelTitleText.SetNapText(Rocket.RocketRules.GetPartGiftName(partPos.Part, partPos.Position));
        m_PartPanelDescriptionText.SetNapText(partDef.Description.NapLocalized());
        m_PartPanelPartImage.SetImageToSpriteFromAtlas(partDef.UISprite);
        m_PartPanelHeaderImg.SetPlayer(player.PlayerData);
    }

    public void HidePartDescription()
    {
        m_PartPanelAnimator.SetTrigger("Hide");
    }
}
}
