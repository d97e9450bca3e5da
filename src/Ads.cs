/*
 * Wraps the Heyzap ad SDK for the game. Awake publishes this instance in the static _ and reads
 * the saved "AdsFree" flag. Start then starts the SDK, registers display listeners and launches
 * coroutines that keep ads fetched and show the banner. The adsEnabled setter saves the choice to
 * PlayerPrefs and starts or stops the banner and interstitial loops, while rewarded ads stay
 * usable either way. Callers set OnRewardAction and OnNoRewardAction before PlayRewardedAd, and
 * the incentivized listener invokes one of them once the ad ends.
 */
using UnityEngine;
using Heyzap;
using UnityEngine.Events;
using System.Collections;

public class Ads : MonoBehaviour
{
    /// <summary>
    /// Assigned to this instance in Awake; FreeRemoveAds and other classes reach the component
    /// through it.
    /// </summary>
    public static Ads _;
    public string HeyzapID = string.Empty;
    /// <summary>
    /// When true, a saved ads-free flag is ignored in Awake and Start opens the mediation test
    /// suite.
    /// </summary>
    public bool OpenMediationSuiteOnLaunch;

    /// <summary>
    /// Set from code before PlayRewardedAd; DoRewardAction and DoNoRewardAction invoke them from
    /// the incentivized listener.
    /// </summary>
    [HideInInspector]
    public UnityAction OnRewardAction;
    [HideInInspector]
    public UnityAction OnNoRewardAction;

    /// <summary>
    /// Starts true, so ads run unless Awake finds the saved ads-free flag.
    /// </summary>
    private bool _adsEnabled = true;

    /// <summary>
    /// Holds the mixer's "MasterVolume" read when a rewarded ad shows, so either result case can
    /// restore it.
    /// </summary>
    private float bufferVolumeMusic;

    public bool adsEnabled
    {
        get
        {
            return _adsEnabled;
        }

        set
        {
            _adsEnabled = value;

            // Disabling stops every coroutine on this component (Ketchapp, banner, interstitial
            // and reward loops), hides the banner, then restarts only reward polling so rewarded
            // ads keep working.
            if (!value)
            {
                PlayerPrefs.SetInt("AdsFree", 1);
                StopAllCoroutines();
                // Configure
                HZBannerAd.Hide();
                // Enable reward calls
                StartCoroutine(RewardRoutine());
            }
            else
            {
                // Enabling shows the banner at once and restarts the banner, interstitial and
                // reward loops.
                PlayerPrefs.SetInt("AdsFree", 0);
                // Configure
                PlayBannerAd();
                // Enable reward calls
                StartCoroutine(BannerRoutine());
                StartCoroutine(InterstitialRoutine());
                StartCoroutine(RewardRoutine());
            }
        }
    }

    public void FreeRemoveAds()
    {
        // Goes through the static instance, so it acts on whichever Ads object ran Awake last.
        _.adsEnabled = false;
    }

    private void Awake()
    {
        _ = this;

        // A stored 1 means ads were removed earlier; a missing key reads as 0 and leaves ads on.
        int value = PlayerPrefs.GetInt("AdsFree", 0);

        if (value > 0 && !OpenMediationSuiteOnLaunch)
        {
            // Awake runs before Start, so Start sees adsEnabled false and returns before the ad
            // loops and the interstitial and banner listeners.
            adsEnabled = false;
            return;
        }
    }

    void Start()
    {
        //Starts heyzap with your publisher id
        HeyzapAds.Start(HeyzapID, 0);

        // Reward polling starts whether or not ads are enabled.
        StartCoroutine(RewardRoutine());

        //Event from incentivized ad state
        HZIncentivizedAd.SetDisplayListener((adState, tag) => {
            Debug.Log("heyzap: incentivized: " + adState + ", " + tag);
            // While a rewarded ad shows, master volume is saved and set to -80 dB, the bottom of
            // Unity's mixer range; both result cases restore it before invoking the matching
            // callback.
            switch (adState)
            {
                case "show":
                    //Fetch a new incentivized ad
                    AudioController._.mixer.GetFloat("MasterVolume", out bufferVolumeMusic);
                    AudioController._.mixer.SetFloat("MasterVolume", -80);
                    // Fetching on "show" queues the next rewarded ad while this one plays.
                    HZIncentivizedAd.Fetch();
                    break;

                case "incentivized_result_incomplete":
                    //Access variable or do whatever here when user closed ad without completing
                    AudioController._.mixer.SetFloat("MasterVolume", bufferVolumeMusic);
                    DoNoRewardAction();
                    break;

                case "incentivized_result_complete":
                    //Access variable or do whatever here when user gets reward
                    AudioController._.mixer.SetFloat("MasterVolume", bufferVolumeMusic);
                    DoRewardAction();
                    break;
            }
        });

        // Ads-free mode skips the Ketchapp, banner and interstitial loops and the interstitial and
        // banner listeners.
        if (!adsEnabled)
        {
            return;
        }

        StartCoroutine(KetchappRoutine());

        //Start timer to play banner ad
        StartCoroutine(BannerRoutine());
        //Keep an interstitial ad fetched
        StartCoroutine(InterstitialRoutine());

        if (OpenMediationSuiteOnLaunch)
            HeyzapAds.ShowMediationTestSuite();

        //Event from interstitial ad state
        HZInterstitialAd.SetDisplayListener((adState, tag) => {
            Debug.Log("heyzap: interstitial: " + adState + ", " + tag);
            switch (adState)
            {
                // Fetching on "show" keeps a next interstitial ready for PlayInterstitialAd.
                case "show":
                    //Fetch a new ad
                    HZInterstitialAd.Fetch();
                    break;
                case "hide":
                    //Access variable or do whatever here when Interstitial is closed
                    break;
            }
        });


        //Event from banner ad state
        HZBannerAd.SetDisplayListener((adState, tag) => {
            Debug.Log("heyzap: banner: " + adState + ", " + tag);
            switch (adState)
            {
                // Banner states are only logged above; neither case acts.
                case "loaded":
                    break;
                case "error":
                    break;
            }
        });

    }

    public void PlayBannerAd()
    {
        // No-op when ads are disabled; otherwise shows the banner at the bottom with tag
        // "default".
        if (adsEnabled)
        {
            HZBannerShowOptions showOptions = new HZBannerShowOptions();
            showOptions.Tag = "default";
            showOptions.Position = "bottom";
            HZBannerAd.ShowWithOptions(showOptions);
        }
    }

    public void PlayInterstitialAd()
    {
        if (adsEnabled)
        {
            HZShowOptions showOptions = new HZShowOptions();
            showOptions.Tag = "default";

            // If no interstitial is fetched yet the call is skipped without retry;
            // InterstitialRoutine keeps fetching in the background.
            if (HZInterstitialAd.IsAvailable())
                HZInterstitialAd.ShowWithOptions(showOptions);
        }
    }

    /// <summary>
    /// Not gated by adsEnabled, so rewarded ads work in ads-free mode; the outcome arrives later
    /// through the incentivized listener.
    /// </summary>
    public void PlayRewardedAd()
    {
        HZIncentivizedShowOptions showOptions = new HZIncentivizedShowOptions();
        showOptions.Tag = "default";
        HZIncentivizedAd.ShowWithOptions(showOptions);
    }

    /// <summary>
    /// Checks every 3 s while ads are on; the first time ScoreController._.isInGame is false it
    /// requests the promo once and ends, and it also ends if ads get disabled.
    /// </summary>
    IEnumerator KetchappRoutine()
    {
        if (adsEnabled)
            while (adsEnabled)
            {
                yield return new WaitForSeconds(3f);

                if (adsEnabled)
                {
                    if (!ScoreController._.isInGame)
                    {
                        KetchappPromo.RequestKetchappPromo();
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
    }

    IEnumerator BannerRoutine()
    {
        // Waits 10 s, then calls PlayBannerAd up to 15 times at 1.1 s spacing, about 16.5 s,
        // stopping early if ads are disabled.
        yield return new WaitForSeconds(10);
        int counter = 0;

        //Show banner 15 times
        while ((adsEnabled && counter < 15))
        {
            counter++;
            yield return new WaitForSeconds(1.1f);
            PlayBannerAd();
        }

        yield return null;
    }

    IEnumerator RewardRoutine()
    {
        //This will continuously check if a reward ad is available and fetch a new one if it's not
        //It's sloppy but it allows us to also fetch a new reward ad if the menu is showing a new one
        while (true)
        {
            // Fetch only when nothing is loaded, checked every 5 s; the loop ends only when
            // StopAllCoroutines runs.
            if (!HZIncentivizedAd.IsAvailable())
            {
                HZIncentivizedAd.Fetch();
            }

            yield return new WaitForSeconds(5f);
        }
    }

    private IEnumerator InterstitialRoutine()
    {
        // Ends at the next 5 s check after adsEnabled turns false.
        while (adsEnabled)
        {
            if (!HZInterstitialAd.IsAvailable())
            {
                HZInterstitialAd.Fetch();
            }

            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Reports rewarded ads only; interstitial availability is not considered.
    /// </summary>
    public bool RewardAdReady()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public void DoRewardAction()
    {
        // Null check lets a reward complete with no subscriber set.
        if (OnRewardAction != null)
            OnRewardAction.Invoke();
    }

    public void DoNoRewardAction()
    {
        if (OnNoRewardAction != null)
            OnNoRewardAction.Invoke();
    }
}
