/*
 * These tests check the settings panel, the main menu, the character swap and the audio by
 * clicking named handlers on a fresh World. They then read back the AudioController, scene objects
 * and the text that world.Run returns. That returned text is what the link, share and leaderboard
 * checks search, since those handlers are seen only through what they log. Audio and LocalY keep
 * the asserts short by wrapping AudioController._ and a named object's local y.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// Settings, the main menu, the character swap and the audio.
/// </summary>
public class MenuTests
{
    private static AudioController Audio
    {
        get { return AudioController._; }
    }

    /// <summary>
    /// Local y is used, so the pulse and slide checks see movement relative to the parent whatever
    /// the parent does.
    /// </summary>
    private static float LocalY(string objectName)
    {
        return Engine.Find(objectName).transform.localPosition.y;
    }

    [Fact]
    public void SettingsMuteAndSyncTheTogglesOpenLinksAndClose()
    {
        var world = new World();
        world.Run("click Settings SetActive true");
        // Opening the settings plays settingsIn on the first effect source.
        Assert.Same(Audio.settingsIn, Audio.sfxSource1.clip);
        // The false argument is the toggle value; after both calls, all seven effect sources and
        // the music source are muted.
        world.Run("click Settings OnSoundPressed false", "click Settings OnMusicPressed false");
        var effects = new[] { Audio.sfxSource1, Audio.sfxSource2, Audio.sfxSource3, Audio.sfxSource4, Audio.sfxSource5, Audio.sfxSource6, Audio.sfxSource7 };
        Assert.All(effects, source => Assert.True(source.mute));
        Assert.True(Audio.musicSource.mute);

        // At 0.4 s the panel is still active and settingsOut has played on source 3; by 0.6 s it
        // is inactive, so closing takes effect between those times.
        world.Run("click Settings OnCloseButton", "wait 0.4");
        Assert.True(Engine.Find("Settings").activeSelf);
        Assert.Same(Audio.settingsOut, Audio.sfxSource3.clip);
        world.Run("wait 0.2");
        Assert.False(Engine.Find("Settings").activeSelf);

        world.Run("click Settings SetActive true");
        // On reopening, the toggles show off, matching the muted state set earlier.
        Assert.False(Engine.Find("SoundToggle").GetComponent<Toggle>().isOn);
        Assert.False(Engine.Find("MusicToggle").GetComponent<Toggle>().isOn);
        world.Run("click Settings OnSoundPressed true", "click Settings OnMusicPressed true");
        Assert.All(effects, source => Assert.False(source.mute));
        Assert.False(Audio.musicSource.mute);

        // Each link check searches the text that world.Run returns for what the handler logged.
        Assert.Contains("[store link] " + Application.identifier, world.Run("click Settings OnRatePressed"));
        string like = world.Run("click Settings OnLikePressed", "wait 0.5");
        Assert.Contains("fb://page/", like);
        Assert.Contains("https://www.facebook.com/examplegames/", like);
        // The pause step comes before the wait, and then no web link appears within 1.2 s, whereas
        // Like, run without a pause, logs both its app link and its web link.
        string follow = world.Run("click Settings OnFollowPressed", "pause", "wait 1.2");
        Assert.Contains("twitter://user", follow);
        Assert.DoesNotContain("https://twitter.com", follow);
    }

    [Fact]
    public void MainMenuButtonsPulseCloseAndPlayTheirSounds()
    {
        var world = new World();
        // Before any purchase, the character button rests at local y 0 after 0.3 s.
        world.Run("wait 0.3");
        Assert.Equal(0f, LocalY("CharacterButton"));
        // With StoreControl.Paid set, buying through DoIAP 1 and reopening the menu lifts the
        // button above 0.05 within 0.3 s, where before it stayed at 0.
        StoreControl.Paid = true;
        world.Run("click BuyButton DoIAP 1", "click MainMenu SetActive false", "click MainMenu SetActive true", "wait 0.3");
        Assert.True(LocalY("CharacterButton") > 0.05f);

        // Pointer down pushes the play button below its rest height within 0.05 s.
        world.Run("click PlayButton OnPointerDown", "wait 0.05");
        Assert.True(LocalY("PlayButton") < 0f);
        world.Run("click PlayButton ButtonPress");
        Assert.Same(Audio.buttonClip, Audio.sfxSource6.clip);
        Assert.Contains("[leaderboard Highscore]", world.Run("click MainMenu DoOpenLeaderboard"));
        Assert.Contains("[share]", world.Run("click MainMenu DoShare", "wait 0.1"));

        // OnClose keeps the menu active for 0.2 s while its panel has moved above 0.1, then
        // deactivates it and sets the panel back to 0 within another 0.15 s.
        world.Run("click MainMenu OnClose", "wait 0.2");
        Assert.True(Engine.Find("MainMenu").activeSelf);
        Assert.True(LocalY("MenuPanel") > 0.1f);
        world.Run("wait 0.15");
        Assert.False(Engine.Find("MainMenu").activeSelf);
        Assert.Equal(0f, LocalY("MenuPanel"));
    }

    [Fact]
    public void TheSelectedCharacterReplacesThePlaceholderAtEveryLoadAndTheFirstLaunchGrantsCoins()
    {
        var world = new World();
        // The Coins text reads 75 after the first World and still 75 after a relaunch, so the
        // coins are granted once and not on every launch.
        Assert.Equal("75", World.Text("Coins"));
        world.Start();
        Assert.Equal("75", World.Text("Coins"));
        // There are two passes, the first load and the one after R, so the swap is checked on a
        // reload too.
        for (int load = 0; load < 2; load++)
        {
            PlayerController player = PlayerController._;
            // The placeholder named Player must be gone, replaced by a clone of Character Blob.
            Assert.Equal("Character Blob(Clone)", player.name);
            Assert.Null(Engine.Find("Player"));
            // The sizes are compared as strings, which round to two decimals, so float noise in
            // the collider size does not matter.
            Assert.Equal(new Vector3(0.6f, 1, 0.6f).ToString(), player.GetComponent<BoxCollider>().size.ToString());
            Assert.True(player.GetComponent<Rigidbody>().isKinematic);
            // The particles' parent, the mesh renderer and the player field must all point at the
            // new character and not at the placeholder.
            Assert.Same(player.transform, player.jumpOnFireParticles.transform.parent);
            Assert.Same(player.GetComponentInChildren<SkinnedMeshRenderer>(), player.meshRenderer);
            Assert.Same(player.transform, player.player);
            world.Run("key R", "wait 0.1");
        }
    }

    [Fact]
    public void MusicLoopsFromItsStartPointAndLandingClipsNeverRepeat()
    {
        var world = new World();
        Assert.True(Audio.musicSource.isPlaying);
        // The music starts at 1.084 s, not at 0.
        Assert.Equal(1.084f, Audio.musicSource.time);
        // Moving the time to the clip's end and waiting one short step must bring it back to
        // 1.084, not to 0.
        Audio.musicSource.time = Audio.musicSource.clip.length;
        world.Run("wait 0.02");
        Assert.Equal(1.084f, Audio.musicSource.time);

        var played = new List<AudioClip>();
        // Over thirty landings, no clip may play twice in a row.
        for (int i = 0; i < 30; i++)
        {
            Audio.Land();
            played.Add(Audio.sfxSource1.clip);
        }
        for (int i = 1; i < played.Count; i++)
        {
            Assert.NotSame(played[i - 1], played[i]);
        }
    }
}
