// Stand-in for the Heyzap ad service (a plain stand-in: no ad network is reached). Fetch makes one
// ad available; showing prints what is shown, calls the display listener and uses the ad up.
using System;
using UnityEngine;

namespace Heyzap
{
    public delegate void AdDisplayListener(string state, string tag);

    public class HZShowOptions
    {
        public string Tag { get; set; }
    }

    public class HZIncentivizedShowOptions : HZShowOptions
    {
    }

    public class HZBannerShowOptions : HZShowOptions
    {
        public string Position { get; set; }
    }

    public static class HeyzapAds
    {
        public static void Start(string publisherId, int options)
        {
            Console.WriteLine("[ads] started with publisher id " + publisherId);
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("[ads] mediation test suite");
        }
    }

    public static class HZInterstitialAd
    {
        internal static bool available;
        internal static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            available = true;
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void ShowWithOptions(HZShowOptions options)
        {
            if (available)
            {
                available = false;
                Console.WriteLine("[ads] interstitial shown");
                listener?.Invoke("show", options.Tag);
                listener?.Invoke("hide", options.Tag);
            }
        }
    }

    public static class HZIncentivizedAd
    {
        internal static bool available;
        internal static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            available = true;
        }

        public static bool IsAvailable()
        {
            return available;
        }

        /// <summary>
        /// The viewer watches to the end unless the host has set AdControl.ViewerClosesEarly.
        /// </summary>
        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            if (available)
            {
                available = false;
                Console.WriteLine("[ads] rewarded ad shown");
                listener?.Invoke("show", options.Tag);
                listener?.Invoke(AdControl.ViewerClosesEarly ? "incentivized_result_incomplete" : "incentivized_result_complete", options.Tag);
                listener?.Invoke("hide", options.Tag);
            }
        }
    }

    public static class HZBannerAd
    {
        internal static bool showing;
        internal static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            if (!showing)
            {
                showing = true;
                Console.WriteLine("[ads] banner shown at " + options.Position);
                listener?.Invoke("loaded", options.Tag);
            }
        }

        public static void Hide()
        {
            if (showing)
            {
                showing = false;
                Console.WriteLine("[ads] banner hidden");
            }
        }
    }

    /// <summary>
    /// The host's side of the ad stand-in, not part of the imitated API.
    /// </summary>
    public static class AdControl
    {
        public static bool ViewerClosesEarly { get; set; }

        public static void Reset()
        {
            ViewerClosesEarly = false;
            HZInterstitialAd.available = HZIncentivizedAd.available = HZBannerAd.showing = false;
            HZInterstitialAd.listener = HZIncentivizedAd.listener = HZBannerAd.listener = null;
        }
    }
}
