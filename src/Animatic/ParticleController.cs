/*
 * Plays or stops this object's ParticleSystem at chosen frame numbers and prints the current frame
 * count on screen. Start caches the system and sorts the inspector entries by Frame. Update waits
 * until Time.frameCount equals the next entry's Frame exactly; ExecuteSequence then applies that
 * entry and moves on. One entry fires per frame, so Frames must be distinct, rising and not yet
 * passed.
 */
using UnityEngine;

namespace Animatic
{
    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleController : MonoBehaviour
    {
        [System.Serializable]
        public class ParticleSequence
        {
            public int Frame;
            public enum state
            {
                Play,
                Stop
            }
            public state State;
        }

        public ParticleSequence[] propSequence;

        ParticleSequence[] SortetSequence;

        ParticleSystem system;

        int CurrentSequenceItem = 0;

        void Start()
        {
            system = GetComponent<ParticleSystem>();
            if (propSequence != null && propSequence.Length > 0)
            {
                SortetSequence = BubbleSort(propSequence);
            }
            else
            {
                SortetSequence = new ParticleSequence[0];
            }
        }

        /// <summary>
        /// Orders propSequence in place by Frame, swapping neighbours only on a strictly greater
        /// Frame so equal frames keep their order; data only gives the count.
        /// </summary>
        ParticleSequence[] BubbleSort(ParticleSequence[] data)
        {
            ParticleSequence[] newData = propSequence;
            int index = data.Length;
            for (int j = index - 1; j > 0; j--)
            {
                for (int i = 0; i < j; i++)
                {
                    if (newData[i].Frame > newData[i + 1].Frame)
                    {
                        newData = Exchange(newData, i, i + 1);
                    }
                }
            }
            return newData;
        }

        ParticleSequence[] Exchange(ParticleSequence[] data, int m, int n)
        {
            ParticleSequence x = data[m];
            data[m] = data[n];
            data[n] = x;
            return data;
        }

        void Update()
        {
            if (propSequence == null) return;
            if (CurrentSequenceItem >= SortetSequence.Length) return;
            if (Time.frameCount == SortetSequence[CurrentSequenceItem].Frame)
            {
                ExecuteSequence(SortetSequence[CurrentSequenceItem]);
            }
        }

        void ExecuteSequence(ParticleSequence sequence)
        {
            // The cursor advances first, so the entry is used up even if its state matches no
            // case.
            CurrentSequenceItem++;
            switch (sequence.State)
            {
                case ParticleSequence.state.Play:
                    system.Play();
                    break;
                case ParticleSequence.state.Stop:
                    system.Stop();
                    break;
                default:
                    break;
            }
        }

        void OnGUI()
        {
            GUI.Label(new Rect(0, 0, 200, 50), Time.frameCount.ToString());
        }

    }
}
