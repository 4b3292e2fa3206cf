/*
 * The player's preferences, saved by UserDataManager: the three volumes (0 to 1) and the
 * automatic quality settings (SettingsManager): its level (2 to 5), the effects that level
 * enables, and the tries to raise it.
 */
using System;

[Serializable]
public class UserPreferences
{
    public float MusicVolume;
    public float AmbienceVolume;
    public float SoundsVolume;

    public bool AreVignetteAndBlurEffectsEnabled;
    public bool AreWaterEffectsEnabled;
    public bool AreEnvironementEffectsEnabled;

    public int AutosettingsLevel;
    public int AutosettingsNbChecks;
    public int LastAutosettingsCheckDay;

    public UserPreferences()
    {
        Reset();
    }

    /// <summary>
    /// Full volumes and the highest quality level (5) with all its effects.
    /// </summary>
    public void Reset()
    {
        MusicVolume = 1f;
        AmbienceVolume = 1f;
        SoundsVolume = 1f;

        AreVignetteAndBlurEffectsEnabled = true;
        AreWaterEffectsEnabled = true;
        AreEnvironementEffectsEnabled = true;

        AutosettingsLevel = 5;
        AutosettingsNbChecks = 0;
        LastAutosettingsCheckDay = 0;
    }
}
