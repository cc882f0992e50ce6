using UnityEngine;
using UnityEngine.EventSystems;
using LansaRex.Build;

/// <summary>
/// Allow us to manipulate the way the default input module behaves.
/// </summary>
public class CustomInputModule : StandaloneInputModule
{
    protected override void Start()
    {
        base.Start();

        // Japan builds swap the cancel and submit axes, so each button acts as the other.
        if (RuntimeBuildSettings.RuntimeInstance.IsJapanBuild())
        {
            var temp = cancelButton;
            cancelButton = submitButton;
            submitButton = temp;
        }
    }

    // We override the process method of the default input module so we can do everything our own way.
    // We could also do this the other way around and leave and simple call the base... 
    // then use the results of SendUpdateEventToSelectedObject etc to decide what else to do.
    public override void Process()
    {
        // Only one of update, move, submit is delivered per frame, in that order; mouse events are
        // always processed.
        bool usedEvent = SendUpdateEventToSelectedObject();

        if (eventSystem.sendNavigationEvents)
        {
            if (!usedEvent)
                usedEvent |= SendMoveEventToSelectedObject();

            if (!usedEvent)
                SendSubmitEventToSelectedObject();
        }

        ProcessMouseEvent();
    }
}
