using UnityEngine;

namespace Frantics.Chair
{
    
	/// <summary>
	/// Turns this object toward the main camera every frame; the serialized camera is replaced in
	/// Start.
	/// </summary>
	public class ChairCameraFacingCanvas : MonoBehaviour
	{
	    [SerializeField]
	    private Camera m_Camera;

		// Use this for initialization
		void Start ()
		{
			m_Camera = Camera.main;
		}
	
		// Update is called once per frame
		void Update ()
        {
            if (m_Camera)
            {
                transform.LookAt(m_Camera.transform.position);
            }
        }
	}
}
