/*
 * Button hook that plays AudioController's button-press sound.
 */
using UnityEngine;

public class PlayButtonSound : MonoBehaviour {

    public void ButtonPress()
    {
        AudioController._.ButtonPress();
    }
}
