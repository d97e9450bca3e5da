/*
 * Toggles the level between Floor and Lava with SwitchStates, reached through the static _ set in
 * Awake. Switching to Lava starts lava audio, plays the floor tween backwards, shows a popup for 4
 * s, fades fog and camera background colour, fades fog in and lowers walls on every active floor.
 * Switching back reverses each of these steps. Start records the scene's fog colour and begins
 * with fogColor at alpha 0.
 */
using UnityEngine;
using System.Collections;
using DynamicFogAndMist;
using DG;
using DG.Tweening;

public class LavaFloorController : MonoBehaviour
{
    public static LavaFloorController _;
    public DOTweenAnimation lavaFloorAnimation;
    public GameObject floorIsLavaTextAnimation;
    public Color fogColor;
    public float fogChangeTime;
    public DynamicFog fogScript;
    public Camera mainCamera;

    private Color oldFogColor;
    private GameObject poppup;

    private WorldCreator.levelState currentState;


    void Awake()
    {
        _ = this;
    }

    void Start()
    {
        PlayerController._.SetfloorController(this);
        lavaFloorAnimation.DORestart();
        // The scene's fog colour is kept in oldFogColor; going to Lava fades from fogColor toward
        // it, and back to Floor fades the other way.
        oldFogColor = RenderSettings.fogColor;
        RenderSettings.fogColor = fogColor;
        fogScript.alpha = 0;
    }

    public void SwitchStates()
    {
        if (currentState == WorldCreator.levelState.Floor)
        {
            currentState = WorldCreator.levelState.Lava;
            AudioController._.StartLava();
            lavaFloorAnimation.DOPlayBackwards();
            // Cloned under the template's parent so it shares its layout; DeletePoppup removes it
            // after 4 s.
            poppup = Instantiate(floorIsLavaTextAnimation, floorIsLavaTextAnimation.transform.parent);
            poppup.SetActive(true);
            Invoke("DeletePoppup", 4);
            StartCoroutine(ChangeFogColor(fogColor, oldFogColor));
            StartCoroutine(ChangeFogAlpha(0, 1));
            foreach (var floor in WorldCreator._.ActiveFloors)
            {
                // Each active floor must carry a FloorScript; the walls swing over its
                // rotationTime while fog fades over fogChangeTime.
                floor.GetComponent<FloorScript>().WallsDown();
            }
            WorldCreator._.wallState = true;
        }
        else
        {
            currentState = WorldCreator.levelState.Floor;
            lavaFloorAnimation.DORestart();
            AudioController._.StopLava();
            StartCoroutine(ChangeFogColor(oldFogColor, fogColor));
            StartCoroutine(ChangeFogAlpha(1, 0));
            foreach (var floor in WorldCreator._.ActiveFloors)
            {
                floor.GetComponent<FloorScript>().WallsUp();
            }
            WorldCreator._.wallState = false;
        }
        
    }

    public void DeletePoppup()
    {
        if(poppup != null)
        {
            Destroy(poppup);
            // Clearing the reference makes a later DeletePoppup call do nothing.
            poppup = null;
        }
    }

    IEnumerator ChangeFogColor(Color from, Color to)
    {
        float fogChangeTimer = 0;

        while (fogChangeTimer < fogChangeTime)
        {
            // t is computed before the timer advances, so the first frame uses 0; with
            // fogChangeTime 2, a timer of 1 gives the midpoint. If fogChangeTime is 0 the loop is
            // skipped and the colour jumps.
            RenderSettings.fogColor = Color.Lerp(from, to, (fogChangeTimer / fogChangeTime));
            mainCamera.backgroundColor = Color.Lerp(from, to, (fogChangeTimer / fogChangeTime));

            fogChangeTimer += Time.deltaTime;
            yield return null;
        }
        RenderSettings.fogColor = to;
        mainCamera.backgroundColor = to;
    }

    IEnumerator ChangeFogAlpha(float from, float to)
    {
        float fogChangeTimer = 0;

        while (fogChangeTimer < fogChangeTime)
        {
            // Same linear timing as the colour fade, e.g. 0 to 1 over 2 s gives 0.5 at 1 s.
            fogScript.alpha = from + ((to - from) * (fogChangeTimer / fogChangeTime));
            fogChangeTimer += Time.deltaTime;
            yield return null;
        }
        fogScript.alpha = to;
    }
}
