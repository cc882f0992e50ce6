// Stand-in for the engine's Scene (UnityEngine.SceneManagement): a handle of a scene that the stand-in built from the
// host's registered builder; name, buildIndex, isLoaded, root objects.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get
            {
                Scenes.SceneData data = Scenes.Get(m_Handle);
                return data != null ? data.Name : null;
            }
        }

        public int buildIndex
        {
            get
            {
                Scenes.SceneData data = Scenes.Get(m_Handle);
                return data != null ? data.BuildIndex : -1;
            }
        }

        public bool isLoaded
        {
            get
            {
                Scenes.SceneData data = Scenes.Get(m_Handle);
                return data != null && data.IsLoaded;
            }
        }

        public bool IsValid()
        {
            return Scenes.Get(m_Handle) != null;
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle == rhs.m_Handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle != rhs.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.m_Handle == m_Handle;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }
    }
}
