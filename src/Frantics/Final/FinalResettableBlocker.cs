/*
 * Restores a physics blocker to a saved pose. ResetGround makes it kinematic, still and active at
 * the pose recorded by SaveTransform (or at default values if that never ran), Activate hands it
 * to physics, and Update disables it once it drops below height 5.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.Final
{
  public class FinalResettableBlocker : BaseGameObject
  {
    private Vector3 m_StartPosition;
    private Quaternion m_StartRotation;

    public void SaveTransform()
    {
      m_StartPosition = cachedTransform.position;
      m_StartRotation = cachedTransform.rotation;
    }

    public void ResetGround()
    {
      if (cachedRigidbody != null)
      {
        cachedRigidbody.isKinematic = true;
        cachedRigidbody.velocity = Vector3.zero;
				cachedRigidbody.angularVelocity = Vector3.zero;
      }

      cachedTransform.position = m_StartPosition;
      cachedTransform.rotation = m_StartRotation;
      cachedGameObject.SetActive(true);
    }

    public void Activate()
    {
      if (cachedRigidbody != null)
      {
        cachedRigidbody.isKinematic = false;
      }
    }

    private void Update()
    {
      // A blocker at y 4.9 is disabled, and it comes back only through ResetGround.
      if (cachedTransform.position.y < 5f)
      {
        gameObject.SetActive(false);
      }
    }
  }
}
