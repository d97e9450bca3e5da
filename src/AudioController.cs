/*
 * Plays all game sound through the static instance _. One music source is looped from a fixed
 * offset, and seven SFX sources each serve their own group of effects. An AudioMixer's
 * "MusicVolume" is faded between lowMusicLevel and the level read at Start. Each effect method
 * picks a source, sometimes resets or randomizes its pitch, and replaces whatever that source was
 * playing. The lava loop fades its own source's volume. Ads also reads and writes "MasterVolume"
 * on this mixer.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class AudioController : MonoBehaviour {
    /// <summary>
    /// Mixer value in dB for "MusicVolume" outside gameplay; applied in Start and used as the low
    /// end of both fades.
    /// </summary>
    public float lowMusicLevel = -40;
    public float musicTransitionTime = 1;
    public float lavaTransitionTime = .5f;
    public float randomPitchMin = .9f;
    public float randomPitchMax = 1.1f;
    public AudioSource musicSource;
    /// <summary>
    /// Each PlayClipGroupN swaps its source's clip, so effects sharing a source cut each other off,
    /// e.g. Jump and Land on source 1.
    /// </summary>
    public AudioSource sfxSource1;
    public AudioSource sfxSource2;
    public AudioSource sfxSource3;
    public AudioSource sfxSource4;
    public AudioSource sfxSource5;
    public AudioSource sfxSource6;
    public AudioSource sfxSource7;
    public AudioMixer mixer;
    private AudioMixerGroup musicGroup;
    public AudioClip[] landingClips;
    public AudioClip deathClip;
    public AudioClip buttonClip;
    public AudioClip heartClip;
    public AudioClip currencyClip;
    public AudioClip lavaClip;
    public AudioClip lavaHitClip;
    public AudioClip lavaStartClip;
    public AudioClip[] hitClip;
    public AudioClip jumpClip;
    public AudioClip reviveClip;
    public AudioClip settingsIn;
    public AudioClip settingsOut;
    public AudioClip characterUnlockReveal;
    public AudioClip characterUnlockCelebration;
    public AudioClip currencyrewardclaim;
    /// <summary>
    /// Assigned at the end of Start.
    /// </summary>
    public static AudioController _;
    /// <summary>
    /// -1 matches no index, so the first landing may pick any clip.
    /// </summary>
    private int lastLanding = -1;
    /// <summary>
    /// The mixer's authored "MusicVolume", read in Start before it is lowered; StartGame fades up
    /// to it.
    /// </summary>
    private float maxLevel;

    void Start()
    {
        // Takes the first group matching "Music"; an empty match array makes the indexer throw.
        musicGroup = mixer.FindMatchingGroups("Music")[0];
        mixer.GetFloat("MusicVolume", out maxLevel);
        mixer.SetFloat("MusicVolume", lowMusicLevel);
        _ = this;
    }

    void Loop()
    {
        // Restarts 1.084 s into the clip, so every replay skips the clip's opening.
        musicSource.time = 1.084f;
        musicSource.Play();
    }

    private void Update()
    {
        // Polled each frame: restarts when playback reaches the clip's end or has stopped.
        if ((musicSource.time >= musicSource.clip.length) || !musicSource.isPlaying)
            Loop();
    }

    public void StartGame()
    {
        StartCoroutine(SlideVolume(lowMusicLevel, maxLevel));
    }

    public void EndGame()
    {
        StartCoroutine(SlideVolume(maxLevel, lowMusicLevel));
    }

    public void Land()
    {
        // With two or more clips, a repeat of the last index recurses until another index comes
        // up, so a clip never plays twice running. E.g. 3 clips and lastLanding 1: a roll of 1
        // calls Land again, 0 or 2 plays. Fewer than two clips only logs.
        if (landingClips.Length > 1)
        {
            var randomLanding = UnityEngine.Random.Range(0, landingClips.Length);
            if (randomLanding != lastLanding)
            {
                PlayClipGroup1(landingClips[randomLanding]);
                // Pitch is randomized after Play has started the clip.
                sfxSource1.pitch = UnityEngine.Random.Range(randomPitchMin, randomPitchMax);
                lastLanding = randomLanding;
            }
            else
            {
                this.Land();
            }

        }

        else
            Debug.LogError("Warning landing clips should contain more than 1 clip.");
    }

    public void MuteMusic(bool mute)
    {
        musicSource.mute = mute;
    }

    /// <summary>
    /// All seven sources are set together; SFXIsMute reads only source 1 and relies on that.
    /// </summary>
    public void MuteSFX(bool mute)
    {
        sfxSource1.mute = mute;
        sfxSource2.mute = mute;
        sfxSource3.mute = mute;
        sfxSource4.mute = mute;
        sfxSource5.mute = mute;
        sfxSource6.mute = mute;
        sfxSource7.mute = mute;
    }

    public bool MusicIsMute()
    {
        return musicSource.mute;
    }

    public bool SFXIsMute()
    {
        return sfxSource1.mute;
    }

    public void SettingsIn()
    {
        // A fixed pitch of 1 undoes randomized pitch that Jump or Land left on the shared source.
        sfxSource1.pitch = 1;
        PlayClipGroup1(settingsIn);
    }

    public void SettingsOut()
    {
        sfxSource3.pitch = 1;
        PlayClipGroup3(settingsOut);
    }

    public void CharacterUnlockReveal()
    {
        sfxSource1.pitch = 1;
        PlayClipGroup1(characterUnlockReveal);
    }


    public void CurrencyReward()
    {
        sfxSource1.pitch = 1;
        PlayClipGroup1(currencyrewardclaim);
    }
    public void CharacterUnlockCelebration()
    {
        sfxSource3.pitch = 1;
        PlayClipGroup3(characterUnlockCelebration);
    }

    public void Death()
    {
        sfxSource7.pitch = 1;
        PlayClipGroup7(deathClip);
    }

    public void ButtonPress()
    {
        sfxSource6.pitch = 1;
        PlayClipGroup6(buttonClip);
    }

    public void HeartPickup()
    {
        PlayClipGroup5(heartClip);
    }

    public void CurrencyPickup()
    {
        PlayClipGroup5(currencyClip);
    }

    public void LavaHit()
    {
        PlayClipGroup6(lavaHitClip);
    }

    public void Hurt()
    {
        sfxSource3.pitch = UnityEngine.Random.Range(randomPitchMin, randomPitchMax);
        // Random.Range with ints excludes the upper bound, so every index is valid; an empty
        // hitClip array throws.
        PlayClipGroup3(hitClip[UnityEngine.Random.Range(0, hitClip.Length)]);
    }

    public void Jump()
    {
        sfxSource1.pitch = UnityEngine.Random.Range(randomPitchMin, randomPitchMax);
        PlayClipGroup1(jumpClip);
    }

    public void Revive()
    {
        PlayClipGroup5(reviveClip);
    }

    public void StopRevive()
    {
        // Stops whatever source 5 is playing, which may be a pickup sound if one replaced the
        // revive clip.
        sfxSource5.Stop();
    }

    public void StartLava()
    {
        // The lava loop on source 2 fades from 0.1 to 1 while the start clip plays once on source
        // 4.
        PlayClipGroup2(lavaClip);
        PlayClipGroup4(lavaStartClip);
        StartCoroutine(SlideVolumeLava(.1f, 1));
    }

    public void StopLava()
    {
        // Fades from the current volume, so stopping mid fade-in starts from the level reached;
        // the clip keeps playing at volume 0.
        StartCoroutine(SlideVolumeLava(sfxSource2.volume, 0));
    }

    IEnumerator SlideVolumeLava(float from, float to)
    {
        var transitionTimer = 0f;

        sfxSource2.volume = from;
        while (transitionTimer < lavaTransitionTime)
        {
            transitionTimer += Time.deltaTime;
            // Linear ramp: with lavaTransitionTime 0.5 and a 0.1 s frame, 0.1 to 1 gives 0.1 + 0.9
            // * 0.2 = 0.28; the assignment after the loop fixes overshoot from the last frame.
            sfxSource2.volume = from + ((to - from) * (transitionTimer / lavaTransitionTime));
            yield return null;
        }
        sfxSource2.volume = to;
    }

    private void PlayClipGroup1(AudioClip clip)
    {
        sfxSource1.clip = clip;
        sfxSource1.Play();
    }

    private void PlayClipGroup2(AudioClip clip)
    {
        sfxSource2.clip = clip;
        sfxSource2.Play();
    }

    private void PlayClipGroup3(AudioClip clip)
    {
        sfxSource3.clip = clip;
        sfxSource3.Play();
    }

    private void PlayClipGroup4(AudioClip clip)
    {
        sfxSource4.clip = clip;
        sfxSource4.Play();
    }

    private void PlayClipGroup5(AudioClip clip)
    {
        sfxSource5.clip = clip;
        sfxSource5.Play();
    }

    private void PlayClipGroup6(AudioClip clip)
    {
        sfxSource6.clip = clip;
        sfxSource6.Play();
    }

    private void PlayClipGroup7(AudioClip clip)
    {
        sfxSource7.clip = clip;
        sfxSource7.Play();
    }

    IEnumerator SlideVolume(float from, float to)
    {

        var transitionTimer = 0f;
        while (transitionTimer < musicTransitionTime)
        {
            transitionTimer += Time.deltaTime;
            // Linear in dB: from -40 to 0 over 1 s gives -30 at 0.25 s; the final SetFloat lands
            // exactly on the target.
            mixer.SetFloat("MusicVolume", from + ((to - from) * (transitionTimer / musicTransitionTime)));
            yield return null;
        }
        mixer.SetFloat("MusicVolume", to);
    }
}
