/*
 * Runs a scripted player through avatar customization. It listens for state messages addressed to
 * its player and moves its state machine to match. On entering the customize state it raises the
 * events a phone would send: a photo-taken event after 2.5 s, avatar data (default selfie and the
 * avatar's localized name) 2 s later, then a series of shake events.
 */
using Frantics.Avatars;
using GalvoNor;
using GalvoNor.AI;
using Frantics.Core;
using UnityEngine;
using System.Collections;

namespace Frantics.Cust
{
    public class CustAI : BaseAI, ICustSceneContextInjector
    {
        public CustSceneContext Cust { get; set; }

        private int m_ShakeCount = 0;
        private bool m_CustomizePassed;

        protected override void InitializeAI()
        {
            base.InitializeAI();

            this.Inject(this.gameObject);
            
            KNEvents.Instance.AddListener<CustStateUpdateMessageEvent>(OnClientStateUpdated);

            CreateCoroutineState(CustUIClientStates.CUSTOMIZE_AVATAR, null, CustomizeOnEnter, null);
            CreateCoroutineState(CustUIClientStates.FINISHED, null, FinishedOnEnter, null);
        }

        private void OnClientStateUpdated(CustStateUpdateMessageEvent e)
        {
            // Unity's overloaded == reports a destroyed component as null. The listener outlives
            // the object, so it removes itself on the first message after destruction.
            if(this == null)
            {
                KNEvents.Instance.RemoveListener<CustStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }

            // Messages go out for every player; only those carrying this player's Guid change
            // state.
            if (Player.Guid != e.PlayerGuid)
            {
                return;
            }

            SetClientState(e.Message);
        }

        private IEnumerator CustomizeOnEnter(FSMState fromState)
        {
            // This flag is set only after the whole sequence finishes, so entering the state again
            // afterwards sends nothing.
            if(m_CustomizePassed)
            {
                yield break;
            }

            yield return new WaitForSeconds(2.5f);

            KNEvents.Instance.Raise(new PhotoTakenEvent() { PlayerGuid = Player.Guid });


            yield return new WaitForSeconds(2.0f);

            //Send placeholders
            if (Player != null)
            {
                string animalName = Player.PlayerData.Avatar.LocalizedName;

                Texture2D photo = Resources.Load<Texture2D>("DummyPics/Avatar_Default_Selfie");
                var photoTexture = PictureHelper.MakePicture(photo, 0, false);
                KNEvents.Instance.Raise(new AvatarDataEvent() { PlayerGuid = Player.Guid, Message = new AvatarDataMessage() { PhotoData = photoTexture.EncodeToJPG(), Name = animalName } });
            }
            StartCoroutine(Shaking());

            m_CustomizePassed = true;
        }

        private IEnumerator FinishedOnEnter(FSMState fromState)
        {

            yield return null;
        }

        private IEnumerator Shaking()
        {
            yield return new WaitForSeconds(Random.Range(.5f, 1.5f));
            // Integer Random.Range excludes its upper bound, so 5 to 14 shake events are raised.
            int maxShakeCount = Random.Range(5, 15);
            while (m_ShakeCount < maxShakeCount)
            {
                // The first four shakes (counts 0 to 3) come every 0.5 s; later ones are spaced
                // randomly between 0.25 and 2 s.
                yield return new WaitForSeconds(m_ShakeCount <= 3? .5f : Random.Range(.25f, 2.0f));
                if(Player != null)
                {
                    KNEvents.Instance.Raise(new CustomizeAvatarEvent() { PlayerGuid = Player.Guid });
                }
                m_ShakeCount++;
            }

            yield return null;
        }
    }
}
