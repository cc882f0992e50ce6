/*
 * Client-side UI for this game. It receives its scene context during Start, after the base setup
 * has run, and toggles the action button widget to match whether this client holds the bomb.
 */
using UnityEngine;
using GalvoNor;
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;

namespace Frantics.Pass
{
    public class PassClientUI : UIClientGameSpecific, IPassClientSceneContextInjector
    {
        public PassClientSceneContext PassClientSceneContext { get; set; }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            // Injection happens in Start rather than in Awake, so PassClientSceneContext is still
            // unset while Awake runs.
            PassClientSceneContextInjector.Inject(this, gameObject);
        }

        public void HasBomb(bool hasBomb)
        {
            GenericUI.ActionButtonWidget.enabled = hasBomb;
        }
    }
}
