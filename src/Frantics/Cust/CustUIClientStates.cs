/*
 * Adds customization client UI states after the shared ones: CUSTOMIZE_AVATAR is HIGHEST + 1,
 * which is 22, and FINISHED is 23.
 */
using LansaRex;
using DG.Tweening;
using Frantics.Cust;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Frantics.Cust
{
    public enum CustUIClientStates : byte
    {
        CUSTOMIZE_AVATAR = (byte)UIClientStates.HIGHEST + 1,
        FINISHED
    }
}
