/*
 * Wraps a ScrollRect and forwards each item's button click and selection change to OnItemPressed
 * and OnItemSelected, playing a UI sound with each. Items already under the content at Start are
 * wired there, and later ones are wired by AddItem. Each item must have a SelMenuButton and a
 * Button among its children.
 */
using LansaRex;
using UnityEngine;
using UnityEngine.UI;

namespace Frantics {
    [RequireComponent(typeof(ScrollRect))]
    public class SelScrollView : MonoBehaviour {

        private ScrollRect m_Scroll;

        public delegate void OnItemPressedAction(GameObject item);
        public delegate void OnItemSelectedAction(GameObject item);

        public OnItemPressedAction OnItemPressed;
        public OnItemSelectedAction OnItemSelected;

        private void Awake() {
            m_Scroll = GetComponent<ScrollRect>();
        }

        private void Start() {
            // An item added through AddItem before this Start runs gets wired twice; the
            // unsubscribe and the listener removal in RegisterItemEvents keep that to a single
            // handler each.
            foreach (var child in m_Scroll.content.GetChildren(false)) {
                RegisterItemEvents(child.gameObject);
            }
        }

        private void RegisterItemEvents(GameObject item) {
            var button = item.GetComponentInChildren<SelMenuButton>();
            // Removing before adding leaves exactly one subscription, even when the same item is
            // registered again.
            button.OnItemSelected -= ItemSelected;
            button.OnItemSelected += ItemSelected;

            var inputButton = item.GetComponentInChildren<Button>();
            // RemoveAllListeners clears script-added listeners, so a repeat registration does not
            // stack click handlers.
            inputButton.onClick.RemoveAllListeners();
            inputButton.onClick.AddListener(() => {
                ItemClicked(item);
            });
        }

        public void AddItem(GameObject item) {
            RegisterItemEvents(item);
            // The item keeps its world position while it is reparented, then its scale and local
            // position are reset to match the content.
            item.transform.SetParent(m_Scroll.content, true);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
        }

        public void DeleteItem(GameObject item) {
            Destroy(item);
        }

        void ItemClicked(GameObject item) {
            // The click sound plays only when a handler is attached, whereas the selection sound
            // in ItemSelected always plays.
            if (OnItemPressed != null) {
                OnItemPressed(item);
                AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SECONDARYCLICK);
            }
        }

        void ItemSelected(GameObject item) {
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_UI_SWOOSH);
            if (OnItemSelected != null) {
                OnItemSelected(item);
            }
        }
    }
}
