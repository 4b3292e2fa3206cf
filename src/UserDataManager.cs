/*
 * Holds the current chapter and level plus the loaded user data, preferences and local achievement
 * results in static state. Each of these is saved and loaded through SaveGameHelper with the
 * format, container and key from ScriptableObjectsManager.Settings. Init must run before
 * per-chapter level counts are used; it loads everything and restores the saved chapter. The data
 * properties create default objects when nothing was loaded, and a failed save resets the
 * in-memory object. Chapter numbers are 1-based and drive the level environment and unlock
 * thresholds.
 */
using System;
using System.Linq;

public static class UserDataManager
{
    public static int CurrentChapter
    {
        get
        {
            return _currentChapter;
        }
        set
        {
            // The write-through happens only on change. Reading UserData here uses the lazy
            // getter, which creates default data with a chapter 1 level 1 result when none exists.
            if (value != _currentChapter)
            {
                _currentChapter = value;
                if (UserData != null)
                {
                    UserData.CurrentChapter = _currentChapter;
                }
            }
        }
    }

    public static int CurrentLevel = 0;

    public static LevelEnvironmentEnum CurrentLevelEnvironment
    {
        get
        {
            // Chapters 1 to 7 map to three environments in a repeating order; any other number,
            // including the default 0 before a chapter is set, throws.
            switch (_currentChapter)
            {
                case 1:
                case 4:
                case 7:
                    return LevelEnvironmentEnum.SwimmingPool;
                case 2:
                case 5:
                    return LevelEnvironmentEnum.River;
                case 3:
                case 6:
                    return LevelEnvironmentEnum.Sea;
                default:
                    throw new Exception("Unknown environment for chapter " + _currentChapter);
            }
        }
    }

    private static int _currentChapter;

    private static UserData _userData;

    private static UserPreferences _userPreferences;

    private static LocalAchievementsResult _localAchievementsResult;

    /// <summary>
    /// Level count per chapter, indexed chapter - 1 and sized from NbChapters on the first Init;
    /// filled by SetNumberOfLevelsInChapter.
    /// </summary>
    private static int[] NumberOfLevelsInChapter;


    public static void Init()
    {
        if (NumberOfLevelsInChapter == null)
        {
            NumberOfLevelsInChapter = new int[ScriptableObjectsManager.Settings.NbChapters];
        }

        Load();

        if (UserData != null)
        {
            if (UserData.CurrentChapter > 0)
            {
                // This assigns the backing field directly, so the setter does not write the same
                // value back into UserData.
                _currentChapter = UserData.CurrentChapter;
            }
        }
    }

    public static void Exit()
    {
        UserData.CurrentChapter = CurrentChapter;
        SaveAll();
    }

    public static void Reset()
    {
        // Only the in-memory objects are reset after PlayerPrefs are cleared; nothing is saved
        // here.
        UnityEngine.PlayerPrefs.DeleteAll();
        UnityEngine.PlayerPrefs.Save();
        DebugHelper.LogWarning("PlayerPrefs have been deleted");

        UserData.Reset(true);
        UserPreferences.Reset();
        if (MonoBehaviourSingleton<AchievementsManager>.Instance.UseLocal)
        {
            LocalAchievementsResult.Reset();
        }
    }

    public static void SaveUserData()
    {
        // On a failed save, the in-memory data is reset to defaults rather than kept; the two save
        // methods below follow the same rule.
        if (!SaveGameHelper.Save(UserData, ScriptableObjectsManager.Settings.UserDataFormat, ScriptableObjectsManager.Settings.UserDataContainer, ScriptableObjectsManager.Settings.UserDataFilenameOrKey))
        {
            DebugHelper.LogError("Error while saving user data. They have been reseted.");
            UserData.Reset(true);
        }
    }

    public static void SaveUserPreferences()
    {
        if (!SaveGameHelper.Save(UserPreferences, ScriptableObjectsManager.Settings.UserPreferencesFormat, ScriptableObjectsManager.Settings.UserPreferencesContainer, ScriptableObjectsManager.Settings.UserPreferencesFilenameOrKey))
        {
            DebugHelper.LogError("Error while saving user preferences. They have been reseted.");
            UserPreferences.Reset();
        }
    }

    public static void SaveLocalAchievementsResult()
    {
        if (!SaveGameHelper.Save(LocalAchievementsResult, ScriptableObjectsManager.Settings.LocalAchievementsResultFormat, ScriptableObjectsManager.Settings.LocalAchievementsResultContainer, ScriptableObjectsManager.Settings.LocalAchievementsResultFilenameOrKey))
        {
            DebugHelper.LogError("Error while saving local achievements results. They have been reseted.");
            LocalAchievementsResult.Reset();
        }
    }

    public static void SaveAll()
    {
        SaveUserData();
        SaveUserPreferences();
        if (MonoBehaviourSingleton<AchievementsManager>.Instance.UseLocal)
        {
            SaveLocalAchievementsResult();
        }
    }

    /// <summary>
    /// Each field may come back null, in which case the lazy getters substitute defaults.
    /// Achievements stay unloaded unless local achievements are in use.
    /// </summary>
    public static void Load()
    {
        _userData = SaveGameHelper.Load<UserData>(ScriptableObjectsManager.Settings.UserDataFormat, ScriptableObjectsManager.Settings.UserDataContainer, ScriptableObjectsManager.Settings.UserDataFilenameOrKey);
        _userPreferences = SaveGameHelper.Load<UserPreferences>(ScriptableObjectsManager.Settings.UserPreferencesFormat, ScriptableObjectsManager.Settings.UserPreferencesContainer, ScriptableObjectsManager.Settings.UserPreferencesFilenameOrKey);
        if (MonoBehaviourSingleton<AchievementsManager>.Instance.UseLocal)
        {
            _localAchievementsResult = SaveGameHelper.Load<LocalAchievementsResult>(ScriptableObjectsManager.Settings.LocalAchievementsResultFormat, ScriptableObjectsManager.Settings.LocalAchievementsResultContainer, ScriptableObjectsManager.Settings.LocalAchievementsResultFilenameOrKey);
        }
    }

    public static UserData UserData
    {
        get
        {
            if (_userData == null)
            {
                _userData = new UserData();
                // This goes through AddUserLevelResults, which adds to the _userData just created,
                // so new data always starts with a result for chapter 1 level 1.
                AddUserLevelResults(new UserLevelResult(1, 1, false));
            }
            return _userData;
        }
    }

    public static UserPreferences UserPreferences
    {
        get
        {
            if (_userPreferences == null)
            {
                _userPreferences = new UserPreferences();
            }
            return _userPreferences;
        }
    }

    public static LocalAchievementsResult LocalAchievementsResult
    {
        get
        {
            if (_localAchievementsResult == null)
            {
                _localAchievementsResult = new LocalAchievementsResult();
                _localAchievementsResult.Reset();
            }
            return _localAchievementsResult;
        }
    }

    public static UserLevelResult GetCurrentLevelResult()
    {
        return GetLevelResult(CurrentChapter, CurrentLevel);
    }

    /// <summary>
    /// This reads _userData directly, so it returns null rather than creating defaults when nothing
    /// is loaded. SingleOrDefault returns null when no result matches and throws if two results
    /// share a chapter and level.
    /// </summary>
    public static UserLevelResult GetLevelResult(int chapterNumber, int levelNumber)
    {
        if (_userData != null && _userData.UserLevelResults != null)
        {
            return _userData.UserLevelResults.SingleOrDefault(e => e.ChapterNumber == chapterNumber && e.LevelNumber == levelNumber);
        }

        return null;
    }

    /// <summary>
    /// There is no check for an existing entry for the same chapter and level; a duplicate makes
    /// GetLevelResult throw.
    /// </summary>
    public static UserLevelResult AddUserLevelResults(UserLevelResult result)
    {
        if (_userData == null)
        {
            _userData = new UserData();
        }

        _userData.UserLevelResults.Add(result);

        return result;
    }

    public static int NumberOfObjectivesFulfiledToUnlockCurrentChapter
    {
        get
        {
            // Thresholds are indexed chapter - 1: with seven entries, chapter 7 reads index 6 and
            // chapter 8 reaches the exception below.
            if (ScriptableObjectsManager.Settings.NbObjectivesFulfiledToUnlockChapter.Length >= CurrentChapter)
            {
                return ScriptableObjectsManager.Settings.NbObjectivesFulfiledToUnlockChapter[CurrentChapter - 1];
            }
            throw new Exception("Number of objectives fulfiled to unlock chapter " + CurrentChapter + " not set.");
        }
    }

    public static void IncrementNbObjectivesFulfiled()
    {
        // This uses _userData directly, so data must already be loaded or created through the
        // UserData getter.
        _userData.NbObjectivesFulfiled++;
    }


    /// <summary>
    /// chapterNumber is 1-based and must lie within 1..NbChapters, and Init must have allocated the
    /// array.
    /// </summary>
    public static void SetNumberOfLevelsInChapter(int chapterNumber, int number)
    {
        NumberOfLevelsInChapter[chapterNumber - 1] = number;
    }

    public static int GetNumberOfLevelsInChapter(int chapterNumber)
    {
        return NumberOfLevelsInChapter[chapterNumber - 1];
    }


    public static void DoNextLevelAction()
    {
        // Example: with 10 levels in the chapter, level 9 advances to level 10 and reloads
        // GameScene, while level 10 returns to LevelSelectScene.
        bool isNotLastLevelOfChapter = UserDataManager.GetNumberOfLevelsInChapter(UserDataManager.CurrentChapter) > UserDataManager.CurrentLevel;
        if (!isNotLastLevelOfChapter)
        {
            ApplicationHelper.LoadScene("LevelSelectScene");
        }
        else
        {
            UserDataManager.CurrentLevel++;
            ApplicationHelper.LoadScene("GameScene");
        }
    }

    public static void SetLocalAchievementProgress(AchievementEnum achievement, float progress)
    {
        // The LocalAchievementsResult getter creates and resets a fresh result if none was loaded,
        // so this works before any save exists.
        LocalAchievementsResult.SetProgress(achievement, progress);
    }

    public static bool IsLocalAchievementCompleted(AchievementEnum achievement)
    {
        return LocalAchievementsResult.IsCompleted(achievement);
    }

}
