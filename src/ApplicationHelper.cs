/*
 * Static wrappers that load a scene by name through SceneManager, either synchronously or
 * asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ApplicationHelper
{
    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
        return SceneManager.LoadSceneAsync(sceneName);
    }
}
