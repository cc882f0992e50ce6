/*
 * Declares what a floor indicator must offer: ground offset, arrows, forward direction, ring
 * colors and stacking, and tracking of a transform or a player with its data.
 */
using UnityEngine;
using Frantics.Core;
using System.Collections.Generic;

namespace Frantics
{
    public interface IFloorIndicator
    {
        void SetOffsetFromGround( float dist );
        void EnableArrow( int id );
        void SetForwardDirection( Vector3 forward );

        /// <summary>
        /// The lowercase name matches Component.gameObject, so a MonoBehaviour implementation
        /// satisfies this member through its inherited property.
        /// </summary>
        GameObject gameObject { get; }
        void SetTrackObject( Transform obj );
        void EnableFirstRing( bool enable );
        void DisableStackRings();
        void SetTrackedTransform( Transform trans );
        void DisableArrows();
        void SetRingColors( List<Color> colors );
        void SetRingColorsNoSkipNoArrow( List<Color> colors );
        void SetPlayer( Frantics.Core.PlayerData playerData, Transform playerTransform );

        float StartScale { get; set; }
    }
}
