/*
 * Contract for one customization screen: an index and manager assigned from outside, whether it
 * can be navigated to, switching it on or off, and optional placement of an avatar widget.
 */
using Frantics.Cust;
using Frantics.UIClient;
using UnityEngine;

namespace Frantics.Cust
{
    public interface ICustClientScreen
    {
        int ScreenIdx { get; set; }

        CustScreenManager ScreenManager { get; set; }

        bool IsNavigatable { get; }

        void EnableScreen(bool enable);

        bool ShowAvatarWidget { get;}

        RectTransform WidgetPosition { get; }
    }
}
