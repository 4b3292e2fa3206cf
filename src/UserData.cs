/*
 * The player's progress, saved by UserDataManager through SaveGameHelper: the chapter last shown,
 * the number of objectives fulfilled (which unlocks chapters), whether level 1-1 has been won, and
 * one result per level met. A new instance starts empty, since the code adds the first results
 * itself.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserData
{
    public int CurrentChapter;
    public int NbObjectivesFulfiled;
    public bool HasFinishedLevel1;
    public List<UserLevelResult> UserLevelResults;

    public UserData()
    {
        Reset(false);
    }

    /// <summary>
    /// Forgets all progress. With addFirstLevelResult, level 1-1 gets its unlocked result back, as
    /// UserDataManager gives a new player.
    /// </summary>
    public void Reset(bool addFirstLevelResult)
    {
        CurrentChapter = 1;
        NbObjectivesFulfiled = 0;
        HasFinishedLevel1 = false;
        UserLevelResults = new List<UserLevelResult>();

        if (addFirstLevelResult)
        {
            UserLevelResults.Add(new UserLevelResult(1, 1, false));
        }
    }
}
