/*
 * Runs startup. It logs build info, caps the frame rate on mobile, publishes the inspector's
 * ScriptableObjects to ScriptableObjectsManager, and initialises user data and asset bundles. It
 * then polls until the configured bundle is loaded before initialising DOTween. Settings must be
 * published first, because the bundle name is read from them. It also provides a coroutine that
 * learns a chapter's level count and fills in missing level results, and it saves or shuts down
 * managers on pause and destroy.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;

public class Main : MonoBehaviourSingleton<Main>
{
    [Header("Scriptable Objects (to be set in SetScriptableObjects method)")]
    // Settings
    public SettingsSO SettingsSO = null;

    // Prefab library
    public PrefabLibrarySO PrefabLibrarySO = null;

    // Effects
    public EffectsSO EffectsSO = null;

    // Badges
    public BadgesSO BadgesSO = null;

    /// <summary>
    /// Applied only on mobile platforms.
    /// </summary>
    public int TargetFPS = 30;

    // =================================================================================
    // OVERRIDES
    // =================================================================================

    private IEnumerator Start()
    {
        string startLogMessage = Application.productName +
            " - Version: " + Application.version +
            " - " + Application.platform + 
            " - Resolution: " + Screen.width + "x" + Screen.height +
            " DPI: " + TouchHelper.GetDPI();

        DebugHelper.Log(startLogMessage, true);

        if (Application.isMobilePlatform)
        {
            Application.targetFrameRate = TargetFPS;
        }

        // Setup scriptable objects
        SetScriptableObjects();

        // Init
        UserDataManager.Init();
        AssetBundlesManager.Init();

        // Load library
        string bundleName = ScriptableObjectsManager.Settings.AssetBundleName;
        AssetBundlesManager.LoadBundle(bundleName, true);

        // Polls every 0.05 s with no timeout, so a bundle that never loads keeps Start waiting and
        // DOTween.Init is never reached here.
        yield return Instance.WaitForBundleToBeLoaded(bundleName);

        DebugHelper.Log("Loaded " + AssetBundlesManager.GetVariant() + " variant", true);

        // Init DOTween
        DOTween.Init();
    }

    private void SetScriptableObjects()
    {
        ScriptableObjectsManager.Settings = SettingsSO;
        ScriptableObjectsManager.PrefabLibrary = PrefabLibrarySO;
        ScriptableObjectsManager.Effects = EffectsSO;
        ScriptableObjectsManager.Badges = BadgesSO;
    }

    private IEnumerator WaitForBundleToBeLoaded(string bundleName)
    {
        while (!AssetBundlesManager.HasLoadedBundle(bundleName))
        {
            yield return new WaitForSeconds(0.05f);
        }
    }

    public IEnumerator DoWaitSetNumberOfLevelsInChapter(int chapterNb)
    {
        // The count already known, else the one read from the file below; the loop below adds the results missing up to it.
        int numberOfLevelsInChapter = UserDataManager.GetNumberOfLevelsInChapter(chapterNb);

        // If we don't know how much levels are in this chapter, load it from file
        if (numberOfLevelsInChapter <= 0)
        {
            // The file Levels/<chapter>.txt under streaming assets holds the level count as text.
            string filepath = GameDataHelper.GetStreamingAssetFilepath("Levels", chapterNb + ".txt");
            WWW www = new WWW(filepath);
            string content = null;

            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                DebugHelper.LogError("Can't read " + filepath + " : " + www.error, this);
            }
            else
            {
                content = www.text;
            }
            www.Dispose();

            // Convert.ToInt32(null) returns 0, so a read error stores a count of 0; text that is
            // not a number throws FormatException.
            numberOfLevelsInChapter = Convert.ToInt32(content);

            UserDataManager.SetNumberOfLevelsInChapter(chapterNb, numberOfLevelsInChapter);
        }

        // We may need to update the UserLevelResult
        if (UserDataManager.UserData.UserLevelResults != null)
        {
            bool modified = false;

            // Levels 1 to the count that lack a result get one, created unlocked; e.g. a count of
            // 12 with 10 stored adds levels 11 and 12.
            for (int number = 1; number <= numberOfLevelsInChapter; ++number)
            {
                if (UserDataManager.GetLevelResult(chapterNb, number) == null)
                {
                    UserDataManager.AddUserLevelResults(new UserLevelResult(chapterNb, number, isLocked: false));
                    modified = true;
                }
            }

            // Saved once after the loop rather than once per added level.
            if (modified)
            {
                UserDataManager.SaveUserData();
            }
        }
    }

    private void OnDestroy()
    {
        // Bundles are shut down before user data.
        AssetBundlesManager.Exit();
        UserDataManager.Exit();
    }

    /// <summary>
    /// The parameter is the pause flag, so data is saved when the app goes into the background.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            UserDataManager.SaveUserData();
        }
    }
}
