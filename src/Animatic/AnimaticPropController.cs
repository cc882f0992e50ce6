/*
 * Shows or hides this object's Renderer at chosen frame numbers. Start puts the inspector entries
 * in Frame order. Once per frame, Update compares Time.frameCount with the next pending entry. On
 * an exact match, ExecuteSequence applies the entry and moves the cursor on. Only one entry can
 * fire per frame, so each Frame must be distinct, larger than the one before it and not yet
 * passed.
 */
using UnityEngine;


namespace Animatic
{
    public class AnimaticPropController : MonoBehaviour
    {
        [System.Serializable]
        public class PropSequence
        {
            public int Frame;
            public enum state
            {
                hide,
                show
            }
            public state State;
        }

        public PropSequence[] propSequence;

        /// <summary>
        /// Entries in Frame order that Update walks through; it is an empty array when the
        /// inspector list is empty, so Update's length check stops at once.
        /// </summary>
        PropSequence[] SortetSequence;

        /// <summary>
        /// Index of the next entry in SortetSequence to wait for; it only moves forward.
        /// </summary>
        int CurrentSequenceItem = 0;

        void Start()
        {
            if (propSequence != null && propSequence.Length > 0)
            {
                SortetSequence = BubbleSort(propSequence);
            }
            else
            {
                SortetSequence = new PropSequence[0];
            }
        }

        /// <summary>
        /// Sorts propSequence itself in place and returns it; data only supplies the length. Swaps
        /// happen only on a strictly larger Frame, so entries with equal frames keep their order.
        /// Example: frames 30, 10, 20 become 10, 30, 20 and then 10, 20, 30 in the first pass.
        /// </summary>
        PropSequence[] BubbleSort(PropSequence[] data)
        {
            PropSequence[] newData = propSequence;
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

        PropSequence[] Exchange(PropSequence[] data, int m, int n)
        {
            PropSequence x = data[m];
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

        void ExecuteSequence(PropSequence sequence)
        {
            CurrentSequenceItem++;
            switch (sequence.State)
            {
                case PropSequence.state.hide:
                    GetComponent<Renderer>().enabled = false;
                    break;
                case PropSequence.state.show:
                    GetComponent<Renderer>().enabled = true;
                    break;
                default:
                    break;
            }
        }
    }
}
