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

    /// <summary>
    /// One ad kind: available once fetched, used up when shown.
    /// </summary>
    internal class AdUnit
    {
        internal bool available;
        internal AdDisplayListener listener;

        internal void Show(string kind, string tag, string result)
        {
            if (available)
            {
                available = false;
                Console.WriteLine("[ads] " + kind + " shown");
                listener?.Invoke("show", tag);
                if (result != null)
                {
                    listener?.Invoke(result, tag);
                }
                listener?.Invoke("hide", tag);
            }
        }
    }

    public static class HZInterstitialAd
    {
        internal static AdUnit unit = new AdUnit();

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            unit.listener = displayListener;
        }

        /// <summary>
        /// Marks the ad ready at once and tells the listener nothing, as the incentivized Fetch
        /// below also does; the Heyzap SDK fetches over the network and reports the outcome later
        /// through the display listener with "available" or "fetch_failed".
        /// </summary>
        public static void Fetch()
        {
            unit.available = true;
        }

        public static bool IsAvailable()
        {
            return unit.available;
        }

        public static void ShowWithOptions(HZShowOptions options)
        {
            unit.Show("interstitial", options.Tag, null);
        }
    }

    public static class HZIncentivizedAd
    {
        internal static AdUnit unit = new AdUnit();

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            unit.listener = displayListener;
        }

        public static void Fetch()
        {
            unit.available = true;
        }

        public static bool IsAvailable()
        {
            return unit.available;
        }

        /// <summary>
        /// The viewer watches to the end unless the host has set AdControl.ViewerClosesEarly.
        /// </summary>
        public static void ShowWithOptions(HZIncentivizedShowOptions options)
        {
            unit.Show("rewarded ad", options.Tag, AdControl.ViewerClosesEarly ? "incentivized_result_incomplete" : "incentivized_result_complete");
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
            HZInterstitialAd.unit = new AdUnit();
            HZIncentivizedAd.unit = new AdUnit();
            HZBannerAd.showing = false;
            HZBannerAd.listener = null;
        }
    }
}
