/*
 * Shows "Ads on" or "Ads off" each frame from Ads._.adsEnabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdsTest : MonoBehaviour
{
    private void Update()
    {
        GetComponent<Text>().text = !Ads._.adsEnabled ? "Ads off" : "Ads on";
    }
}
