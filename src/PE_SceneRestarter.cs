using UnityEngine;
using UnityEngine.SceneManagement;

public class PE_SceneRestarter : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetKeyDown(KeyCode.R))
        {
            // Single-mode load by name, so the active scene restarts fresh and additively loaded
            // scenes unload.
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

    }


}
