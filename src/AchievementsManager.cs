/*
 * Reports game achievements through Unity's Social API, or keeps them as locally saved progress
 * with in-game panels when no store is selected. Serializable config entries map each achievement
 * to per-store IDs and a fallback description. Start runs first and sets the static IsActivated
 * flag, which decides whether any report is accepted. ReportProgress then branches on UseLocal: it
 * either resolves the store ID through GetAchievementConfig and GetAchievementID, or saves
 * completion through UserDataManager. DisplayAchievementsList follows the same split for showing
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[Serializable]
public class SingleAchievementStoreConfig
{
    public StoreWithAchievementEnum Store;
    public string Id = "[TODO]";
}

/// <summary>
/// One entry per achievement; a second entry for the same achievement makes the SingleOrDefault
/// lookup in GetAchievementConfig throw.
/// </summary>
[Serializable]
public class AchievementsStoreConfig
{
    public AchievementEnum Achievement;
    public List<SingleAchievementStoreConfig> StoresConfig;
    /// <summary>
    /// Text shown in the local notification panel and returned by GetAchievementDescription.
    /// </summary>
    public string DescriptionIfNoStore;
}

public class AchievementsManager : MonoBehaviourSingleton<AchievementsManager>
{
    public GameObject AchievementsNotificationPanel;
    public GameObject AchievementsListPanel;
    public List<AchievementsStoreConfig> Config; 
    /// <summary>
    /// Null selects local mode through UseLocal; otherwise it picks which StoresConfig entry
    /// supplies the achievement ID.
    /// </summary>
    private StoreWithAchievementEnum? _store;
    /// <summary>
    /// Static, so it is shared by every instance; progress reports are ignored while it is false.
    /// </summary>
    public static bool IsActivated { get; private set; }
    
    private void Start()
    {
        CheckDataIntegrity();

        IsActivated = false;

        // Authentication completes asynchronously, so IsActivated stays false until the callback
        // reports success, and progress reported before then is dropped.
        if (!UseLocal)
        {
            try
            {
                Social.localUser.Authenticate((bool success) => {
                    if (success)
                    {
                        IsActivated = true;
                    }
                });
            }
            catch (Exception e)
            {
                // An exception thrown while starting authentication leaves reporting disabled
                // instead of aborting Start.
                IsActivated = false;
                DebugHelper.LogException(e);
            }
        }
        else
        {
            // Local mode needs no sign-in, so reporting is enabled immediately.
            IsActivated = true;
        }
    }

    public StoreWithAchievementEnum? Store { get { return _store; } }
    public bool UseLocal { get { return (_store == null); } }

    private void CheckDataIntegrity()
    {
    }

    public void CompleteAchievement(AchievementEnum achievement)
    {
        if (IsActivated)
        {
            // Completion is sent as 100 percent, which is also the threshold the local branch
            // requires before saving.
            ReportProgress(achievement, 100);
        }
    }

    public void ReportProgress(AchievementEnum achievement, float progress)
    {
        if (IsActivated)
        {
            if (!UseLocal)
            {
                // Resolves to null when the achievement or the current store has no configured
                // entry.
                var achievementID = GetAchievementID(achievement);

                Social.ReportProgress(achievementID, progress, (bool result) => {
                    if (result)
                    {
                        DebugHelper.Log("Successfully reported achievement " + achievement.ToString() + " progress to " + progress.ToString() + "%");
                    }
                    else
                    {
                        DebugHelper.LogWarning("Failed to report achievement " + achievement.ToString() + " (achievement ID : " + achievementID + "), progress to " + progress.ToString() + "%");
                    }
                });
            }
            else
            {
                // Local mode only stores completed achievements: progress 50 is logged as a
                // warning and not saved, while 100 is saved and announced.
                if (progress >= 100)
                {
                    UserDataManager.SetLocalAchievementProgress(achievement, progress);
                    UserDataManager.SaveLocalAchievementsResult();

                    // The notification shows the config's fallback description; without a config
                    // entry the progress is still saved but no text is shown.
                    var panel = AchievementsNotificationPanel.SafeGetComponent<AchievementsNotificationPanel>(true);
                    var config = GetAchievementConfig(achievement);
                    if (config != null)
                    {
                        panel.Show(config.DescriptionIfNoStore);
                    }
                }
                else
                {
                    DebugHelper.LogWarning("AchievementManager only report achievement with 100% completion locally. Incriminated : " + achievement + " with progress of " + progress);
                }
            }
        }
    }

    private AchievementsStoreConfig GetAchievementConfig(AchievementEnum achievement)
    {
        // SingleOrDefault returns null when no entry matches and throws when two or more match.
        var config = Config.SingleOrDefault(e => e.Achievement == achievement);

        if (config == null)
        {
            DebugHelper.LogError("Couldn't get achievement config for : " + achievement);
        }

        return config;
    }

    public String GetAchievementDescription(AchievementEnum achievement)
    {
        var config = GetAchievementConfig(achievement);

        if (config != null)
        {
            return config.DescriptionIfNoStore;
        }

        return null;
    }

    private String GetAchievementID(AchievementEnum achievement)
    {
        var config = GetAchievementConfig(achievement);

        if (config != null)
        {
            // Matches the entry for the current store; two entries for one store throw, and no
            // match yields null.
            var storeConfig = config.StoresConfig.SingleOrDefault(e => e.Store == _store);

            if (storeConfig != null)
            {
                return storeConfig.Id;
            }
        }

        return null;
    }

    public List<AchievementEnum> GetAllAchievements()
    {
        // Keeps Config order and repeats an achievement if it is configured twice.
        var list = new List<AchievementEnum>();
        foreach (var achievement in Config) {
            list.Add(achievement.Achievement);
        }
        return list;
    }

    public void DisplayAchievementsList()
    {
        // With a store the platform's own achievements screen is used; otherwise the local panel
        // receives this manager to list entries from.
        if (!UseLocal)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            var panel = AchievementsListPanel.SafeGetComponent<AchievementsListPanel>(true);
            panel.Show(this);
        }
    }
}
