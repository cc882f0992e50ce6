/*
 * Asset holding avatar prefabs indexed by avatar ID; an ID outside the array throws
 * IndexOutOfRangeException.
 */
using UnityEngine;

namespace Frantics.Avatars {
    [CreateAssetMenu( menuName = "Scriptable objects/Avatar prefab list" )]
    public class AvatarPrefabList : ScriptableObject {
        [SerializeField]
        PlayerAvatarView[]      m_avatarPrefabs;

        public PlayerAvatarView GetAvatarPrefab( int avatarId ) {
            return m_avatarPrefabs[avatarId];
        }
    }
}
