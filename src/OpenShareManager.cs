/*
 * A button handler that has ShareManager save a screenshot.
 */
using UnityEngine;

public class OpenShareManager : MonoBehaviour {
    public void OnButtonPress() {
        ShareManager._.SaveScreenshot();
    }
}
