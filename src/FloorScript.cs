/*
 * Raises and lowers a floor's walls by rotating each animation's GameObject about local X.
 * WallsDown turns from 0 to rotateToAndFromAngle, WallsUp turns back, each eased through curve
 * over rotationTime, and WallsDownInstant jumps straight to the down angle. The DOTweenAnimation
 * arrays only supply the objects; their tweens are not played here. The A and S keys trigger up
 * and down.
 */
using UnityEngine;
using DG;
using DG.Tweening;
using System.Collections;

public class FloorScript : MonoBehaviour
{
    public DOTweenAnimation[] UpAnimations;
    public DOTweenAnimation[] DownAnimations;
    public AnimationCurve curve;
    public float rotationTime = 2;
    public float rotateToAndFromAngle = -90;

    private float startRotation = 0;

    private void Start()
    {
        startRotation = this.transform.rotation.x;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
            WallsUp();
        if (Input.GetKeyDown(KeyCode.S))
            WallsDown();
    }

    public void WallsDownInstant()
    {
        foreach (var anim in DownAnimations)
        {
            anim.gameObject.transform.localEulerAngles = new Vector3
            (
                rotateToAndFromAngle, 
                anim.gameObject.transform.localEulerAngles.y,
                anim.gameObject.transform.localEulerAngles.z
                );
        }
    }

    public void WallsDown()
    {
        foreach (var anim in DownAnimations)
        {
            // One coroutine per wall, all running in parallel; a call during a running swing
            // starts a second coroutine on the same object.
            StartCoroutine(AnimateObject(anim.gameObject, 0, rotateToAndFromAngle));
        }
    }

    public void WallsUp()
    {
        foreach (var anim in UpAnimations)
        {
            StartCoroutine(AnimateObject(anim.gameObject, rotateToAndFromAngle, 0));
        }
    }

    IEnumerator AnimateObject(GameObject go, float from, float to)
    {
        float timer = 0;
        while (timer < rotationTime)
        {
            timer += Time.deltaTime;
            // X goes to from + (to - from) * curve(timer / rotationTime) while Y and Z are kept;
            // e.g. -90 to 0 with a curve value of 0.5 gives -45.
            go.transform.localEulerAngles = new Vector3
            (
                from + ((to - from) *  curve.Evaluate((timer / rotationTime))),
                go.transform.localEulerAngles.y,
                go.transform.localEulerAngles.z
            );
            yield return null;
        }
        // Snaps to the exact target, since the curve's end value and the last frame's overshoot
        // can miss it.
        go.transform.localEulerAngles = new Vector3(
            to, 
            go.transform.localEulerAngles.y, 
            go.transform.localEulerAngles.z);
    }
}
