/*
 * Destroys objects that enter or stay in this trigger and belong to another scene, unless their
 * layer is in m_Layer. Objects from the trigger's own scene, recorded in Start, are never
 * destroyed.
 */
using LansaRex;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Frantics.Walk
{
    public class WalkRemoveSpawnedObjects : MonoBehaviour
    {
        [SerializeField]
        private LayerMask m_Layer;

        private Scene m_Scene;

        private void Start()
        {
            m_Scene = gameObject.scene;
        }

        private void DestroyObjectIfNecessary(Collider other)
        {
            if (other.gameObject.scene != m_Scene)
            {
                // Layers in the mask are exempt from removal.
                if (m_Layer.Contains(other.gameObject.layer))
                {
                    return;
                }

                Destroy(other.gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            DestroyObjectIfNecessary(other);
        }

        private void OnTriggerStay(Collider other)
        {
            DestroyObjectIfNecessary(other);
        }
    }
}
