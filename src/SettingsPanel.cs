/*
 * Audio settings panel built on OverBasePanel. Show loads the saved volumes into the three sliders
 * and OnAudioSettingsChanged passes the current slider values to a SettingsManager found by tag.
 * When the panel is disabled, for example at the end of Hide, the slider values are written back
 * to the user preferences and saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsPanel : OverBasePanel
{
    [Header("Elements")]
    public Slider MusicVolumeSlider;
    public Slider AmbienceVolumeSlider;
    public Slider SoundsVolumeSlider;

    // Other
    private static SettingsManager _settingsManager;

    private SettingsManager GetSettingsManager()
    {
        if (_settingsManager == null)
        {
            // Returns null when no object carries the tag, and the lookup is then tried again on
            // the next call.
            GameObject go = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);
            if (go != null)
            {
                _settingsManager = go.SafeGetComponent<SettingsManager>();
            }
        }

        return _settingsManager;
    }

    private void OnDisable()
    {
        // Runs on every disable, so whatever the sliders hold at that moment is what gets saved.
        UserDataManager.UserPreferences.MusicVolume = MusicVolumeSlider.value;
        UserDataManager.UserPreferences.AmbienceVolume = AmbienceVolumeSlider.value;
        UserDataManager.UserPreferences.SoundsVolume = SoundsVolumeSlider.value;
        UserDataManager.SaveUserPreferences();
    }

    private void SetUIData()
    {
        // With no preferences loaded, the sliders keep their current values.
        if (UserDataManager.UserPreferences != null)
        {
            MusicVolumeSlider.value = UserDataManager.UserPreferences.MusicVolume;
            AmbienceVolumeSlider.value = UserDataManager.UserPreferences.AmbienceVolume;
            SoundsVolumeSlider.value = UserDataManager.UserPreferences.SoundsVolume;
        }
    }

    public void OnAudioSettingsChanged()
    {
        GetSettingsManager().UpdateAudioSettings(MusicVolumeSlider.value, AmbienceVolumeSlider.value, SoundsVolumeSlider.value);
    }

    public override void Show()
    {
        base.Show();

        // Runs after base.Show has activated the panel.
        SetUIData();
    }
}
