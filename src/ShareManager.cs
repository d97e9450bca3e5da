/*
 * Sets a random background from BackgroundImages on CanvasImage's material at each enable and
 * before each screenshot, then asks ShareScreenshot to save it. Start publishes the assigned
 * ShareScreenshot through its static field.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using System;
 
public class ShareManager : MonoBehaviour 
{
    public ShareScreenshot ShareScreenshot;

	public Texture2D[] BackgroundImages;
	public static ShareManager _;

	public Image CanvasImage;
	
	void OnEnable () 
    {
		_  = this;
		// The integer Range excludes its maximum, so any index from 0 to Length − 1 can be picked.
		CanvasImage.material.mainTexture = BackgroundImages [UnityEngine.Random.Range (0, BackgroundImages.Length)];
    }

    void Start()
    {
        ShareScreenshot._ = this.ShareScreenshot;
    }

    public void SaveScreenshot()
    {
        CanvasImage.material.mainTexture = BackgroundImages[UnityEngine.Random.Range(0, BackgroundImages.Length)];
        ShareScreenshot._.SaveScreenShotNormal();
    }
}
