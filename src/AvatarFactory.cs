/*
 * Exposes serialized avatar prefabs and a material through read-only properties, then on Awake
 * destroys its own GameObject and any assigned player avatar prefab.
 */
using UnityEngine;

public class AvatarFactory : MonoBehaviour {
    [SerializeField] private Transform m_basicAvatarPrefab;
    [SerializeField] private Transform m_avatarPartsPrefab;
    [SerializeField] private Frantics.Avatars.PlayerAvatarView m_playerAvatarPrefab;
    [SerializeField] private Material m_Material;

    public Transform BasicAvatarPrefab { get { return m_basicAvatarPrefab; } }
    public Transform AvatarPartsPrefab { get { return m_avatarPartsPrefab; } }
    public Frantics.Avatars.PlayerAvatarView PlayerAvatarPrefab { get { return m_playerAvatarPrefab; } }
    public Material MainMaterial { get { return m_Material; } }

    private void Awake() {
        // Unity defers Destroy to the end of the frame, so the prefab check below still runs.
        Destroy( gameObject );

        if( m_playerAvatarPrefab ) {
            Destroy( m_playerAvatarPrefab.gameObject );
        }
    }
}
