/*
 * Loads a randomly chosen cutscene scene for the current level environment, picking from three
 * arrays filled in the inspector.
 */
using UnityEngine;

public class CutscenesManager : MonoBehaviour
{
    public Cutscene[] PoolScenes;
    public Cutscene[] RiverScenes;
    public Cutscene[] SeaScenes;

    public void PlayScene()
    {
        switch (UserDataManager.CurrentLevelEnvironment)
        {
            case LevelEnvironmentEnum.SwimmingPool:
                // Integer Random.Range excludes the upper bound, so three scenes give index 0, 1
                // or 2; environments not listed here load nothing.
                ApplicationHelper.LoadScene(PoolScenes[Random.Range(0, PoolScenes.Length)].SceneName);
                break;
            case LevelEnvironmentEnum.River:
                ApplicationHelper.LoadScene(RiverScenes[Random.Range(0, RiverScenes.Length)].SceneName);
                break;
            case LevelEnvironmentEnum.Sea:
                ApplicationHelper.LoadScene(SeaScenes[Random.Range(0, SeaScenes.Length)].SceneName);
                break;
        }
    }
}
