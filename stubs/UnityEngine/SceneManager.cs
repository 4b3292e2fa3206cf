// Stand-in for Unity's engine (UnityEngine.SceneManagement.SceneManager): scene switches happen at the end
// of the frame with the builder the host registered (Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
            Engine.pendingOp = null;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.pendingScene = sceneName;
            return Engine.pendingOp = new AsyncOperation();
        }
    }
}
