/*
 * These tests play runs to their end through scripted clicks and World.RunUntil, then check what
 * remains: the reload, the saved scores, the ad calls and the revive panel.
 * World.RunUntil(condition, seconds) is asserted true where the condition must come within that
 * time and false where it must not. Player, Dead and RevivePanel are properties, so they are read
 * afresh at each use and follow whatever scene is loaded at that moment. PlayerPrefs and
 * AdControl.ViewerClosesEarly are set before a run to pick the ad case.
 */
using System.Linq;
using Alrenix.Framework.Events;
using Heyzap;
using UnityEngine;
using Xunit;

/// <summary>
/// How a run ends: the reload with the scores saved, the interstitial, the revive offer.
/// </summary>
public class RoundTests
{
    private static PlayerController Player
    {
        get { return PlayerController._; }
    }

    private static bool Dead
    {
        get { return World.Field<bool>(Player, "dead"); }
    }

    private static GameObject RevivePanel
    {
        // The panel is the first child of ReviveUI, not ReviveUI itself.
        get { return ReviveUI._.transform.GetChild(0).gameObject; }
    }

    [Fact]
    public void TheRunEndsWithScoresSavedAndTheSceneReloadedUnderTheKeptManagers()
    {
        var world = new World();
        // These are kept before the run so that they can be compared by identity after the reload.
        ManagerManager managers = ManagerManager._;
        WorldCreator creator = WorldCreator._;
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => Dead, 40));
        int score = ScoreController._.score;
        Assert.True(score > 0);
        // A different WorldCreator instance marks the reload.
        Assert.True(World.RunUntil(() => WorldCreator._ != creator, 10));
        world.Run("wait 0.1");

        Assert.Equal(1, ScoreController._.runCounter);
        // The ManagerManager is the same object after the reload, and no second copy exists.
        Assert.Same(managers, ManagerManager._);
        Assert.Single(Engine.FindAll<ManagerManager>());
        Assert.Equal(score.ToString(), World.Text("LastScore"));
        Assert.Equal(score.ToString(), World.Text("BestScore"));
        // After a run, the mixer's MusicVolume is left at lowMusicLevel.
        AudioController._.mixer.GetFloat("MusicVolume", out float music);
        Assert.Equal(AudioController._.lowMusicLevel, music);

        // On relaunch, the coins, Score and TopScore equal what the run left, and the BestScore
        // text still shows that score.
        int coins = World.Stat("TotalCurrency");
        world.Start();
        Assert.Equal(coins, World.Stat("TotalCurrency"));
        Assert.Equal(score, World.Stat("Score"));
        Assert.Equal(score, World.Stat("TopScore"));
        Assert.Equal(score.ToString(), World.Text("BestScore"));
    }

    [Fact]
    public void EveryFourthRunShowsAnInterstitial()
    {
        var world = new World();
        // The counter starts at 2, so the run that takes it to 3 shows no interstitial and the one
        // that takes it to 4 does; the final check confirms 4.
        ScoreController._.runCounter = 2;
        world.Run("click PlayButton ButtonPressed");
        // Forty seconds lets the run end, and its log is then searched for the ad call.
        Assert.DoesNotContain("interstitial shown", world.Run("wait 40"));
        world.Run("click PlayButton ButtonPressed");
        Assert.Contains("interstitial shown", world.Run("wait 40"));
        Assert.Equal(4, ScoreController._.runCounter);
    }

    [Fact]
    public void ReviveButtonPlaysTheRewardedAdAndRespawnsOnPlatformThree()
    {
        var world = new World();
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => RevivePanel.activeSelf, 40));
        // Platform 3's centre is taken before the revive; the player must reappear
        // respawnDistanceFromEdge short of that centre on z.
        Vector3 platform = WorldCreator._.getCenter(WorldCreator._.GetObject(3).GetComponent<BoxCollider>());
        Assert.Contains("rewarded ad shown", world.Run("click ReviveUI ReviveButton"));

        Assert.False(RevivePanel.activeSelf);
        Assert.Equal(platform.z - Player.respawnDistanceFromEdge, Player.transform.position.z, 3);
        // The player stays there for 2 s without input, with music back at 0 and not dead, until a
        // tap carries it more than 2 past the platform centre.
        world.Run("wait 2");
        Assert.Equal(platform.z - Player.respawnDistanceFromEdge, Player.transform.position.z, 3);
        AudioController._.mixer.GetFloat("MusicVolume", out float music);
        Assert.Equal(0, music);
        Assert.False(Dead);
        world.Run("tap", "wait 1");
        Assert.True(Player.transform.position.z > platform.z + 2);
        Assert.True(ScoreController._.isInGame);
    }

    [Fact]
    public void NoReviveBelowTheShareOfTheTopScoreOrWithoutACompletedAd()
    {
        var world = new World();
        // With TopScore raised to 1000, the run's score falls short and the panel stays hidden
        // after the game ends.
        GameEventManager.Instance.Notify("OnScoreIncrease", new GameEventArgs(1000));
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => Dead, 40));
        Assert.True(World.RunUntil(() => !ScoreController._.isInGame, 2));
        Assert.False(RevivePanel.activeSelf);

        world = new World();
        // In a second World the ad viewer closes early, so the revive click leaves the game ended
        // and the panel is gone within 0.5 s.
        AdControl.ViewerClosesEarly = true;
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => RevivePanel.activeSelf, 40));
        world.Run("click ReviveUI ReviveButton");
        Assert.False(ScoreController._.isInGame);
        world.Run("wait 0.5");
        Assert.False(RevivePanel.activeSelf);
    }

    [Fact]
    public void APlayerWhoRemovedAdsCanStillBeRevived()
    {
        var world = new World();
        // The pref is set before world.Start, so the relaunch reads it and ads come up disabled.
        PlayerPrefs.SetInt("AdsFree", 1);
        world.Start();
        Assert.False(Ads._.adsEnabled);
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => RevivePanel.activeSelf, 40));
        world.Run("click ReviveUI ReviveButton");
        Assert.False(RevivePanel.activeSelf);
        // Even with ads off, the revive button closes the panel and puts the player into the state
        // after a revive.
        Assert.True(World.Field<bool>(Player, "waitingAfterRevive"));
    }
}
