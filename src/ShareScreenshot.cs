/*
 * Renders this object's camera into a 500x500 render texture and copies the result into a
 * Texture2D. The image then either goes into widgetImage or is saved as a PNG in the persistent
 * data folder and shown in the native share sheet. SaveScreenShot activates the object, fills the
 * share text and score label from the Score stat, and starts the Save coroutine. Save waits two
 * frames before rendering and deactivates the object when it is done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using VoxelBusters.NativePlugins;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using UnityEngine.Events;

[RequireComponent(typeof(Camera))]
public class ShareScreenshot : MonoBehaviour
{
    public static ShareScreenshot _;
    private void Awake()
    {
        // Each Awake replaces _, so it refers to the instance that woke last.
        _ = this;
    }

    public Text score;

    private string SaveFolder;

    public RenderTexture finalTex;

    [Header("Screenshots")]
    public RawImage screenshotSlot;
    public RawImage widgetImage;

    [Header("UI Parts")]
    public GameObject topBar;
    public GameObject bottomBar;


    private void OnEnable()
    {
        if (string.IsNullOrEmpty(SaveFolder))
        {
            SaveFolder = Application.persistentDataPath;
        }
    }
    public string shareText = "OMG! I scored [score] points in #JellyEscape ! Can you beat my score? [link]!";
    private string currentShareText = "OMG! I scored [score] points in #JellyEscape ! Can you beat my score? [link]!";

    public string linkToJellyEscape = "http://download.example/app";

    public void SaveScreenshotWidget()
    {
        topBar.SetActive(false);
        bottomBar.SetActive(false);
        SaveScreenShot(false);
    }

    public void SaveScreenShotNormal()
    {
        SaveScreenShot(true);
    }

    [ContextMenu("save screenshot")]
    public void SaveScreenShot(bool save)
    {
        // The object must be active here, because Unity will not start a coroutine on an inactive
        // object.
        gameObject.SetActive(true);

        string scorestring = Singleton<StatManager>.Instance.GetStatFromName("Score").value.ToString();

        // Every placeholder is replaced; with a score of 42, "[score] points" becomes "42 points".
        currentShareText = shareText.Replace("[score]", scorestring);
        currentShareText = currentShareText.Replace("[link]", linkToJellyEscape);
        score.text = scorestring;

        StartCoroutine(Save(save));
    }

    /// <summary>
    /// A new 500x500 render texture is made on every call and the previous one is released.
    /// </summary>
    IEnumerator Save(bool save)
    {
        if (finalTex != null)
        {
            finalTex.Release();
        }
        finalTex = new RenderTexture(500, 500, 0);
        GetComponent<Camera>().targetTexture = finalTex;

        yield return null;

        // scale the savecam to the right ratio
        var rt = screenshotSlot.GetComponent<RectTransform>();
        // Keeps the slot's width and matches the screen's aspect: at 1080x1920 the ratio is about
        // 1.78, so a 400-wide slot becomes about 711 high.
        float ratio = (float)Screen.height / Screen.width;
        float height = (rt.rect.width * ratio);
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        rt.localScale = Vector3.one;
        yield return null;

        GetComponent<Camera>().Render();
        var newTex = new Texture2D(finalTex.width, finalTex.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active render texture, so finalTex is made active for the
        // read and cleared afterwards.
        RenderTexture.active = finalTex;
        newTex.ReadPixels(new Rect(0, 0, finalTex.width, finalTex.height), 0, 0);
        newTex.Apply();
        RenderTexture.active = null;

        if (!save)
        {
            widgetImage.texture = newTex;
        }

        if (save)
        {
            // save the screenshot to disk
            var bytes = newTex.EncodeToPNG();
            // The PNG bytes are already encoded, so the texture is freed before the file at the
            // fixed path is replaced.
            Destroy(newTex);
            File.Delete(SaveFolder + "/screenshot.png");
            File.WriteAllBytes(SaveFolder + "/screenshot.png", bytes);

            ShareSheet _shareSheet = new ShareSheet();
            _shareSheet.AttachImageAtPath(SaveFolder + "/screenshot.png");
            _shareSheet.Text = currentShareText;

            NPBinding.UI.SetPopoverPointAtLastTouchPosition();
            NPBinding.Sharing.ShowView(_shareSheet, callback);
        }

        gameObject.SetActive(false);
    }

    private void callback(eShareResult _result)
    {
    }
}
