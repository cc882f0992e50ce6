/*
 * A bot for the Chair level that acts like a client by raising the same message events a real
 * player's input would. It listens for ChairStateUpdateMessageEvent and passes updates for its own
 * player into its state machine. The machine's coroutine states place a mine on the minimap, swipe
 * gradually toward a level destination point, and press the action button when facing the
 * bull's-eye inside a distance window. The three events are built once in InitializeAI and changed
 * before each raise. CurrentRound must be set before the minimap is read, since it chooses the
 * level data and target point.
 */
using Frantics.Core;
using Frantics.UIClient;
using GalvoNor;
using GalvoNor.AI;
using System;
using System.Collections;
using UnityEngine;

namespace Frantics.Chair
{
    public class ChairAI : BaseAI, IChairSceneContextInjector
    {
        private MinimapClickMessageEvent m_BombPlacedEvent;
        private ChairLauncherMessageEvent m_LaunchEvent;
        private ChairButtonDownMessageEvent m_ButtonDownEvent;

        [SerializeField]
        private System.Collections.Generic.List<ChairClientUI.ChairLevelData> m_LevelData;
        [SerializeField]
        private ChairClientUI.ChairLevelData m_TutorialLevelData;

        [SerializeField]
        private UnityEngine.UI.Image m_MinimapImg;
        [SerializeField]
        private System.Collections.Generic.List<Vector2> m_BullsEyePoints;
        /// <summary>
        /// Defaults to the centre of the normalised minimap, (0.5, 0.5).
        /// </summary>
        private Vector2 m_CurrentBullsEyePoint = Vector2.one / 2;

        private ChairClientUI.ChairLevelData m_CurrentLevel;
        public ChairSceneContext ChairSceneContext { get; set; }

        public int CurrentRound
        {
            set
            {
                // Values outside 1..3 fall back to level 1, except round 0 in the tutorial.
                if ((value <= 0 || value > 3) && !(ChairSceneContext.Config.IsTutorial && value == 0))
                {
                    Debug.LogError("CurrentRound not valid!: " + value + ", using level 1 instead");
                    m_CurrentLevel = m_LevelData[0];
                }
                else if (ChairSceneContext.Config.IsTutorial && value == 0)
                    m_CurrentLevel = m_TutorialLevelData;
                else
                    m_CurrentLevel = m_LevelData[value - 1];

                // The target point follows the round number, so round 2 uses m_BullsEyePoints[1].
                // Round 0, or a round beyond the list, falls back to the centre.
                if (value <= 0 || value > m_BullsEyePoints.Count)
                {
                    m_CurrentBullsEyePoint = Vector2.one / 2;
                }
                else
                {
                    m_CurrentBullsEyePoint = m_BullsEyePoints[value - 1];
                }
            }
        }

        int m_SwipeCount = 0;
        private float m_MinDistanceJump = 0f;

        protected override void InitializeAI()
        {
            base.InitializeAI();
            this.Inject(gameObject);

            CreateCoroutineState(UIClientStates.ACTION_LAUNCHER, OnLaunchUpdate, OnLaunchEnter);
            CreateCoroutineState(UIClientStates.ACTION_BUTTON, OnActionButtonUpdate, OnActionButtonEnter, OnActionButtonExit);
            CreateCoroutineState(ChairUIClientStates.MINE_PLACEMENT, null, OnPlaceMineEnter);

            KNEvents.Instance.AddListener<ChairStateUpdateMessageEvent>(OnClientStateUpdated);

            m_BombPlacedEvent = new MinimapClickMessageEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new MinimapClickMessage()
            };

            m_LaunchEvent = new ChairLauncherMessageEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new LaunchMessage()
            };

            m_ButtonDownEvent = new ChairButtonDownMessageEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new ButtonDownMessage()
            };

            // The minimum jump distance is drawn once per bot, so different bots jump at different
            // closeness to the target.
            m_MinDistanceJump = UnityEngine.Random.Range(ChairRules.Instance.AI_JumpDistanceEndRange.x, ChairRules.Instance.AI_JumpDistanceEndRange.y);
        }

        private void OnClientStateUpdated(ChairStateUpdateMessageEvent e)
        {
            // Unity's overloaded == reports a destroyed object as null, so a destroyed bot
            // unsubscribes here instead of acting.
            if (this == null)
            {
                KNEvents.Instance.RemoveListener<ChairStateUpdateMessageEvent>(OnClientStateUpdated);
                return;
            }
            if (Player.Guid != e.PlayerGuid)
                return;
            SetClientState(e.Message);
        }

        private IEnumerator OnPlaceMineEnter(FSMState from)
        {
            // A random wait of 3 to 10 seconds passes before the bot places its mine.
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 10f));

            CurrentRound = ChairSceneContext.GameState.CurrentRound;

            AtlasLoader.SetImageToSpriteFromAtlas(m_MinimapImg, m_CurrentLevel.MapMaskSprite);
            m_SwipeCount = 0; // Reset the swipe count on the AI's bomb placement phase.

            int count = 0;
            bool success = false;
            Vector2 pos = Vector2.zero;
            Rect rect = m_MinimapImg.rectTransform.rect;
            Texture2D texture = m_MinimapImg.sprite.texture;

            // This is rejection sampling with up to 1000 tries. Each try adds Gaussian noise with
            // standard deviation 0.25 (in normalised units) to the bull's-eye, and stops when the
            // mask pixel's brightest channel exceeds 0.5. If every try fails, the last position is
            // sent anyway.
            while (count < 1000 && !success)
            {
                Vector2 noise = new Vector2(NextGaussian(0, 0.25f), NextGaussian(0, 0.25f));
                Vector2 destination = m_CurrentBullsEyePoint + noise;

                // This shifts from the 0..1 range to one centred on zero. For example, the centre
                // point with no noise gives (0, 0), and this centred value is what goes out as
                // ClickPosition.
                pos = destination - Vector2.one / 2;

                Vector2 localPos = new Vector2(pos.x * m_MinimapImg.rectTransform.sizeDelta.x, pos.y * m_MinimapImg.rectTransform.sizeDelta.y);
                int x = Mathf.Clamp(0, (int)((localPos.x - rect.x) * texture.width / rect.width), texture.width);
                int y = Mathf.Clamp(0, (int)((localPos.y - rect.y) * texture.height / rect.height), texture.height);

                Color pixel = texture.GetPixel(x, y);
                success = pixel.maxColorComponent > 0.5f;
                count++;
            }

            m_BombPlacedEvent.Message.ClickPosition = pos;

            KNEvents.Instance.Raise(m_BombPlacedEvent);
        }

        private IEnumerator OnActionButtonEnter(FSMState from)
        {
            // The loop ends only when the state machine stops this coroutine, and it rechecks
            // every 0.15 to 1 second at random.
            while (true)
            {
                if (ShouldJump() && m_ButtonDownEvent != null)
                    KNEvents.Instance.Raise(m_ButtonDownEvent);

                yield return new WaitForSeconds(UnityEngine.Random.Range(0.15f, 1f));
            }
        }

        private void OnActionButtonExit(FSMState to)
        {

        }

        private void OnActionButtonUpdate()
        {

        }

        private IEnumerator OnLaunchEnter(FSMState from)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));

            // Because t grows by deltaTime / modifier, the swipe takes about modifier seconds,
            // between 0.75 and 1.2.
            float modifier = UnityEngine.Random.Range(0.75f, 1.2f);
            Vector2 swipeData = GetSwipe();
            // Intermediate updates go out with Launch false while the swipe grows from zero. Only
            // the final event, sent after the loop, carries Launch true and the full swipe.
            m_LaunchEvent.Message.Launch = false;
            float t = 0f;

            while (t < 1f)
            {
                t += Time.deltaTime / modifier;
                m_LaunchEvent.Message.NormalisedSwipe = Vector2.Lerp(Vector2.zero, swipeData, t);
                KNEvents.Instance.Raise(m_LaunchEvent);

                yield return null;
            }

            m_LaunchEvent.Message.Launch = true;
            m_LaunchEvent.Message.NormalisedSwipe = swipeData;
            KNEvents.Instance.Raise(m_LaunchEvent);
        }

        private void OnLaunchUpdate()
        {

        }

        private Vector2 GetSwipe()
        {
            m_SwipeCount++; // Add to the SwipeCounter, next time we call this the SwipeCount will be the one we're at now.

            // The destination depends on the swipe count, so successive launches in a round aim at
            // successive points.
            Vector3 destinationPoint = ChairSceneContext.SpecificGameState.CurrentLevel.AIDestinationPoint(m_SwipeCount);

            Vector3 playerPos = Player.transform.position; // We are making a swipe to the direction of the Destination point, so take the player's position

            Vector3 direction = (destinationPoint - playerPos).normalized;
            float distance = (destinationPoint - playerPos).magnitude;
            // Example: distance 10 with a multiplier of 0.1 and a zero offset gives a force of 1,
            // which is then clamped to AI_ForceRange.
            float force = distance * ChairRules.Instance.AI_DistanceMultiplier + UnityEngine.Random.Range(ChairRules.Instance.AI_ForceRangeOffset.x, ChairRules.Instance.AI_ForceRangeOffset.y);

            force = Mathf.Clamp(force, ChairRules.Instance.AI_ForceRange.x, ChairRules.Instance.AI_ForceRange.y);

            // World x and z become swipe x and y, and both are negated, so the swipe vector points
            // away from the destination.
            return new Vector2(-direction.x, -direction.z) * force;
        }

        private bool ShouldJump()
        {
            if (ChairSceneContext.GameState.CurrentState == GameStateBase.EGenericGameStates.PRACTICE && Player.BaseClientState.ActionButtonInteractable && ((ChairTutorial)SceneContext.Tutorial).HasStartedJumpTutorial) // On practice round, jump on every opportunity
                return true;

            Vector3 destinationPoint = ChairSceneContext.SpecificGameState.CurrentLevel.GetBullsEyePoint().transform.position;

            Vector3 playerPos = Player.transform.position;

            Vector3 direction = (destinationPoint - playerPos).normalized;
            float distance = (destinationPoint - playerPos).magnitude;
            // A dot product of unit vectors is the cosine of the angle between them: 1 when facing
            // straight at the target. AI_JumpAngle is therefore compared as a cosine.
            float angle = Vector3.Dot(direction, Player.transform.forward);

            // A jump needs the bot facing the target, closer than AI_JumpDistanceStart and still
            // farther than its own random minimum.
            if (angle > ChairRules.Instance.AI_JumpAngle && distance < ChairRules.Instance.AI_JumpDistanceStart && distance > m_MinDistanceJump)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This is the polar method for a standard normal sample. Pairs outside the unit circle, or
        /// at its centre, are redrawn so that Log(s) stays finite, and only v1 * s is returned.
        /// </summary>
        private float NextGaussian()
        {
            float v1, v2, s;
            do
            {
                v1 = 2.0f * UnityEngine.Random.Range(0f, 1f) - 1.0f;
                v2 = 2.0f * UnityEngine.Random.Range(0f, 1f) - 1.0f;
                s = v1 * v1 + v2 * v2;
            } while (s >= 1.0f || s == 0f);

            s = Mathf.Sqrt((-2.0f * Mathf.Log(s)) / s);

            return v1 * s;
        }

        private float NextGaussian(float mean, float standard_deviation)
        {
            return mean + NextGaussian() * standard_deviation;
        }

        /// <summary>
        /// Samples are redrawn until they fall within [min, max].
        /// </summary>
        private float NextGaussian(float mean, float standard_deviation, float min, float max)
        {
            float x;
            do
            {
                x = NextGaussian(mean, standard_deviation);
            } while (x < min || x > max);
            return x;
        }
    }
}
