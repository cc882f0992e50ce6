/*
 * ScriptableObject asset, created from the asset menu, describing one avatar: its animal type, a
 * localization key for its name and several sprites. Serialized data is only readable through
 * properties; AvatarID is not serialized, starts at -1 and is the one value set at runtime.
 */
using UnityEngine;

namespace Frantics.Avatars {
    [CreateAssetMenu( menuName = "Scriptable objects/Avatar" )]
    public class AvatarInfo : ScriptableObject {

        /// <summary>
        /// DUMMY is explicitly 0 and BABOON 1, and the rest follow in declaration order (CHICKEN 2
        /// up to RHINO 12). Unity stores enums as integers, so inserting or reordering entries
        /// changes the values of existing assets.
        /// </summary>
        public enum EAnimalType {
            DUMMY = 0,

            BABOON = 1,
            CHICKEN,
            COW,
            ELEPHANT,
            ELK,
            HOUND,
            CROC,
            GIRAFFE,
            HORSE,
            PIG,
            PLATYPUS,
            RHINO,
        }

        #region Private members
        [SerializeField]
        string                      m_NameKey = null;
        [SerializeField]
        EAnimalType                 m_AnimalType = EAnimalType.DUMMY;
        [SerializeField]
        Sprite                      m_AvatarRingSprite = null;
        [SerializeField]
        Sprite                      m_AvatarAnimalSticker = null;
        [SerializeField]
        Sprite                      m_TextMessageAnimalSticker = null;

        [SerializeField]
        Sprite                      m_TEMPStaticClientAnimal = null;
        #endregion
        private int                 m_AvatarID = -1;

        public string LocalizedName {
            get { return m_NameKey.NapLocalized(); }
        }

        public EAnimalType AnimalType {
            get { return m_AnimalType; }
        }

        public int AvatarID {
            get { return m_AvatarID; }
            set { m_AvatarID = value; }
        }

        public Sprite AvatarRingSprite {
            get { return m_AvatarRingSprite; }
        }

        public Sprite AvatarAnimalSticker {
            get { return m_AvatarAnimalSticker; }
        }

        public Sprite TextMessageAnimalSticker {
            get { return m_TextMessageAnimalSticker; }
        }

        public Sprite TEMPStaticClientAnimal {
            get { return m_TEMPStaticClientAnimal; }
        }
    }
}
