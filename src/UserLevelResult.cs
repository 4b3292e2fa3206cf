/*
 * The saved result of one level: whether it is locked and, once played, the state of each of its
 * objectives (None where the level has no objective at that place).
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserLevelResult
{
    public int ChapterNumber;
    public int LevelNumber;
    public bool IsLocked;
    public ObjectiveResultEnum[] ObjectivesFulfilment;

    public UserLevelResult(int chapterNumber, int levelNumber, bool isLocked)
    {
        ChapterNumber = chapterNumber;
        LevelNumber = levelNumber;
        IsLocked = isLocked;
    }

    /// <summary>
    /// Each objective of the level starts not fulfilled.
    /// </summary>
    public UserLevelResult(int chapterNumber, int levelNumber, bool isLocked, List<Objective> objectives)
        : this(chapterNumber, levelNumber, isLocked)
    {
        if (objectives != null)
        {
            ObjectivesFulfilment = new ObjectiveResultEnum[objectives.Count];
            for (int i = 0; i < objectives.Count; i++)
            {
                ObjectivesFulfilment[i] = (objectives[i] != null) ? ObjectiveResultEnum.NotFulfil : ObjectiveResultEnum.None;
            }
        }
    }
}
