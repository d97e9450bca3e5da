/*
 * Shows the tutorial tween, plays it backwards after showTime seconds, and deactivates its object
 * once the reverse, which lasts the tween's duration, has finished.
 */
using UnityEngine;
using DG.Tweening;

public class Tutorial : MonoBehaviour
{
    public static Tutorial _;
    public DOTweenAnimation inoutAnimation;
    public float showTime = 2f;

    void Awake()
    {
        _ = this;
    }

    public void ShowTutorial()
    {
        Debug.Log("ShowTutorial");
        inoutAnimation.gameObject.SetActive(true);
        inoutAnimation.DORestart();
        // Invoke looks methods up by name, so Disable and DisableObject must keep these names.
        Invoke("Disable", showTime);
    }

    private void Disable()
    {
        inoutAnimation.DOPlayBackwards();
        Invoke("DisableObject", inoutAnimation.duration);
    }

    private void DisableObject()
    {
        inoutAnimation.gameObject.SetActive(false);
    }
}
