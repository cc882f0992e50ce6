/*
 * Event types for entering and leaving tutorial triggers, each carrying a tutorial step, and for
 * ground row changes, carrying row and lane indices.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Jog
{
    public class Jog_TutorialTriggerEnter : KNBaseEvent
    {
        public JogTutorialManager.ETutorialStep step;
    }

    public class Jog_TutorialTriggerExit : KNBaseEvent
    {
        public JogTutorialManager.ETutorialStep step;
    }

    public class Jog_GroundRowChanged : KNBaseEvent
    {
        public int GroundRow;
        public int LaneIndex;
    }
}
