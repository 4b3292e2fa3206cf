/*
 * The achievements' progress (0 to 100) kept on the device when no store handles them
 * (AchievementsManager.UseLocal). One value per AchievementEnum, in an array indexed by the enum,
 * since JsonUtility stores no dictionary.
 */
using System;

[Serializable]
public class LocalAchievementsResult
{
    public float[] Progress;

    public void SetProgress(AchievementEnum achievement, float progress)
    {
        int index = (int)achievement;
        if (Progress == null || Progress.Length <= index)
        {
            // Saved before an achievement was added to the enum
            Array.Resize(ref Progress, index + 1);
        }
        Progress[index] = progress;
    }

    public bool IsCompleted(AchievementEnum achievement)
    {
        int index = (int)achievement;
        return Progress != null && index < Progress.Length && Progress[index] >= 100;
    }

    public void Reset()
    {
        Progress = new float[Enum.GetValues(typeof(AchievementEnum)).Length];
    }
}
