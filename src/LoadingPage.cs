using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// I use the scene LoadingScene to display the loading view. I use it until I go the LevelSelectScene
// for the first time, then I stay in this one for the rest of the game, as I really can't use dynamic instanciation
// for big amount of objects (the game will crash or struggle to run)
public class LoadingPage : MonoBehaviour
{
	public Slider ProgressBar;
	
	private IEnumerator Start()
	{
		Shader.WarmupAllShaders();
		string sceneToLoad = "LevelSelectScene";
		if (!UserDataManager.UserData.HasFinishedLevel1)
			sceneToLoad = "GameScene";
		AsyncOperation asyncOp = ApplicationHelper.LoadSceneAsync(sceneToLoad);
		while (asyncOp.progress < 0.95f)
		{
            ProgressBar.value = asyncOp.progress;
			yield return new WaitForEndOfFrame();
		}
		yield return null;
	}
}
