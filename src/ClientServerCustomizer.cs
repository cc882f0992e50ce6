/*
 * Sets vSyncCount to 2 in Start, but only when NetworkTypeHandler reports a client.
 */
using UnityEngine;
using GalvoNor;

public class ClientServerCustomizer : BaseGameObject
{
    protected override void Start()
    {
        base.Start();

        if (NetworkTypeHandler.IsClient)
        {
            //client only code
            QualitySettings.vSyncCount = 2;
        }
    }
}
