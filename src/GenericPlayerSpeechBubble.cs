/*
 * Shows a text bubble above an object, hides it at Start, can hide it again after a delay, and
 * turns the object each frame to face the main camera.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

public class GenericPlayerSpeechBubble : BaseGameObject
{
    [SerializeField]
    private Text m_Message;

    [SerializeField]
    private GameObject m_Bubble;

    [SerializeField]
    private bool m_LookAtCamera = true;


    protected override void Start()
    {
        base.Start();
        m_Bubble.SetActive(false);
    }

    private void Update()
    {
        if (m_LookAtCamera && Camera.main != null)
        {
            // Billboards the object by matching the camera's forward and up directions instead of
            // pointing at the camera position.
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward,
                             Camera.main.transform.rotation * Vector3.up);
        }
    }

    public void ShowMessage(string message, float delay = -1f)
    {
        m_Bubble.SetActive(true);
        m_Message.text = message;

        // A delay of zero or less, including the default of -1, keeps the bubble up until
        // HideMessage is called.
        if (delay > 0)
        {
            Invoke("HideMessage", delay);
        }
    }

    public void HideMessage()
    {
        m_Bubble.SetActive(false);
    }
}
