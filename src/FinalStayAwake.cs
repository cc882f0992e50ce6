using UnityEngine;

// Keep the Rigidbody awake.
public class FinalStayAwake : MonoBehaviour {
  /// <summary>
  /// A zero sleep threshold means the body never sleeps; throws if no Rigidbody is attached.
  /// </summary>
  void Start() {
    Rigidbody rb = GetComponent<Rigidbody>();
    rb.sleepThreshold = 0f;
  }
}
