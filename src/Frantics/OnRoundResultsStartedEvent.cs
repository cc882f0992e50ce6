using GalvoNor;
using UnityEngine;

namespace Frantics
{
    public class OnRoundResultsStartedEvent : KNBaseEvent
    {
        
    }
}
