using System.Collections.Generic;
using UnityEngine;
using Frantics.Avatars;
using System.Linq;

/// <summary>
/// Debug overlay with one button per trigger parameter found on any avatar in the scene.
/// </summary>
public class AvatarTriggerTestGUI : MonoBehaviour {
    [SerializeField]
    public RuntimeAnimatorController m_animationController = null;
    HashSet<string> m_triggers = new HashSet<string>();
    PlayerAvatarView[] m_playerAvatars;
    int m_playingAnimation = 0;
    
    // Use this for initialization
    void Start() {
        // Only avatars with an Animator are kept, so the parameter loop below can dereference it.
        m_playerAvatars = FindObjectsOfType<PlayerAvatarView>().Where( pav => pav.Animator ).ToArray();

        foreach (var playerAvatar in m_playerAvatars) {
            if (m_animationController) {
                playerAvatar.SetAnimationController( m_animationController );
            }

            foreach (var parameter in playerAvatar.Animator.parameters) {
                if( parameter.type == AnimatorControllerParameterType.Trigger ) {
                    // Parameters are read after the controller is swapped, so they reflect the
                    // override; the set removes duplicates.
                    m_triggers.Add( parameter.name );
                }
            }
        }
    }

    void OnGUI() {
        // The area height grows by 30 pixels per trigger so all the buttons fit.
        GUILayout.BeginArea( new Rect( 10f, 10f, 200f, ( m_triggers.Count * 30 ) ) );
        {
            // In this case im  just using the trigger names to see if they trigger the animation correctly
            // Not going to gun nice GUI for this, im just checking functionality is correct
            // You will need to replace this GUI, with game specific GUI to player the animations
            // This will just check how they looking and a quick way to see if all of your triggers are working as expected
            foreach (var item in m_triggers) {
                if( GUILayout.Button( item ) ) {
                    // If button was pressed
                    // Play the animation on all playerAvatars in the scene
                    foreach (var playerAvatar in m_playerAvatars) {
                        playerAvatar.TriggerAnimation( item );
                    }
                }
            }
        }
        GUILayout.EndArea();
    }
}
