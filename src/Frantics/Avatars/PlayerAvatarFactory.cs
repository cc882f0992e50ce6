/*
 * Builds player avatar views from per-player network data as a scene-wide singleton, and hands out
 * avatar props. The first instance to wake registers itself as Instance and creates its own prop
 * factory as a child. Any later instance destroys its own game object. InstantiatePlayerAvatar
 * looks up the player's data, picks either the protobody prefab or the avatar's own prefab, and
 * can strip its physics components. For non-protobody avatars it then attaches a customizer
 * through AddCustomizerToGameObjectAndInitialise and writes the resulting options back into the
 * player data, so later calls reuse them.
 */
using UnityEngine;
using System.Linq;

namespace Frantics.Avatars
{
    public class PlayerAvatarFactory : GalvoNor.BaseGameObject
    {
        /// <summary>
        /// Set by the first Awake and read through Instance; it stays null until some instance has
        /// woken.
        /// </summary>
        private static PlayerAvatarFactory s_Instance = null;

        [SerializeField]
        private AvatarPrefabList m_AvatarPrefabList;
        [SerializeField]
        private AvatarPropFactory m_PropFactoryPrefab;

        /// <summary>
        /// Runtime copy of m_PropFactoryPrefab, created in Awake and parented under this object;
        /// GetPropFactory, GetPropChance and InstantiateProp all read it, so they need Awake to
        /// have run first.
        /// </summary>
        private AvatarPropFactory m_PropFactory;

        [SerializeField]
        private PlayerAvatarView m_ProtobodyPrefab;
        [SerializeField]
        private AvatarCustomizeOptions[] m_CustomizeOptionsPrefab;
        [SerializeField]
        private GameObject m_FoxFavoriteCoinPrefab;

        public GameObject FoxFavoriteCoinPrefab
        {
            get { return m_FoxFavoriteCoinPrefab; }
        }

        public static PlayerAvatarFactory Instance
        {
            get { return s_Instance; }
        }

        protected override void Awake()
        {
            base.Awake();

            // A second instance removes its whole game object and returns before touching
            // s_Instance, so the first registered instance keeps serving Instance.
            if (s_Instance != null)
            {
                D.CoreWarning("Customization Manager already exists... Deleting...");
                Destroy(gameObject);
                return;
            }

            s_Instance = this;

            m_PropFactory = Instantiate(m_PropFactoryPrefab, transform) as AvatarPropFactory;
        }

        public PlayerAvatarView InstantiatePlayerAvatar(string playerGuid, Transform parent,
            RuntimeAnimatorController animationController = null,
            bool useDefaultPhysics = true, bool protobody = false, bool isScaleInterpolationEnabled = false,
            bool resetCustomizer = false)
        {
            D.CoreLog("Trying to create avatar view for " + playerGuid);

            var data = Frantics.Core.MyNetworkManager.Instance.GetPlayerData(playerGuid);

            // Players without a chosen avatar get no view, so callers must handle a null return.
            if (data.AvatarId == Frantics.Core.PlayerData.NO_AVATAR_ID)
            {
                D.CoreLog("No avatar ID set for " + playerGuid);
                return null;
            }

            PlayerAvatarView avatarView = null;

            // The protobody path applies only when a protobody prefab is assigned. Otherwise a
            // protobody request falls back to the avatar's own prefab, but it still skips
            // customization below, because that step is keyed on the protobody flag alone.
            if (m_ProtobodyPrefab != null && protobody)
            {
                avatarView = Instantiate(m_ProtobodyPrefab, parent, worldPositionStays: false) as PlayerAvatarView;
                avatarView.SetColorAllRenderers(data.AvatarColor);
            }
            else
            {
                avatarView = Instantiate(m_AvatarPrefabList.GetAvatarPrefab(data.AvatarId), parent, worldPositionStays: false) as PlayerAvatarView;
            }

            avatarView.PlayerGUID = playerGuid;
            avatarView.transform.localPosition = Vector3.zero;

            if (animationController != null)
            {
                avatarView.SetAnimationController(animationController);
            }

            // With default physics off, the following are destroyed: the collision and
            // physics-controller components, the root Rigidbody and the first collider found in
            // the hierarchy. Further colliders in children remain. Destroy is deferred to the end
            // of the frame, so these components still exist until then.
            if (!useDefaultPhysics)
            {
                MiteMex.GenericCollisions physicsComp = avatarView.gameObject.GetComponent<MiteMex.GenericCollisions>();
                if (physicsComp != null)
                {
                    Destroy(physicsComp);
                }

                MiteMex.GenericPhysicsController physicsCon = avatarView.gameObject.GetComponent<MiteMex.GenericPhysicsController>();
                if (physicsCon != null)
                {
                    Destroy(physicsCon);
                }

                Rigidbody rb = avatarView.gameObject.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    Destroy(rb);
                }

                Collider col = avatarView.gameObject.GetComponentInChildren<Collider>();
                if (col != null)
                {
                    Destroy(col);
                }
            }

            if (!protobody)
            {
                // Clearing the stored values makes AddCustomizerToGameObjectAndInitialise treat
                // the player as having no customization and build fresh limit options.
                if (resetCustomizer)
                {
                    data.CustomizationValues = null;
                }
                avatarView.Customizer = AddCustomizerToGameObjectAndInitialise(avatarView.gameObject,
                    data);
                // Writing the customizer's options back means the next call for this player passes
                // them in instead of creating a new customization.
                data.CustomizationValues = avatarView.Customizer.CurrentOptions;

                avatarView.HandOrganizer = avatarView.gameObject.AddComponent<AvatarHandOrganizer>();
            }

            D.CoreLog("Created avatar view for " + playerGuid);

            return avatarView;
        }
        public AvatarPropFactory GetPropFactory()
        {
            return m_PropFactory;
        }
        public float GetPropChance(AvatarProps pId)
        {
            return m_PropFactory.GetProp(pId).Chance;
        }

        /// <summary>
        /// Creates a new, unparented instance of the prop prefab and returns the attacher
        /// components on active objects in its hierarchy; placing and destroying the instance is
        /// left to the caller.
        /// </summary>
        public AvatarItemAttacher[] InstantiateProp(AvatarProps pId)
        {
            var instantiated = Instantiate(m_PropFactory.GetProp(pId).Prefab);
            return instantiated.GetComponentsInChildren<AvatarItemAttacher>();
        }

        /// <summary>
        /// Adds a customizer component to avatarObj and runs it against the avatar's prefab. When
        /// the player data holds no options, a list is built and Customize is told to create a new
        /// customization; otherwise the stored options are passed with that flag false. For
        /// example, for a prefab named Bear the built list is GeneralLimits, followed by BearLimits
        /// if an asset with that name exists.
        /// </summary>
        public AvatarCustomizerMK2 AddCustomizerToGameObjectAndInitialise(GameObject avatarObj, Frantics.Core.PlayerData data)
        {
            var customizer = avatarObj.AddComponent<AvatarCustomizerMK2>();

            var avatarPrefab = m_AvatarPrefabList.GetAvatarPrefab(data.AvatarId).gameObject;
            var createNewCustomization = false;

            var setupOptions = data.CustomizationValues;

            if(setupOptions == null || setupOptions.Length == 0)
            {
                createNewCustomization = true;

                var newOptions = new System.Collections.Generic.List<AvatarCustomizeOptions>();
                
                // always first
                newOptions.Add(m_CustomizeOptionsPrefab.First(o => o.name == "GeneralLimits"));

                var avatarSpecific = m_CustomizeOptionsPrefab.FirstOrDefault(o => o.name == avatarPrefab.name + "Limits");
                if (avatarSpecific != null)
                {
                    newOptions.Add(avatarSpecific);
                }

                setupOptions = newOptions.ToArray();
            }

            customizer.Customize(avatarPrefab, avatarObj,
                setupOptions,
                createNewCustomization);

            return customizer;
        }
    }
}
