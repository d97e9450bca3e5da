/*
 * These tests play single runs from a fresh World and measure the player, the camera, the
 * platforms, the floor tiles, the lava, the pickups and the speed against fixed numbers. Most of
 * them click PlayButton ButtonPressed and then advance with wait steps or World.RunUntil, reading
 * private fields such as yspeed, grounded and extraJumpTimer by name through World.Field. yspeed
 * counts a fall as positive: a jump turns it negative, and after death it stays at or above 0
 * while the body sinks. Near, Far and Lava turn a platform's collider and the lava controller's
 * state into plain values for the asserts.
 */
using System.Collections.Generic;
using System.Linq;
using Alrenix.Framework.Events;
using UnityEngine;
using Xunit;

/// <summary>
/// The run itself: start, jump, score, world, lava, blocking, pickups, tutorial.
/// </summary>
public class RunTests
{
    private static PlayerController Player
    {
        get { return PlayerController._; }
    }

    /// <summary>
    /// The player's world y; a player standing on a platform reads 1 in these tests.
    /// </summary>
    private static float Y
    {
        get { return Player.transform.position.y; }
    }

    [Fact]
    public void PlayButtonStartsTheRun()
    {
        var world = new World();
        // Score is set to 7 before the start, so the 0 at the end proves that starting resets it.
        GameEventManager.Instance.Notify("UpdateScore", new GameEventArgs(7));
        AudioController._.mixer.GetFloat("MusicVolume", out float before);
        world.Run("click PlayButton ButtonPressed");
        // These are taken right after the click; one second later, both the player and the camera
        // must have moved 3.8 to 4.5 forward.
        float z = Player.transform.position.z;
        float cameraZ = Player.mainCamera.transform.position.z;
        world.Run("wait 1");
        AudioController._.mixer.GetFloat("MusicVolume", out float after);

        Assert.True(ScoreController._.isInGame);
        Assert.InRange(Player.transform.position.z - z, 3.8f, 4.5f);
        Assert.InRange(Player.mainCamera.transform.position.z - cameraZ, 3.8f, 4.5f);
        // The music volume goes from -40 in the menu to 0 in the run.
        Assert.Equal(-40, before);
        Assert.Equal(0, after);
        Assert.Equal(0, World.Stat("Score"));
    }

    [Fact]
    public void TapJumpsAndThePlayerLandsOnThePlatform()
    {
        var world = new World();
        // Within 0.2 s of the tap the player is above 1.5 and the jump clip has played; a second
        // later it is back at y 1 with one of the landing clips.
        world.Run("click PlayButton ButtonPressed", "wait 0.3", "tap", "wait 0.2");
        Assert.True(Y > 1.5f);
        Assert.Same(AudioController._.jumpClip, AudioController._.sfxSource1.clip);

        world.Run("wait 1");
        Assert.Equal(1f, Y, 2);
        Assert.Contains(AudioController._.sfxSource1.clip, AudioController._.landingClips);
    }

    [Fact]
    public void TapsInTheAirAreQueuedOnlyNearLandingAndJustOffAnEdgeStillJump()
    {
        var world = new World();
        world.Run("click PlayButton ButtonPressed", "wait 0.2", "tap");
        // This waits for a fast fall (yspeed above 5) below y 1.5, close to the platform; the tap
        // there must give a new jump, seen 0.2 s after landing as y above 1.5.
        Assert.True(World.RunUntil(() => World.Field<float>(Player, "yspeed") > 5f && Y < 1.5f, 1));
        world.Run("tap");
        Assert.True(World.RunUntil(() => World.Field<bool>(Player, "lastGrounded"), 1));
        world.Run("wait 0.2");
        Assert.True(Y > 1.5f);

        // The same tap made while still above 1.8 during the fall is dropped, and the player stays
        // on the platform at y 1.
        Assert.True(World.RunUntil(() => World.Field<float>(Player, "yspeed") > 0f && Y > 1.8f, 1));
        world.Run("tap");
        Assert.True(World.RunUntil(() => World.Field<bool>(Player, "lastGrounded"), 1));
        world.Run("wait 0.2");
        Assert.Equal(1f, Y, 2);

        world = new World();
        world.Run("click PlayButton ButtonPressed");
        // This waits until the player has left an edge and is falling while extraJumpTimer still
        // runs; a tap then turns yspeed negative, a jump started in the air.
        Assert.True(World.RunUntil(() => !World.Field<bool>(Player, "grounded") && World.Field<float>(Player, "yspeed") > 0 && World.Field<float>(Player, "extraJumpTimer") > 0, 30));
        world.Run("tap", "wait 0.02");
        Assert.True(World.Field<float>(Player, "yspeed") < 0);
    }

    [Fact]
    public void EachPlatformPassedAddsAPointOnTheHud()
    {
        var world = new World();
        // Six seconds of play give 3 to 8 points, and the HUD text shows the exact score.
        world.Run("click PlayButton ButtonPressed", "wait 6");
        Assert.InRange(ScoreController._.score, 3, 8);
        Assert.Equal(ScoreController._.score.ToString(), World.Text("Score"));
    }

    [Fact]
    public void WorldSpawnsPlatformsAndTilesAheadAndCollectsWhatThePlayerPassed()
    {
        var world = new World();
        WorldCreator creator = WorldCreator._;
        List<GameObject> platforms = World.Field<List<GameObject>>(creator, "activeObjects");
        // There are 16 platforms at the start, and each gap from one platform's far edge to the
        // next one's near edge is 0 or 1.5, within 0.01.
        Assert.Equal(16, platforms.Count);
        for (int i = 1; i < platforms.Count; i++)
        {
            float gap = Near(platforms[i]) - Far(platforms[i - 1]);
            Assert.True(System.Math.Abs(gap) < 0.01f || System.Math.Abs(gap - 1.5f) < 0.01f, "gap " + gap);
        }
        // Neighbouring floor tiles are 10 apart on z.
        for (int i = 1; i < creator.ActiveFloors.Count; i++)
        {
            Assert.Equal(10f, creator.ActiveFloors[i].transform.position.z - creator.ActiveFloors[i - 1].transform.position.z, 3);
        }
        Assert.NotEmpty(creator.stateSwitchTriggerPositions);
        // The switch positions exist and are sorted in ascending order.
        Assert.Equal(creator.stateSwitchTriggerPositions.OrderBy(z => z), creator.stateSwitchTriggerPositions);

        // Space adds one platform, so 16 becomes 17.
        world.Run("key Space", "wait 0.02");
        Assert.Equal(17, platforms.Count);

        // These are kept to check their removal later; == null is used because, for Unity objects,
        // it is also true once an object is destroyed.
        GameObject first = platforms[0];
        GameObject firstFloor = creator.ActiveFloors[0];
        world.Run("click PlayButton ButtonPressed", "wait 8");
        Assert.True(first == null);
        Assert.True(firstFloor == null);
        // After 8 s of play there are 16 platforms again, each ending beyond the
        // GarbageCollector's z, and 10 floor tiles.
        Assert.Equal(16, platforms.Count);
        float collector = Engine.FindAll<GarbageCollector>()[0].transform.position.z;
        Assert.All(platforms, p => Assert.True(Far(p) > collector));
        Assert.Equal(10, creator.ActiveFloors.Count);

        // R followed by a short wait brings a new WorldCreator, so the scene has been reloaded.
        world.Run("key R", "wait 0.05");
        Assert.NotSame(creator, WorldCreator._);
    }

    private static float Near(GameObject platform)
    {
        // The collider depth is taken unscaled: a centre at z 10 with size.z 4 gives a near edge
        // at 8 and a far edge at 12.
        return platform.transform.position.z - platform.GetComponent<BoxCollider>().size.z / 2;
    }

    private static float Far(GameObject platform)
    {
        return platform.transform.position.z + platform.GetComponent<BoxCollider>().size.z / 2;
    }
    private static bool Lava
    {
        // It compares the lava controller's currentState with the Lava value of
        // WorldCreator.levelState.
        get { return World.Field<WorldCreator.levelState>(LavaFloorController._, "currentState") == WorldCreator.levelState.Lava; }
    }

    [Fact]
    public void FloorTurnsToLavaAndBackAtTheSwitchPositions()
    {
        var world = new World();
        Transform lavaPlane = Engine.Find("LavaPlane").transform;
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => Lava, 20));
        Assert.NotNull(Engine.Find("FloorIsLava(Clone)"));
        // The tiles present now are kept, so that the first tile spawned after the switch can be
        // told apart.
        List<GameObject> tilesBefore = WorldCreator._.ActiveFloors.ToList();
        world.Run("wait 1.1");
        // At 1.1 s into the lava phase, the plane sits at local y 0.25, the walls at -90, the fog
        // at alpha 1 with red 0.8, and the lava loop plays at volume 1.
        Assert.Equal(0.25f, lavaPlane.localPosition.y, 3);
        Ray fromPlatformTop = new Ray(new Vector3(0, 1.001f, Player.transform.position.z), Vector3.down);
        // A ray cast down from just above the platform top at the player's z must find no Lava
        // collider within 0.2 times timeScaleLimit.
        Assert.DoesNotContain(Physics.RaycastAll(fromPlatformTop, 0.2f * Player.timeScaleLimit), hit => hit.collider.tag == "Lava");
        Assert.All(World.Walls, x => Assert.Equal(-90f, x));
        Assert.Equal(1f, LavaFloorController._.fogScript.alpha);
        Assert.Equal(0.8f, RenderSettings.fogColor.r, 3);
        Assert.Same(AudioController._.lavaClip, AudioController._.sfxSource2.clip);
        Assert.Equal(1f, AudioController._.sfxSource2.volume);
        // Tiles spawned during the lava phase keep the walls at -90, and 3 s later the FloorIsLava
        // clone is gone.
        Assert.True(World.RunUntil(() => WorldCreator._.ActiveFloors.Except(tilesBefore).Any(), 10));
        Assert.All(World.Walls, x => Assert.Equal(-90f, x));
        world.Run("wait 3");
        Assert.True(Engine.Find("FloorIsLava(Clone)") == null);

        Assert.True(World.RunUntil(() => !Lava, 20));
        world.Run("wait 1.1");
        // Back to normal: the plane is at -1.1, the walls at 0, the fog at alpha 0 with red 0.5,
        // and the lava sound is silent.
        Assert.Equal(-1.1f, lavaPlane.localPosition.y, 3);
        Assert.All(World.Walls, x => Assert.Equal(0f, x));
        Assert.Equal(0f, LavaFloorController._.fogScript.alpha);
        Assert.Equal(0.5f, RenderSettings.fogColor.r, 3);
        Assert.Equal(0f, AudioController._.sfxSource2.volume);
        Player.Die(false, false);
        // After death, the lava sound must not rise again within 2 s.
        Assert.False(World.RunUntil(() => AudioController._.sfxSource2.volume > 0f, 2));
    }

    [Fact]
    public void LavaCostsAHeartAndBouncesThePlayerUp()
    {
        var world = new World();
        world.Run("click PlayButton ButtonPressed");
        int hearts = Player.hearts;
        // The lambda raises hearts to the highest count seen, so a pickup does not hide a loss:
        // for example, with 3, then a pickup to 4, then lava down to 3, the check 3 < 4 is true.
        Assert.True(World.RunUntil(() => Player.hearts < (hearts = System.Math.Max(hearts, Player.hearts)), 30));
        Assert.NotNull(Engine.Find("Lost Heart(Clone)"));
        Assert.Same(AudioController._.lavaHitClip, AudioController._.sfxSource6.clip);
        // Within 0.5 s the player is above 1.5, bounced up, and still alive.
        Assert.True(World.RunUntil(() => Y > 1.5f, 0.5f));
        Assert.False(World.Field<bool>(Player, "dead"));
    }

    [Fact]
    public void WithNoHeartsLeftLavaKillsAndTheBodySinks()
    {
        var world = new World();
        // A TopScore of 1000 keeps the revive panel away (see RoundTests), so the death runs on to
        // the end of the game.
        GameEventManager.Instance.Notify("OnScoreIncrease", new GameEventArgs(1000));
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => Lava, 20));
        Player.hearts = 0;
        // The tap comes after extraJumpTimer has run out, unlike in the edge jump tested earlier.
        Assert.True(World.RunUntil(() => !World.Field<bool>(Player, "grounded") && World.Field<float>(Player, "extraJumpTimer") <= 0f, 30));
        world.Run("tap");
        Assert.True(World.RunUntil(() => World.Field<bool>(Player, "dead"), 30));
        float y = Y;
        world.Run("wait 0.05");
        // From death on, yspeed stays at or above 0 and the body drops more than 2.5 before the
        // game ends; the death particles show and hearts stay at 0.
        Assert.True(World.Field<float>(Player, "yspeed") >= 0f);
        Assert.True(Player.deathParticles.activeSelf);
        Assert.True(World.RunUntil(() => !ScoreController._.isInGame, 3));
        Assert.True(Y < y - 2.5f);
        Assert.Equal(0, Player.hearts);
    }

    [Fact]
    public void ABlockedPlayerDiesOnceTheCameraIsTooFarAhead()
    {
        var world = new World();
        world.Run("click PlayButton ButtonPressed");
        Assert.True(World.RunUntil(() => World.Field<bool>(Player, "stuck"), 30));
        float z = Player.transform.position.z;
        // Once stuck, the player's z holds still until death within 5 s; at death, cameraAhead is
        // longer than maxPosBehindCamera and no death particles show.
        Assert.True(World.RunUntil(() => World.Field<bool>(Player, "dead"), 5));
        Assert.Equal(z, Player.transform.position.z, 3);
        Assert.True(World.Field<Vector3>(Player, "cameraAhead").magnitude > Player.maxPosBehindCamera);
        Assert.False(Player.deathParticles.activeSelf);
    }

    [Fact]
    public void PickupsAddHeartsAndCoinsAndGoBackToTheirOwnPools()
    {
        var world = new World();
        world.Run("click PlayButton ButtonPressed");
        // Hearts above 3 and coins above 75 show that a heart and a coin were picked up, and the
        // HUD texts match.
        Assert.True(World.RunUntil(() => Player.hearts > 3, 20));
        Assert.Equal(Player.hearts.ToString(), World.Text("Hearts"));
        Assert.True(World.RunUntil(() => World.Stat("TotalCurrency") > 75, 20));
        Assert.Equal("76", World.Text("Coins"));

        List<GameObject> pooledCoins = World.Field<List<GameObject>>(WorldCreator._, "inactiveCurrency");
        Assert.True(World.RunUntil(() => pooledCoins.Count > 0, 1));
        // A coin returned to inactiveCurrency must be in neither inactiveHearts nor
        // activeCurrency.
        GameObject coin = pooledCoins[0];
        Assert.DoesNotContain(coin, World.Field<List<GameObject>>(WorldCreator._, "inactiveHearts"));
        Assert.DoesNotContain(coin, World.Field<List<GameObject>>(WorldCreator._, "activeCurrency"));

        List<GameObject> pooledHearts = World.Field<List<GameObject>>(WorldCreator._, "inactiveHearts");
        Assert.True(World.RunUntil(() => pooledHearts.Count > 0, 1));
        GameObject heart = pooledHearts[0];
        // Within 60 s both pooled objects are active again, and reuse must leave their collider
        // and renderer enabled.
        Assert.True(World.RunUntil(() => coin.activeSelf && heart.activeSelf, 60));
        Assert.All(new[] { coin, heart }, p => Assert.True(p.GetComponent<SphereCollider>().enabled && p.GetComponent<MeshRenderer>().enabled));
    }

    [Fact]
    public void TheRunSpeedsUpToTheLimitAndStaysThere()
    {
        var world = new World();
        world.Run("click PlayButton ButtonPressed");
        // With playTimeMaxSpeed cut to 1, once playTime passes 2, Time.timeScale must equal
        // timeScaleLimit to three decimals.
        Player.playTimeMaxSpeed = 1;
        Assert.True(World.RunUntil(() => World.Field<float>(Player, "playTime") > 2, 5));
        Assert.Equal(Player.timeScaleLimit, Time.timeScale, 3);
    }

    [Fact]
    public void TheTutorialShowsOnTheFirstRunOnly()
    {
        var world = new World();
        GameObject panel = Engine.Find("TutorialPanel");
        // The panel is up at 0.1 s and at 2.4 s after the start, and gone at 2.7 s.
        world.Run("click PlayButton ButtonPressed", "wait 0.1");
        Assert.True(panel.activeSelf);
        world.Run("wait 2.3");
        Assert.True(panel.activeSelf);
        world.Run("wait 0.3");
        Assert.False(panel.activeSelf);

        world.Run("key R", "wait 0.1", "click PlayButton ButtonPressed", "wait 0.1");
        // After the reload the panel is looked up again, and on the second run it stays hidden.
        Assert.False(Engine.Find("TutorialPanel").activeSelf);
    }
}
