/// <summary>
/// Four static asset references, null until assigned; GameView reads Settings and PrefabLibrary
/// from here.
/// </summary>
public static class ScriptableObjectsManager
{
    public static SettingsSO Settings;

    public static PrefabLibrarySO PrefabLibrary;

    public static EffectsSO Effects;

    public static BadgesSO Badges;
}
