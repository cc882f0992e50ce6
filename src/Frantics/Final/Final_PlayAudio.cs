/*
 * Plays the sound chosen in the inspector, a gunshot by default, each time PlayAudio is called;
 * NONE plays nothing. The aliases bind AudioList and AudioHelper to the global types.
 */
namespace Frantics.Final
{
    using UnityEngine;
    using GalvoNor;

    using AudioList = global::AudioList;
    using AudioHelper = global::AudioHelper;

    public class Final_PlayAudio : BaseGameObject
    {
        [SerializeField]
        [Header("'Play Audio' Specific Settings")]
        private AudioList.Sounds m_SoundId = AudioList.Sounds.GEN_GUNSHOT;

        public void PlayAudio()
        {
            if (m_SoundId != AudioList.Sounds.NONE)
                AudioHelper.PlayAudio(m_SoundId);
        }
    }
}
