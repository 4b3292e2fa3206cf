/*
 * Adapts graphics quality between levels 2 and 5 from the measured frame rate, and applies the
 * player's saved audio volumes. Update averages per-frame rates over one-second intervals, and
 * AdaptSettings lowers the level after a run of slow intervals. The TryToImproveQuality coroutine
 * started in Start raises the level one step at a time once enough days have passed since the last
 * failed attempt. Each level is applied through SetSettingsQualityLevel, which turns it into three
 * effect flags in UserPreferences, pushes them to the camera and GameView, and saves. Counters,
 * the level and cached references are static and reached through the singleton Instance.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

#pragma warning disable 0649
public class SettingsManager : MonoBehaviourSingleton<SettingsManager>
{
    /// <summary>
    /// Each step between these bounds switches one effect group: 3 adds environment effects, 4 adds
    /// water and 5 adds vignette and blur.
    /// </summary>
    private const int MIN_QUALITY_LEVEL = 2;
    private const int MAX_QUALITY_LEVEL = 5;
    public bool TestMode;

    [Header("Autosettings")]
    [Tooltip("Minimum Frame Rate")]
    public int MinimumFrameRate = 25;
    [Tooltip("Seconds With Low Frame Rate Before Adapting")]
    public int SecondsWithLowFrameRateBeforeAdapting = 5;
    [Tooltip("Seconds Before Starting To Check")]
    public float SecondsBeforeStartingToCheck = 3;

    [ConditionalHide("TestMode", true)]
    public int TestModeIncreaseSpeed = 500;

    /// <summary>
    /// Starts at the maximum, but Start replaces it with the saved AutosettingsLevel.
    /// </summary>
    private static int _currentQualityLevel = MAX_QUALITY_LEVEL;

    private static SoundManager _soundManager;
    private static GameView _gameView;

    /// <summary>
    /// Intervals per second; 1.0 makes ResetTimeLeft arm a one-second measurement window, over
    /// which _accum sums per-frame rates and _frames counts them.
    /// </summary>
    private static float _updateRate = 1.0f;
    private static float _currentFrameRate;
    private static float _accum = 0;
    private static int _frames = 0;
    private static float _timeleft;
    /// <summary>
    /// Slow intervals still tolerated before a downgrade; it goes below zero once they are used up.
    /// </summary>
    private static int _secondsBeforeDecreasingQuality;
    private static ParticleSystem _testParticleSystem;

    void Start()
    {
        _currentQualityLevel = UserDataManager.UserPreferences.AutosettingsLevel;

        // StartCoroutine runs the coroutine synchronously up to its first yield, so a quality
        // raise can already happen here; the call below then reapplies the possibly raised level.
        StartCoroutine(TryToImproveQuality());

        MonoBehaviourSingleton<SettingsManager>.Instance.SetSettingsQualityLevel(_currentQualityLevel);
        MonoBehaviourSingleton<SettingsManager>.Instance.UpdateAudioSettings();
        MonoBehaviourSingleton<SettingsManager>.Instance.UpdateQualitySettings();
        // Arms the measurement window and the downgrade countdown before the first Update reads
        // them.
        MonoBehaviourSingleton<SettingsManager>.Instance.ResetAutoSettings();
    }

    /// <summary>
    /// After each one-step raise it waits SecondsWithLowFrameRateBeforeAdapting and checks the
    /// latest one-second average. A slow result records today, counts a failed check and stops,
    /// leaving the actual downgrade to AdaptSettings. A good result clears the failure count and
    /// the loop climbs again, so from level 3 with good frame rates it reaches 5 after two waits.
    /// </summary>
    private IEnumerator TryToImproveQuality()
    {
        int nbDaysSinceReferenceDate = GameDataHelper.NbDaysSinceReferenceDay;

        while (_currentQualityLevel < MAX_QUALITY_LEVEL && UserDataManager.UserPreferences.AutosettingsNbChecks < ScriptableObjectsManager.Settings.AutosettingsMaxNbCheckes)
        {
            // If too few days have passed since the last failed check, the coroutine ends for this
            // session.
            if (UserDataManager.UserPreferences.LastAutosettingsCheckDay + ScriptableObjectsManager.Settings.NbOfDaysBeforeTryingToIncreaseSettingsQualityLevel <= nbDaysSinceReferenceDate)
            {
                ChangeQuality(false);
                DebugHelper.Log("Trying to increase settings level to level " + _currentQualityLevel);

                yield return new WaitForSeconds(SecondsWithLowFrameRateBeforeAdapting);

                if (_currentFrameRate < MinimumFrameRate)
                {
                    DebugHelper.Log("Current Framerate (" + _currentFrameRate + ") is less than minimum (" + MinimumFrameRate + ") => stop trying to improve");

                    UserDataManager.UserPreferences.LastAutosettingsCheckDay = nbDaysSinceReferenceDate;
                    UserDataManager.UserPreferences.AutosettingsNbChecks++;
                    UserDataManager.SaveUserPreferences();
                    yield break;
                }

                // Success leaves LastAutosettingsCheckDay unchanged, so the next iteration passes
                // the day test again at once.
                UserDataManager.UserPreferences.AutosettingsNbChecks = 0;
                UserDataManager.SaveUserPreferences();
            }
            else
            {
                yield break;
            }
        }
    }

    public void SetGameView(GameView gameView)
    {
        _gameView = gameView;
    }

    void Update()
    {
        _timeleft -= Time.deltaTime;
        // This is the frame's instantaneous rate scaled by time scale; while timeScale is 0 every
        // frame adds 0 to the average.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;

        if (_timeleft <= 0.0)
        {
            MonoBehaviourSingleton<SettingsManager>.Instance.StartNewInterval();
        }
    }

    private void StartNewInterval()
    {
        // Example: 50 frames of 0.02 s at timeScale 1 sum to 2500, giving 50. _frames is at least
        // 1 here because Update increments it before calling.
        _currentFrameRate = _accum / _frames;

        MonoBehaviourSingleton<SettingsManager>.Instance.ResetTimeLeft();
        _accum = 0;
        _frames = 0;

        MonoBehaviourSingleton<SettingsManager>.Instance.AdaptSettings();
    }

    private void ResetTimeLeft()
    {
        _timeleft = 1.0f / _updateRate;
    }

    private void ResetAutoSettings()
    {
        MonoBehaviourSingleton<SettingsManager>.Instance.ResetTimeLeft();
        MonoBehaviourSingleton<SettingsManager>.Instance.ResetQualityDowngradeTimer();
    }

    private void ResetQualityDowngradeTimer()
    {
        _secondsBeforeDecreasingQuality = SecondsWithLowFrameRateBeforeAdapting;
    }

    /// <summary>
    /// With the counter at 5 it reaches -1 on the sixth consecutive slow interval, and only then is
    /// the level lowered. Any interval at or above MinimumFrameRate restores the full count. At
    /// level 2 ChangeQuality changes nothing and leaves the counter negative, so it is called on
    /// every further slow interval.
    /// </summary>
    private void AdaptSettings()
    {
        if (_currentFrameRate < MinimumFrameRate)
        {
            _secondsBeforeDecreasingQuality--;

            if (_secondsBeforeDecreasingQuality < 0)
            {
                MonoBehaviourSingleton<SettingsManager>.Instance.ChangeQuality(true);
            }
        }
        else
        {
            MonoBehaviourSingleton<SettingsManager>.Instance.ResetQualityDowngradeTimer();
        }
    }

    /// <summary>
    /// A request at a bound leaves everything untouched, including the downgrade countdown and the
    /// saved preferences.
    /// </summary>
    public void ChangeQuality(bool isDecreasing)
    {
        int currentQualityLevelBackup = _currentQualityLevel;

        if (isDecreasing && _currentQualityLevel > MIN_QUALITY_LEVEL)
        {
            _currentQualityLevel--;
        }
        else if (!isDecreasing && _currentQualityLevel < MAX_QUALITY_LEVEL)
        {
            _currentQualityLevel++;
        }

        if (currentQualityLevelBackup != _currentQualityLevel)
        {
            MonoBehaviourSingleton<SettingsManager>.Instance.SetSettingsQualityLevel(_currentQualityLevel);
            MonoBehaviourSingleton<SettingsManager>.Instance.ResetQualityDowngradeTimer();

            UserDataManager.SaveUserPreferences();
        }
    }

    private void SetSettingsQualityLevel(int level)
    {
        // Out-of-range levels fall back to the maximum, and _currentQualityLevel is overwritten
        // too so the stored level matches.
        if (level > MAX_QUALITY_LEVEL || level < MIN_QUALITY_LEVEL)
        {
            DebugHelper.LogError("Wrong settings quality level, resetting it to " + MAX_QUALITY_LEVEL);
            level = _currentQualityLevel = MAX_QUALITY_LEVEL;
        }

        DebugHelper.Log("Settings quality level : " + level);

        // The thresholds are cumulative: level 4 enables water and environment effects but not
        // vignette and blur, and level 2 disables all three.
        UserDataManager.UserPreferences.AreVignetteAndBlurEffectsEnabled = level >= 5;
        UserDataManager.UserPreferences.AreWaterEffectsEnabled = level >= 4;
        UserDataManager.UserPreferences.AreEnvironementEffectsEnabled = level >= 3;
            
        // This reads the flags just written back from UserPreferences, so the assignments above
        // must come first.
        MonoBehaviourSingleton<SettingsManager>.Instance.UpdateQualitySettings();

        UserDataManager.UserPreferences.AutosettingsLevel = _currentQualityLevel;
        UserDataManager.SaveUserPreferences();
    }

    public int CurrentQualityLevel
    {
        get { return _currentQualityLevel; }
    }

    public void UpdateQualitySettings()
    {
        MonoBehaviourSingleton<SettingsManager>.Instance.UpdateQualitySettings(
            UserDataManager.UserPreferences.AreVignetteAndBlurEffectsEnabled,
            UserDataManager.UserPreferences.AreWaterEffectsEnabled,
            UserDataManager.UserPreferences.AreEnvironementEffectsEnabled
        );
    }

    /// <summary>
    /// The camera component is toggled only when found. Water and environment flags reach the scene
    /// only after SetGameView has supplied a GameView.
    /// </summary>
    public void UpdateQualitySettings(bool areVignetteAndBlurEffectsEnabled, bool areWaterEffectsEnabled, bool areEnvironementEffectsEnabled)
    {
        var vignetteAndBlurEffects = Camera.main.gameObject.SafeGetComponent<VignetteAndChromaticAberration>();
        if (vignetteAndBlurEffects != null)
        {
            vignetteAndBlurEffects.enabled = areVignetteAndBlurEffectsEnabled;
        }

        if (_gameView != null)
        {
            _gameView.SetCurrentPoolWaterEffectsEnablement(areWaterEffectsEnabled);
            _gameView.SetEnvironementEffectsEnablement(areEnvironementEffectsEnabled);
        }
    }

    public void UpdateAudioSettings()
    {
        MonoBehaviourSingleton<SettingsManager>.Instance.UpdateAudioSettings(
            UserDataManager.UserPreferences.MusicVolume,
            UserDataManager.UserPreferences.AmbienceVolume,
            UserDataManager.UserPreferences.SoundsVolume
        );
    }

    public void UpdateAudioSettings(float musicVolume, float ambienceVolume, float soundsVolume)
    {
        // The SoundManager is looked up once on this GameObject and cached statically for later
        // calls.
        if (_soundManager == null)
        {
            _soundManager = this.gameObject.SafeGetComponent<SoundManager>(true);
        }
        _soundManager.SetMusicVolume(musicVolume);
        _soundManager.SetAmbienceVolume(ambienceVolume);
        _soundManager.SetSoundVolume(soundsVolume);
    }
}
