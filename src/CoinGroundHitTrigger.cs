/*
 * Plays the coin ground-hit sound once per enable, on first trigger contact with a GameplayGround
 * layer object.
 */
using GalvoNor;
using UnityEngine;

public class CoinGroundHitTrigger : BaseGameObject
{
    bool m_HasTouchedGround = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Resetting on enable lets the sound play again after the object is disabled and enabled.
        m_HasTouchedGround = false;
    }

	void OnTriggerEnter(Collider other)
    {
        if (!m_HasTouchedGround && other.gameObject.layer == LayerMask.NameToLayer("GameplayGround"))
        {
            m_HasTouchedGround = true;
            AudioHelper.PlayAudio(AudioList.Sounds.GEN_COIN_HIT_GROUND);
        }       
    }
}
