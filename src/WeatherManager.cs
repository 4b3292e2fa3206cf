/*
 * Shows random weather effects for the current level. Start turns off both particle emitters. When
 * the user has environment effects on, Start also finds the SoundManager on the global controllers
 * object and starts CycleEffect. That coroutine waits half a period and then rolls one random
 * value per period. On River levels the roll is compared to WindPercent, on Sea levels to
 * SandPercent, and a hit runs that emitter and the wind sound for the set duration. Separately,
 * Update shows or hides both particle objects every frame to follow the user preference.
 */
using DG.Tweening;
using UnityEngine;

[DisallowMultipleComponent]
public class WeatherManager : MonoBehaviour {

    public ParticleSystem WindParticleSystem;
    public ParticleSystem SandParticleSystem;
    SoundManager _soundManager;
    System.Collections.IEnumerator _cycleEffect;

    /// <summary>
    /// This is the pause after each roll, and the first roll comes after half of it, so with the
    /// default of 60 the first check happens at 30 seconds.
    /// </summary>
    [Tooltip("How often (every x seconds) will we randomly check for effect")]
    [Range(0f, 60f)]
    public float UpdateFrequency = 60f;
    /// <summary>
    /// Chance per roll of wind on River levels: against the default 0.25, a roll of 0.2 starts wind
    /// and a roll of 0.3 does not.
    /// </summary>
    [Range(0f, 1f)]
    public float WindPercent = .25f;
    [Range(.1f, 30f)]
    public float WindDuration = 5f;
    [Range(0f, 1f)]
    public float SandPercent = .25f;
    [Range(.1f, 30f)]
    public float SandDuration = 5f;

    #region EVENTS

    void Start() {
        // Setup
        WindParticleSystem.SetEmissionEnablement(false);
        SandParticleSystem.SetEmissionEnablement(false);

        // The coroutine is only started here, so if effects are off at Start the component stays
        // idle even when the user enables effects later.
        if (!UserDataManager.UserPreferences.AreEnvironementEffectsEnabled)
            return;

        // Link SoundManager
        GameObject go = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);
        _soundManager = go.SafeGetComponent<SoundManager>(true);

        // Start
        StartCoroutine(_cycleEffect = CycleEffect());
    }

    void OnDestroy() {
        if (_cycleEffect != null)
            StopCoroutine(_cycleEffect);
    }

    #endregion

    #region METHODS

    System.Collections.IEnumerator CycleEffect() {
        yield return new WaitForSeconds(UpdateFrequency / 2);

        // The loop ends once the component is disabled or effects are turned off, but this is
        // checked only after each full wait.
        while (isActiveAndEnabled && UserDataManager.UserPreferences.AreEnvironementEffectsEnabled) {
            float randomNumber = Random.value; // 0 to 1

            // Environments other than River and Sea start no effect and only wait for the next
            // period.
            switch (UserDataManager.CurrentLevelEnvironment) {
                case LevelEnvironmentEnum.River:
                    bool isWindEnabled = randomNumber < WindPercent;
                    WindParticleSystem.SetEmissionEnablement(isWindEnabled);
                    if (isWindEnabled) {
                        if (_soundManager != null)
                            _soundManager.PlayWindSound();
                        // This wait adds to UpdateFrequency, so a cycle with wind lasts
                        // WindDuration plus UpdateFrequency seconds, 65 with the defaults.
                        yield return new WaitForSeconds(WindDuration);
                        WindParticleSystem.SetEmissionEnablement(false);
                    }
                    break;
                case LevelEnvironmentEnum.Sea:
                    bool isSandEnabled = randomNumber < SandPercent;
                    SandParticleSystem.SetEmissionEnablement(isSandEnabled);
                    if (isSandEnabled) {
                        // Sea levels play the wind sound with the sand effect, and no sound plays
                        // when no SoundManager was found.
                        if (_soundManager != null)
                            _soundManager.PlayWindSound();
                        yield return new WaitForSeconds(SandDuration);
                        SandParticleSystem.SetEmissionEnablement(false);
                    }
                    break;
            }

            yield return new WaitForSeconds(UpdateFrequency);
        }
    }

    /// <summary>
    /// This hides the particles as soon as the preference changes, while CycleEffect only reacts at
    /// its next check.
    /// </summary>
    void Update() {
        WindParticleSystem.gameObject.SetActive(UserDataManager.UserPreferences.AreEnvironementEffectsEnabled);
        SandParticleSystem.gameObject.SetActive(UserDataManager.UserPreferences.AreEnvironementEffectsEnabled);
    }

    #endregion

}
