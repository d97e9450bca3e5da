using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using Alrenix.Framework.Utility;
using Alrenix.Module.IAP;

public class Settings : MonoBehaviour {
	private bool leftApp = false;

    public Toggle audioToggle;
    public Toggle musicToggle;

    public string twitterURL = "https://twitter.com/examplegames";
    public string twitterPage = "twitter://user?screen_name=examplegames";
    public string facebookURL = "https://www.facebook.com/examplegames/";
    public string facebookPageIOS = "fb://profile/000000000000000";
    public string facebookPageAndroid = "fb://page/000000000000000";
    public string googlePlayPackageName = "com.example.gravityswitch";
    public string appStoreID = string.Empty;

    /// <summary>
    /// Restarts the panel tweens and syncs the toggles with the current mute state.
    /// </summary>
    void OnEnable()
    {        
        KetchappPromo.RemoveKetchappSquare();

        foreach (DOTweenAnimation anim in GetComponentsInChildren<DOTweenAnimation>())
        {
            if (anim.id != "buttonPress") {
                anim.DORestart(false);
            }
        }

        AudioController._.SettingsIn();

        // The toggles are only ever turned off here, so they start on in the scene.
        if (AudioController._.SFXIsMute()) {
            audioToggle.isOn = false;
        }

        if (AudioController._.MusicIsMute()) {
            musicToggle.isOn = false;
        }
    }

    public void OnSoundPressed(bool isOn) {
        if (isOn) {
            AudioController._.MuteSFX(false);
        } else {
            AudioController._.MuteSFX(true);
        }
    }

    public void OnMusicPressed(bool isOn) {
        if (isOn) {
            AudioController._.MuteMusic(false);
        } else {
            AudioController._.MuteMusic(true);
        }
    }

    public void OnRatePressed() {
        // Opens the store entry for this app's own bundle identifier; appStoreID and
        // googlePlayPackageName are not read.
        NPBinding.Utility.OpenStoreLink(NPBinding.Utility.GetBundleIdentifier());
	}

	public void OnLikePressed() {
		StartCoroutine (OpenFacebookPage());
	}

	public void OnFollowPressed() {
		StartCoroutine (OpenTwitterPage());
	}

	public void OnRemoveAdsPressed() {
        IAPManager.Instance.BuyProduct(0);
	}

	public void OnRestorePurchasesPressed() {
        IAPManager.Instance.RestorePurchases();
	}

	IEnumerator OpenFacebookPage() {
		// Tries the app link first; if the app did not leave within the wait, the web page opens
		// instead.
		leftApp = false;
#if UNITY_IOS
		Application.OpenURL(facebookPageIOS);
#else
		Application.OpenURL(facebookPageAndroid);
#endif
		yield return new WaitForSeconds (0.3f);
		// A pause during the wait means the native app took over, so the flag is cleared and the
		// browser fallback is skipped.
		if (leftApp) {
			leftApp = false;
		} else {
			Application.OpenURL(facebookURL);
		}
	}

	IEnumerator OpenTwitterPage() {
		leftApp = false;
		Application.OpenURL(twitterPage);
		yield return new WaitForSeconds (1.0f);
		if (leftApp) {
			leftApp = false;
		} else {
			Application.OpenURL(twitterURL);
		}
	}

	/// <summary>
	/// Fires on pause and resume alike, so any pause sets the flag.
	/// </summary>
	void OnApplicationPause () {
		leftApp = true;
	}

	public void OnCloseButton()
	{
		// The delay covers the reversed open animation before hiding the panel.
		Invoke("Close", 0.5f);
		foreach (DOTweenAnimation anim in GetComponentsInChildren<DOTweenAnimation>())
		{
            if (anim.id != "buttonPress") {
                anim.DOComplete();
                anim.DOPlayBackwards();
            }
		}

        AudioController._.SettingsOut();
    }

	public void Close() {
		gameObject.SetActive (false);
	}
}
