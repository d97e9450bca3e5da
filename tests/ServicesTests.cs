using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alrenix.Framework.Events;
using Alrenix.Module.IAP;
using Alrenix.Module.Leaderboard;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// Ads, purchases, leaderboards and sharing, through their stand-ins.
/// </summary>
public class ServicesTests
{
    private static List<string> Listen(params string[] eventNames)
    {
        var heard = new List<string>();
        foreach (string name in eventNames)
        {
            GameEventManager.Instance.Subscribe(name, (sender, args) => heard.Add(name));
        }
        return heard;
    }

    [Fact]
    public void AdsRunUntilRemovedAndTheAdFreeFlagHoldsAtTheNextLaunch()
    {
        var world = new World();
        string output = world.Run("wait 12");
        Assert.Contains("[promo] promo requested", output);
        Assert.Contains("[ads] banner shown", output);
        Assert.True(HZInterstitialAd.IsAvailable());
        Assert.True(HZIncentivizedAd.IsAvailable());
        Assert.Equal("Ads on", World.Text("AdsState"));

        ScoreController._.runCounter = 1;
        Assert.Contains("square fetched", world.Run("key R", "wait 0.1"));
        ScoreController._.runCounter = 3;
        Assert.Contains("square shown", world.Run("key R", "wait 0.1"));

        Assert.Contains("banner hidden", world.Run("click Managers FreeRemoveAds", "wait 0.1"));
        Assert.Equal("Ads off", World.Text("AdsState"));

        world.Start();
        output = world.Run("wait 12");
        Assert.DoesNotContain("banner shown", output);
        Assert.DoesNotContain("promo requested", output);
        Assert.False(HZInterstitialAd.IsAvailable());
        Assert.True(HZIncentivizedAd.IsAvailable());
        Assert.Equal("Ads off", World.Text("AdsState"));
    }

    [Fact]
    public void AnUnpaidPurchaseGrantsNothing()
    {
        var world = new World();
        List<string> heard = Listen(IAPEvents.onProductBought, IAPEvents.onAdsDisabled, IAPEvents.onProductRestored);
        Assert.Contains("not paid", world.Run("click MainMenu DoBuyIAP", "click BuyButton DoIAP 1", "click Settings OnRestorePurchasesPressed"));
        Assert.True(Ads._.adsEnabled);
        Assert.False(IAPManager.Instance.listOfProducts[0].isPurchased);
        Assert.False(ES2.Load<bool>("RemoveAds_IsPurchased"));
        Assert.Equal(75, World.Stat("TotalCurrency"));
        Assert.Empty(heard);
    }

    [Fact]
    public void APaidPurchaseRemovesAdsSavesTheProductAndPaysTheCurrencyPack()
    {
        var world = new World();
        List<string> heard = Listen(IAPEvents.onProductBought, ProductPurchaseTypeEvent.onProductPurchased, IAPEvents.onAdsDisabled, IAPEvents.onProductRestored);
        StoreControl.Paid = true;
        world.Run("click Settings OnRemoveAdsPressed");
        Assert.False(Ads._.adsEnabled);
        Assert.True(ES2.Load<bool>("RemoveAds_IsPurchased"));
        Assert.Equal(new[] { ProductPurchaseTypeEvent.onProductPurchased, IAPEvents.onAdsDisabled, IAPEvents.onProductBought }, heard);

        world.Run("click BuyButton DoIAP 1");
        Assert.Equal(575, World.Stat("TotalCurrency"));
        Assert.Equal("575", World.Text("Coins"));

        heard.Clear();
        Assert.Contains("Purchase successfully restored", world.Run("click Settings OnRestorePurchasesPressed"));
        Assert.Contains(IAPEvents.onProductRestored, heard);
        Assert.Equal(575, World.Stat("TotalCurrency"));
        world.Start();
        Assert.Equal(575, World.Stat("TotalCurrency"));
    }

    [Fact]
    public void PricesAreCachedAndTheCacheIsUsedWhenTheStoreErrs()
    {
        var world = new World();
        BillingManager billing = IAPManager.Instance.billing;
        Assert.Equal(new[] { "1.99", "0.99" }, billing.prices);
        Assert.Equal(billing.prices, ES2.LoadList<string>("unLocalizedPrices"));

        ES2.Save(new List<string> { "2.49", "1.49" }, "unLocalizedPrices");
        StoreControl.StoreError = "store unreachable";
        world.Run("click Settings OnRestorePurchasesPressed");
        Assert.Equal(new[] { "2.49", "1.49" }, billing.prices);
    }

    [Fact]
    public void LeaderboardsSignInAndShowTheScoresTheirEventsReport()
    {
        var world = new World();
        world.Run("wait 0.1");
        Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
        Assert.Equal(1, PlayerPrefs.GetInt("MGTDidSignIn"));
        GameEventManager.Instance.Notify("OnScoreIncrease", new GameEventArgs(14));
        GameEventManager.Instance.Notify("OnScoreIncrease", new GameEventArgs(9));
        GameEventManager.Instance.Notify("Achievement", new GameEventArgs(29, 100));
        GameEventManager.Instance.Notify("Challenge", new GameEventArgs(6, 10));
        string board = world.Run("click LeaderboardButton OnButtonPress");
        Assert.Contains("[leaderboard Highscore]", board);
        Assert.Contains("1. Player 14", board);
        Assert.DoesNotContain("2. Player", board);

        world.Run("click Managers LoadScore");
        ChimpLeaderBoard[] boards = Leaderboards.Instance.leaderboards;
        Assert.Equal(14, boards[0].scores[0].Value);
        Assert.Equal(29, boards[2].scores[0].Value);
        Assert.Equal(6, boards[3].scores[0].Value);

        world.Start();
        world.Run("wait 0.1");
        Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
        new GameObject("Test").AddComponent<TestLeaderboards>();
        world.Run("wait 2.5", "click Managers LoadScore");
        Assert.Equal(20, Leaderboards.Instance.leaderboards[1].scores[0].Value);
    }

    [Fact]
    public void ShareSavesTheScreenshotAndOpensTheShareSheet()
    {
        var world = new World();
        GameEventManager.Instance.Notify("UpdateScore", new GameEventArgs(12));
        string output = world.Run("click ShareButton OnButtonPress", "wait 0.1");
        byte[] png = File.ReadAllBytes(Path.Combine(world.SavePath, "screenshot.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(new byte[] { 0, 0, 1, 244, 0, 0, 1, 244 }, png.Skip(16).Take(8));
        Assert.Contains("[share] OMG! I scored 12 points in #JellyEscape ! Can you beat my score? http://download.example/app!", output);
        Assert.Contains("screenshot.png", output);
        Assert.False(Engine.Find("ShareScreenshot").activeSelf);

        world.Run("click ShareScreenshot SaveScreenshotWidget", "wait 0.1");
        Assert.Equal(500, Engine.Find("WidgetImage").GetComponent<RawImage>().texture.width);
        Assert.False(Engine.Find("TopBar").activeSelf);
    }
}
