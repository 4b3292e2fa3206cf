/*
 * Plays the game's effects, music and per-environment ambience through DeAudioManager, using Sound
 * assets set in the inspector. Every effect goes through PlaySound, which applies pitch variation
 * and a per-Sound lock that blocks replays until an unlock coroutine clears it; delayed effects
 * are scheduled with DoPlaySoundAfterDelay. SwitchToMusic and SwitchToAmbience cross-fade the
 * Music and Ambient groups. Ambience also runs PlayRandomSounds, which plays random environment
 * clips until music takes over or the chapter changes. Volume setters initialise the audio library
 * themselves if that has not happened yet.
 */
using DG.DeAudio;
using DG.Tweening;
using UnityEngine;
using System.Collections;

#pragma warning disable 0649
public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    /// <summary>
    /// Passed to DeAudioManager.Init, both in Awake and in the volume setters' initialisation.
    /// </summary>
    [Header("Settings")]
	public string LibraryName = "DeAudioManager";
    
    [Header("Effects")]
    public Sound Error;

    public Sound NPCHit;
    /// <summary>
    /// Array fields are picked from at random with the integer Random.Range, whose upper bound is
    /// exclusive; each must hold at least one entry when its play method runs.
    /// </summary>
    public Sound[] ShoutHit;
    public Sound ShoutDrown;
    public Sound Freeze;
    public Sound SpeedBoost;

    public Sound ButtonClicked;
    public Sound PickedUp;
    public Sound Objective;

    public Sound Whistle;
    public Sound Bubble;
    public Sound GrowSize;

    public Sound Watergun;

    public Sound WaveAscending;
    public Sound WaveDescending;

    public Sound Portal;

    public Sound PickFloatingObject;

    public Sound Throw;
    public Sound ThrowOnWater;
    public Sound ThrowOnNothing;

    public Sound Campfire;
    public Sound Wind;

    [Header("NPC")]
    public Sound[] Swim;

    public Sound Plunger;
    public Sound Bomberboy;
    public Sound Fisherman;
    public Sound Boomerang;
    public Sound RicochetThrow;
    public Sound Ricochet;
    public Sound Window;
    public Sound Draught;
    public Sound Fish;
    public Sound Crab;

    [Header("Random sounds")]
    public float RandomSoundsMinFrequency;

    public float RandomSoundsMaxFrequency;

    public Sound[] RandomPoolSounds;
    public Sound[] RandomRiverSounds;
    public Sound[] RandomSeaSounds;

    [Header("Ambience")]
    public Sound AmbiencePool;

    public Sound AmbienceRiver;
    public Sound AmbienceSea;

    [Header("Musics")]
    public Sound Music;


    /// <summary>
    /// Static, so the library is initialised once; set by Awake or by the first volume setter that
    /// finds it unset.
    /// </summary>
    private static bool _isInitialized;
    
    /// <summary>
    /// False until the music clip first plays; after that PlayMusic resumes the paused Music group
    /// instead.
    /// </summary>
    private static bool _hasMusicStarted = false;

    /// <summary>
    /// Loop condition of PlayRandomSounds; set by SwitchToAmbience and cleared by SwitchToMusic.
    /// </summary>
    private static bool _isPlayingAmbience;

    /// <summary>
    /// Handle of the running random-sounds coroutine, kept so SwitchToMusic can stop it.
    /// </summary>
    private IEnumerator _randomSoundsLoop;


    void Awake()
    {
        // When an Instance already exists, this component skips the base singleton setup and
        // library initialisation.
        if (MonoBehaviourSingleton<SoundManager>.Instance != null)
        {
            return;
        }
        base.Awake();

        DeAudioManager.Init(LibraryName);
        _isInitialized = true;
    }

    public void PlayErrorSound(float pitch = 1f)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Error, pitch);
    }

    public void PlaySwimSound()
    {
        int index = Random.Range(0, Swim.Length);
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Swim[index]);
    }

    /// <summary>
    /// The hit plays at once with the given pitch; a random shout follows 0.1 s later and, being
    /// delayed, its lock is checked only when it fires.
    /// </summary>
    public void PlayNPCHitSound(float pitch = 1f)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(NPCHit, pitch);

        int index = Random.Range(0, ShoutHit.Length);
        StartCoroutine(MonoBehaviourSingleton<SoundManager>.Instance.DoPlaySoundAfterDelay(ShoutHit[index], .1f));
    }

    public void PlayButtonClickedSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(ButtonClicked);
    }

    public void PlayPickedUpSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(PickedUp);
    }

    public void PlayObjectiveSound(float delay)
    {
        StartCoroutine(MonoBehaviourSingleton<SoundManager>.Instance.DoPlaySoundAfterDelay(Objective, delay));
    }

    public void PlayWhistleSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Whistle);
    }

    public void PlayBubbleSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Bubble);
    }

    public void PlayGrowSizeSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(GrowSize);
    }

    public void PlayShoutDrownSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(ShoutDrown);
    }

    public void PlayFreezeSound()
    {
        StartCoroutine(MonoBehaviourSingleton<SoundManager>.Instance.DoPlaySoundAfterDelay(Freeze, .2f));
    }

    public void PlaySpeedBoostSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(SpeedBoost);
    }

    public void PlayWatergunSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Watergun);
    }

    public void PlayThrowSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Throw);
    }

    public void PlayThrowOnWaterSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(ThrowOnWater);
    }

    public void PlayThrowOnNothingSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(ThrowOnNothing);
    }

    public void PlayPlungerSound(float pitch = 1f)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Plunger, pitch);
    }

    public void PlayFishermanSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Fisherman);
    }

    public void PlayBomberboySound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Bomberboy);
    }

    public void PlayBoomerangSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Boomerang);
    }

    public void PlayRicochetThrowSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(RicochetThrow);
    }

    public void PlayRicochetSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Ricochet);
    }

    public void PlayWindowSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Window);
    }

    
    public void PlayDraughtSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Draught);
    }  

    public void PlayFishSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Fish);
    }

    public void PlayCrabSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Crab);
    }

    public void PlayWaveSound(bool isAscending)
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(isAscending ? WaveAscending : WaveDescending);
    }

    public void PlayPortalSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Portal);
    }

    public void PlayPickFloatingObjectSound()
    {
        StartCoroutine(MonoBehaviourSingleton<SoundManager>.Instance.DoPlaySoundAfterDelay(PickFloatingObject, .2f));
    }

    public void PlayCampfireSound()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(Campfire);
    }
    
    public void PlayWindSound()
    {
        StartCoroutine(MonoBehaviourSingleton<SoundManager>.Instance.DoPlaySoundAfterDelay(Wind, 2));
    }
    
    /// <summary>
    /// Music is started or resumed before FadeInMusic sets its volume to 0 and fades up to the
    /// saved MusicVolume over 2 s. Ambience fades out over 1 s and pauses. Clearing the flag and
    /// stopping the stored coroutine both end the random-sounds loop.
    /// </summary>
    public void SwitchToMusic()
    {
        _isPlayingAmbience = false;

        MonoBehaviourSingleton<SoundManager>.Instance.PlayMusic();
        
        MonoBehaviourSingleton<SoundManager>.Instance.FadeInMusic();
        MonoBehaviourSingleton<SoundManager>.Instance.FadeOutAmbience();

        if (_randomSoundsLoop != null)
        {
            StopCoroutine(_randomSoundsLoop);
        }
    }

    /// <summary>
    /// Music fades out over 3.5 s and pauses, so the next PlayMusic resumes it. In chapter 1 level
    /// 1 the ambience starts without FadeInAmbience, so the Ambient group keeps whatever volume it
    /// already had. The flag is set before the loop starts, since the loop checks it after its
    /// first wait.
    /// </summary>
    public void SwitchToAmbience()
    {
        MonoBehaviourSingleton<SoundManager>.Instance.PlayAmbience();

        MonoBehaviourSingleton<SoundManager>.Instance.FadeOutMusic();

        if (UserDataManager.CurrentChapter != 1 || UserDataManager.CurrentLevel != 1)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.FadeInAmbience();
        }

        _isPlayingAmbience = true;
        StartCoroutine(_randomSoundsLoop = MonoBehaviourSingleton<SoundManager>.Instance.PlayRandomSounds());
    }

    /// <summary>
    /// The first call starts the Music clip; later calls resume the group that FadeOutMusic left
    /// paused.
    /// </summary>
    public void PlayMusic()
    {
        if (!_hasMusicStarted)
        {
            DeAudioManager.Play(Music.Clip);
            _hasMusicStarted = true;
        }
        else
        {
            DeAudioManager.Resume(DeAudioGroupId.Music, -1f);
        }
    }

    /// <summary>
    /// The environment comes from the current chapter, and CurrentLevelEnvironment throws for
    /// chapters it does not map. If no case matches, the null Sound makes PlaySound log a warning
    /// and return.
    /// </summary>
    public void PlayAmbience()
    {
        Sound ambientSound = null;

        switch (UserDataManager.CurrentLevelEnvironment)
        {
            case LevelEnvironmentEnum.SwimmingPool:
                ambientSound = AmbiencePool;
                break;
            case LevelEnvironmentEnum.River:
                ambientSound = AmbienceRiver;
                break;
            case LevelEnvironmentEnum.Sea:
                ambientSound = AmbienceSea;
                break;
        }

        // With skipIfLocked false, a still-locked ambience Sound is played again rather than
        // dropped.
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(ambientSound, null, false);
    }

    /// <summary>
    /// After a 1 s delay, each pass waits a random time between RandomSoundsMinFrequency and
    /// RandomSoundsMaxFrequency, plays a random clip for the environment, then waits that clip's
    /// length so one-shots do not overlap. The chapter is sampled before the random wait; if
    /// ambience stopped or the chapter changed during it, the loop ends instead of playing. An
    /// empty list also ends it.
    /// </summary>
    IEnumerator PlayRandomSounds()
    {
        yield return new WaitForSeconds(1);
        while (_isPlayingAmbience)
        {
            Sound[] randomSoundsEnvironnment = null;
            var chapterNb = UserDataManager.CurrentChapter;

            switch (UserDataManager.CurrentLevelEnvironment)
            {
                case LevelEnvironmentEnum.SwimmingPool:
                    randomSoundsEnvironnment = RandomPoolSounds;
                    break;
                case LevelEnvironmentEnum.River:
                    randomSoundsEnvironnment = RandomRiverSounds;
                    break;
                case LevelEnvironmentEnum.Sea:
                    randomSoundsEnvironnment = RandomSeaSounds;
                    break;
            }

            if (randomSoundsEnvironnment.Length > 0)
            {
                yield return new WaitForSeconds(Random.Range(RandomSoundsMinFrequency, RandomSoundsMaxFrequency));

                if (_isPlayingAmbience && chapterNb == UserDataManager.CurrentChapter)
                {
                    int index = Random.Range(0, randomSoundsEnvironnment.Length);
                    var sound = randomSoundsEnvironnment[index];

                    // This goes through the lock check, so a still-locked clip is skipped, yet the
                    // loop still waits for its length.
                    PlaySound(sound, null);
                    yield return new WaitForSeconds(sound.Clip.clip.length);
                }
                else
                {
                    yield break;
                }
            }
            else
            {
                yield break;
            }
        }
    }

    public void StopAll()
    {
        DeAudioManager.Stop();
    }

    public void StopAllSounds()
    {
        DeAudioManager.Stop(DeAudioGroupId.FX);
    }

    public void StopAllMusic()
    {
        DeAudioManager.Stop(DeAudioGroupId.Music);
    }

    public void FadeInMusic()
    {
        // The volume is forced to 0 first so the fade always starts from silence, whatever the
        // group's current level.
        DeAudioManager.SetVolume(DeAudioGroupId.Music, 0);
        DeAudioManager.FadeTo(DeAudioGroupId.Music, UserDataManager.UserPreferences.MusicVolume, 2f);
    }

    public void FadeInAmbience()
    {
        DeAudioManager.SetVolume(DeAudioGroupId.Ambient, 0);
        DeAudioManager.FadeTo(DeAudioGroupId.Ambient, UserDataManager.UserPreferences.AmbienceVolume, 3f);
    }

    public void FadeOutMusic()
    {
        // The group is paused rather than stopped after fading, which is why PlayMusic later
        // resumes instead of replaying.
        DeAudioManager.FadeOut(DeAudioGroupId.Music, 3.5f, true, FadeBehaviour.Pause);
    }

    public void FadeOutAmbience()
    {
        DeAudioManager.FadeOut(DeAudioGroupId.Ambient, 1f, true, FadeBehaviour.Pause);
    }

    public void SetSoundVolume(float volume)
    {
        // Each setter initialises the library first when needed, so saved volumes can be applied
        // whether or not Awake has run.
        if (!_isInitialized)
        {
            DeAudioManager.Init(LibraryName);
            _isInitialized = true;
        }
        DeAudioManager.SetVolume(DeAudioGroupId.FX, volume);
    }

    public void SetMusicVolume(float volume)
    {
        if (!_isInitialized)
        {
            DeAudioManager.Init(LibraryName);
            _isInitialized = true;
        }
        DeAudioManager.SetVolume(DeAudioGroupId.Music, volume);
    }

    public void SetAmbienceVolume(float volume)
    {
        if (!_isInitialized)
        {
            DeAudioManager.Init(LibraryName);
            _isInitialized = true;
        }
        DeAudioManager.SetVolume(DeAudioGroupId.Ambient, volume);
    }

    /// <summary>
    /// A null Sound or clip logs a warning and plays nothing. With skipIfLocked, a Sound replayed
    /// within its lock window is dropped, which keeps rapid repeats from stacking. Without
    /// fixedPitch, the clip's pitch shifts by up to half of PitchVariation either way: pitch 1 with
    /// variation 0.2 yields a value from 0.9 to 1.1.
    /// </summary>
    private void PlaySound(Sound sound, float? fixedPitch = null, bool skipIfLocked = true)
    {
        if(sound == null || sound.Clip == null)
        {
			DebugHelper.LogWarning("sound is null");
            return;
        }

        if (sound.IsLocked && skipIfLocked)
        {
            return; //to prevent a sound from being spammed
        }

        float pitch;

        if (fixedPitch != null)
        {
            pitch = fixedPitch.Value;
        }
        else
        {
            pitch = sound.Clip.pitch;

            if (sound.PitchVariation > 0)
            {
                pitch += Random.Range(-(sound.PitchVariation / 2), (sound.PitchVariation / 2));
            }
        }

        var volume = sound.Clip.volume;

        DeAudioManager.Play(sound.Clip, volume, pitch);
        
        // SingleInstance Sounds stay locked for their full clip length, others for LockDuration.
        // The unlock coroutine waits before clearing the lock, so setting IsLocked just after
        // starting it is not undone immediately.
        float unlockDelay = sound.SingleInstance ? sound.Clip.clip.length : sound.LockDuration;

        StartCoroutine(MonoBehaviourSingleton<SoundManager>.Instance.UnlockSoundAfterDuration(sound, unlockDelay));
        sound.IsLocked = true;
    }

    /// <summary>
    /// The lock is checked when the sound fires, not when it was scheduled.
    /// </summary>
    IEnumerator DoPlaySoundAfterDelay(Sound sound, float delay)
    {
        yield return new WaitForSeconds(delay);
        MonoBehaviourSingleton<SoundManager>.Instance.PlaySound(sound);
    }

    IEnumerator UnlockSoundAfterDuration(Sound sound, float duration)
    {
        // A null Sound ends the coroutine at once with nothing to unlock.
        if (sound != null)
        {
            yield return new WaitForSeconds(duration);
            sound.IsLocked = false;
        }
    }
}
