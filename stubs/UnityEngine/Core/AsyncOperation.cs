// Stand-in for the engine's AsyncOperation (UnityEngine): the handle of a scene load or unload that the stand-in
// carries out at the start of the next frame; a coroutine that yields it waits until it is done.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress { get; internal set; }

        /// <summary>While false, a scene load stops at progress 0.9 and the scene is not built.</summary>
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove { m_Completed -= value; }
        }

        internal void Complete()
        {
            progress = 1f;
            m_IsDone = true;
            Action<AsyncOperation> handler = m_Completed;
            m_Completed = null;
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
