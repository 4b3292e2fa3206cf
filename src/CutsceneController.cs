using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

/// <summary>
/// Cutscene controller.
/// </summary>
public class CutsceneController : MonoBehaviour {

	public GameObject InputManagerPrefab;
	public GameObject CutSceneContainer;

	private Player _player;

    void Awake () {
		// Instanciate prefabs if needed
		if (!gameObject.HasComponent<InputManager>()) {
			Instantiate (InputManagerPrefab);
		}

		// Instanciate Shadow Controller if needed
		SpriteShadow[] spriteShadows = CutSceneContainer.GetComponentsInChildren<SpriteShadow>();
		if (spriteShadows.Length > 0) {
			ShadowController shadowController = gameObject.AddComponent<ShadowController>();
			for (int i = 0; i < spriteShadows.Length; i++) {
				spriteShadows[i].Setup(shadowController, false); // do not force super shadow (Level editor's option)
			}
		}

		// Retrieve Rewired player
		_player = ReInput.players.GetPlayer(0);
    }

    // Update is called once per frame
    void Update () {
		// On Trigger Up button down
		if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.Space) || _player.GetButtonDown("Next")) {
			OnCutsceneEnd();
		}

		// On Trigger right button down
		if (Input.GetKeyDown(KeyCode.L) || _player.GetButtonDown("Level Select")) {
			ApplicationHelper.LoadScene("LevelSelectScene");
		}
	}

	public void OnCutsceneEnd() {
		UserDataManager.DoNextLevelAction();
	}
}
