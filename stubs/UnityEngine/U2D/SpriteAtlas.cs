// Stand-in for the engine's SpriteAtlas (UnityEngine.U2D): an asset holding a list of sprites.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        [SerializeField]
        private Sprite[] m_Sprites = new Sprite[0];

        public int spriteCount
        {
            get { return m_Sprites != null ? m_Sprites.Length : 0; }
        }

        /// <summary>Fills sprites from the start with the atlas' sprites (as many as fit) and returns how many were written.</summary>
        public int GetSprites(Sprite[] sprites)
        {
            if (sprites == null || m_Sprites == null)
            {
                return 0;
            }

            int count = System.Math.Min(sprites.Length, m_Sprites.Length);
            for (int i = 0; i < count; i++)
            {
                sprites[i] = m_Sprites[i];
            }
            return count;
        }

        /// <summary>The sprite with that name, or null.</summary>
        public Sprite GetSprite(string name)
        {
            if (m_Sprites == null)
            {
                return null;
            }

            foreach (Sprite sprite in m_Sprites)
            {
                if (sprite != null && sprite.name == name)
                {
                    return sprite;
                }
            }
            return null;
        }
    }
}
