/*
 * Holds the scene's list of avatars and makes the most recently awakened instance reachable
 * through a static property. On Awake it sets each avatar's AvatarID to its array position.
 * Because of that, the id lookup can index the array directly, and the animal-type lookup returns
 * an index that is also the avatar id.
 */
using UnityEngine;
using GalvoNor;
using Frantics.Avatars;
using System.Linq;

namespace Frantics.Core
{
    public class AvatarDistributor : BaseGameObject
    {
        [SerializeField]
        private AvatarInfo[] m_avatars;

        public PlayerColors[] m_PlayerColors;

        public PlayerColors DefaultColors;

        private static AvatarDistributor m_instance = null;

        #region Properties

        public static AvatarDistributor Instance
        {
            get { return m_instance; }
        }

        protected override void Awake()
        {
            base.Awake();
            // Each Awake overwrites the static reference, and Instance stays null until some
            // instance has run Awake.
            m_instance = this;

            for(int i=0; i< m_avatars.Length; i++)
            {
                // After this loop, m_avatars[i].AvatarID equals i, which is what GetAvatarFromId
                // relies on.
                m_avatars[i].AvatarID = i;
            }
        }

        public AvatarInfo[] Avatars
        {
            get { return m_avatars; }
        }

        #endregion Properties

        #region Public Methods

        public AvatarInfo GetAvatarFromId(int avatarId)
        {
            // An out-of-range id such as -1, or one equal to Length, logs a warning and returns
            // null instead of throwing.
            if (avatarId < 0 || avatarId >= m_avatars.Length)
            {
                D.CoreWarning("No avatar info for id: " + avatarId);
                return null;
            }

            return m_avatars[avatarId];
        }

        public int GetAvatarIdFromAnimalType(AvatarInfo.EAnimalType type)
        {
            // Returns the index of the first avatar with that animal type, or -1 if there is none.
            return m_avatars.ToList().FindIndex(x => x.AnimalType == type);
        }

        #endregion Public Methods
    }
}
