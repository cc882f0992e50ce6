/*
 * Tints the sibling Image gray on Awake and with the local player's avatar color on Start, so it
 * shows a neutral color until Start runs.
 */
using Frantics.Core;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LocalPlayerImageAvatarColor : MonoBehaviour {

    private void Awake()
    {
        SetColor(Color.gray);
    }

    private void Start()
    {
        SetColor(PlayerData.LocalData.AvatarColor);
    }

    void SetColor(Color c)
    {
        this.GetComponent<Image>().color = c;
    }

}
