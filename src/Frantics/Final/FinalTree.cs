/*
 * Plays a fall sound once, the first frame the tree's up axis tilts far enough from world up, and
 * a bush impact sound each time a FinalPlayer collides with it.
 */
using UnityEngine;

namespace Frantics.Final
{
    public class FinalTree : MonoBehaviour
    {
        bool b_PlayedBreakSound;

        void Update()
        {
            if( !b_PlayedBreakSound )
            {
                // The dot product of two unit vectors is the cosine of the angle between them;
                // below 0.8 means a tilt of more than about 36.9 degrees.
                if( Vector3.Dot( this.transform.up, Vector3.up ) < 0.8f )
                {
                    this.PlayBreak();
                }
            }
        }


        void OnCollisionEnter( Collision colInfo )
        {
            if( colInfo.gameObject.GetComponent<FinalPlayer>() != null )
            {
                this.PlayImpact();
            }
        }

        void PlayImpact()
        {
            AudioHelper.PlayAudio( AudioList.Sounds.ICE_BUSH_IMPACT );
        }

        void PlayBreak()
        {
            // The flag is set first, so the fall sound never repeats, even if the tree rights
            // itself.
            this.b_PlayedBreakSound = true;
            AudioHelper.PlayAudio( AudioList.Sounds.ICE_TREE_FALL );
        }
    }
}
