/*
 * Holds a serialized Rigidbody reference and has no behaviour of its own.
 */
using UnityEngine;

public class IceCoin : MonoBehaviour
{
    [SerializeField]
    private Rigidbody m_rigidBody;
}
