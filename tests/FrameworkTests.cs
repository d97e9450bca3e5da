/*
 * Each test builds a fresh World and then works through the game's static instances, such as
 * GameEventManager.Instance, StatManager.Instance and AudioController._. These tests cover the
 * event bus, the stat store, the floor walls, coroutine cancelling and the lava that follows the
 * camera. World.Run takes scripted steps ("wait", "key", "click") and World.Stat, World.Walls and
 * World.Field read state back by name. world.Start() relaunches on the same World, which is how
 * the stats test sees what SaveAllStats kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Module.IAP;
using MovementEffects;
using UnityEngine;
using Xunit;

/// <summary>
/// Events, stats and the small helpers.
/// </summary>
public class FrameworkTests
{
    [Fact]
    public void EventsReachTheirSubscribersUntilTheyUnsubscribeEvenWhileNotified()
    {
        // The World is not kept; from here on the test uses only GameEventManager.Instance.
        new World();
        var heard = new List<string>();
        // It is declared null first so that the lambda can name itself when it unsubscribes.
        EventHandler<GameEventArgs> once = null;
        once = (sender, args) =>
        {
            heard.Add("once " + args.GetArg(0));
            // Unsubscribing inside its own notification must neither throw nor skip the next
            // handler, so "always 1" still follows "once 1".
            GameEventManager.Instance.Unsubscribe("Ping", once);
        };
        GameEventManager.Instance.Subscribe("Ping", once);
        GameEventManager.Instance.Subscribe("Ping", (sender, args) => heard.Add("always " + args.GetArg(0)));
        GameEventManager.Instance.Notify("Ping", new GameEventArgs(1));
        GameEventManager.Instance.Notify("Ping", new GameEventArgs(2));
        // An event with no subscribers must add nothing to the list.
        GameEventManager.Instance.Notify("Other", new GameEventArgs(3));
        // Ping 1 reaches both handlers in subscription order and ping 2 reaches only the remaining
        // one, which gives three entries.
        Assert.Equal(new[] { "once 1", "always 1", "always 2" }, heard);
    }

    [Fact]
    public void EventSubscriberForwardsItsEventAcrossReloadsAndEventDataListsNames()
    {
        var world = new World();
        // The event is raised only after the R key and a short wait, so the handler that plays the
        // reward sound must be the one alive after that step.
        world.Run("key R", "wait 0.1");
        // The clip is cleared first, so the Same check proves that this notify set it and that it
        // is not a leftover.
        AudioController._.sfxSource1.clip = null;
        GameEventManager.Instance.Notify(IAPEvents.onProductBought, new GameEventArgs(new object[0]));
        Assert.Same(AudioController._.currencyrewardclaim, AudioController._.sfxSource1.clip);
        Assert.Empty(Engine.Errors);

        Assert.Contains("UpdateCurrency", world.Scene.Events.GetEventNames());
        // A freshly created EventData lists no names, while the scene's one includes
        // UpdateCurrency.
        Assert.Empty(ScriptableObject.CreateInstance<EventData>().GetEventNames());
    }

    [Fact]
    public void StatsFollowTheirRulesAndAreSavedForTheNextLaunch()
    {
        var world = new World();
        GameEventManager events = GameEventManager.Instance;
        // UpdateScore replaces the value: 5 and then 3 leaves Score at 3.
        events.Notify("UpdateScore", new GameEventArgs(5));
        events.Notify("UpdateScore", new GameEventArgs(3));
        // OnScoreIncrease keeps the highest value: 9 and then 4 leaves TopScore at 9.
        events.Notify("OnScoreIncrease", new GameEventArgs(9));
        events.Notify("OnScoreIncrease", new GameEventArgs(4));
        // TotalCurrency ends at 87, which is the 75 a new World starts with (see MenuTests) plus 2
        // plus 10.
        events.Notify("UpdateCurrency", new GameEventArgs(2));
        events.Notify("RewardTotalCurrency", new GameEventArgs(10));
        Assert.Equal(3, World.Stat("Score"));
        Assert.Equal(9, World.Stat("TopScore"));
        Assert.Equal(87, World.Stat("TotalCurrency"));
        // An unknown stat name gives a value of type Null rather than throwing.
        Assert.Equal(StatDataType.Null, StatManager.Instance.GetStatValue("Unknown").type);
        // HasCurrency(88) is false while 87 is held, one short.
        Assert.False(StatManager.Instance.GetStatFromName("TotalCurrency").HasCurrency(88));

        // After the relaunch, all three stats must come back as they were saved here.
        StatManager.Instance.SaveAllStats();
        world.Start();
        Assert.Equal(3, World.Stat("Score"));
        Assert.Equal(9, World.Stat("TopScore"));
        Assert.Equal(87, World.Stat("TotalCurrency"));
    }

    [Fact]
    public void FloorWallsFollowTheKeysAndPlatformsAreNumbered()
    {
        var world = new World();
        // Wall values are compared rounded to whole numbers: -45 at 0.5 s after S, then -90 after
        // 0.6 s more, so the turn is spread over about a second.
        world.Run("wait 0.1", "key S", "wait 0.5");
        Assert.All(World.Walls, x => Assert.Equal(-45f, x, 0));
        world.Run("wait 0.6");
        Assert.All(World.Walls, x => Assert.Equal(-90f, x));
        // The A key turns the walls back to 0 within 1.1 s.
        world.Run("key A", "wait 1.1");
        Assert.All(World.Walls, x => Assert.Equal(0f, x));

        // The activeObjects list of WorldCreator is read by name through World.Field.
        List<GameObject> platforms = World.Field<List<GameObject>>(WorldCreator._, "activeObjects");
        // The 16 starting platforms carry SpawnDebugger ids 0 to 15 in list order.
        Assert.Equal(Enumerable.Range(0, 16), platforms.Select(p => p.GetComponent<SpawnDebugger>().id));
    }

    [Fact]
    public void CancelWithStopsACoroutineOnceItsObjectIsInactiveOrGone()
    {
        var world = new World();
        var watched = new GameObject("Watched");
        var other = new GameObject("Other");
        int steps = 0;
        // It counts one step per yield and has no end of its own, so only CancelWith can stop it.
        IEnumerator<float> Count()
        {
            while (true)
            {
                steps++;
                yield return 0;
            }
        }
        Timing.RunCoroutine(Count().CancelWith(watched));
        world.Run("wait 0.1");
        Assert.True(steps > 3);
        // Deactivating the object, without destroying it, is enough: the count must not move over
        // the next 0.1 s.
        watched.SetActive(false);
        int stopped = steps;
        world.Run("wait 0.1");
        Assert.Equal(stopped, steps);

        steps = 0;
        // With two objects given, destroying one of them must stop the coroutine while Third still
        // exists.
        Timing.RunCoroutine(Count().CancelWith(other, new GameObject("Third")));
        world.Run("wait 0.1");
        UnityEngine.Object.Destroy(other);
        // The count is sampled only after this short wait, so steps taken while the destroy
        // settles are not held against it.
        world.Run("wait 0.02");
        stopped = steps;
        world.Run("wait 0.1");
        Assert.True(stopped > 3);
        Assert.Equal(stopped, steps);
    }

    [Fact]
    public void TheLavaFollowsOnXAndZAtItsOwnHeight()
    {
        var world = new World();
        Transform lava = Engine.Find("Lava").transform;
        Transform camera = Engine.Find("Main Camera").transform;
        // The z offset from the camera is taken before play; after the camera has moved forward it
        // must hold to three decimals, while the lava's y stays 0.
        float offset = lava.position.z - camera.position.z;
        world.Run("click PlayButton ButtonPressed", "wait 2");
        Assert.True(camera.position.z > 0);
        Assert.Equal(offset, lava.position.z - camera.position.z, 3);
        Assert.Equal(0f, lava.position.y);
    }
}
