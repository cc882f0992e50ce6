/*
 * Raises a global event with the player's guid each time a rocket frame enters this trigger.
 * RocketTutorial listens for it to count that player as done.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Rocket
{
public class TutorialTriggerEvent : KNBaseEvent
{
    public string PlayerGuid;
}

public class RocketTutorialTrigger : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        RocketFrame rf = other.gameObject.GetComponent<RocketFrame>();
        if (rf != null)
        {
          D.Log("Player entered trigger");
          RocketPlayer player = rf.Player;

          KNEvents.Instance.Raise(new TutorialTriggerEvent()
          {
              PlayerGuid = player.Guid
          });
        }
    }
}
}
