/*
 * Runs the level-selection screen for one chapter. Setup builds one level button per level, using
 * lock state and objective results from UserDataManager, then picks the button to highlight. Each
 * frame, ManageInput reads touch or mouse drags, arrow keys and Rewired axes. A horizontal drag
 * past a share of the screen width, or moving off either end of the levels, re-runs Setup for the
 * previous or next chapter. Choosing a level calls NavigationController.PlayLevel, whose
 * transition event fades LoadingOverImage in and then raises OnEndTransitionEvent.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectPage : MonoBehaviour
{
	[Header("Elements")]
	public GameObject LevelsPanel;
	public GameObject PreviousButton;
	public GameObject NextButton;
	public GameObject AchievementsButton;
	public Text Title;
	public Image LoadingOverImage;
	public GameObject AboutPanel;
	public GameObject SettingsPanel;
	public GameObject ObjectivesCounterPanel;
	public GameObject GreenlightButton;
	public Text ObjectivesCounterText;
	public GameObject ChapterRequirementsPanel;
	public Text ChapterRequirementsText;

	[Header("External")]
	public GameObject OverCanvas;
	public GameObject AchievementsNotificationPanel;
	public GameObject GlobalControllers;

	[Header("Prefabs")]
	public GameObject LevelControlPrefab;
	public GameObject InputManagerPrefab;

	private NavigationController _navigationController;
	private SoundManager _soundManager;
	private AchievementsManager _achievementsManager;
	/// <summary>
	/// True from a press until its release or a chapter change. While it is false, ManageInput
	/// eases the panel back to full opacity and x 0 on every frame.
	/// </summary>
	private bool _isSliding = false;
	/// <summary>
	/// Set once a press has moved more than 2 units from its origin. OnLevelButtonClicked ignores
	/// clicks while it is set, so a drag that ends on a button does not open that level.
	/// </summary>
	private bool _isDoingHorizontalSlide = false;
	/// <summary>
	/// Drag offset already applied to the panel, so DoHorizontalSlide only adds the change since
	/// its last call. Reset to 0 on release.
	/// </summary>
	private float _previousHorizontalSlideX;
	private int _nbLevelsInChapter = 0;
	/// <summary>
	/// Zero-based child index into LevelsPanel, equal to the level number minus one, kept within
	/// 0.._nbLevelsInChapter-1.
	/// </summary>
	private int _currentlySelectedIndex = 0;
	/// <summary>
	/// Latch so that a held stick moves the selection only one step. It clears only when both axes
	/// are back within 0.25 of rest.
	/// </summary>
	private bool _isCurrentlyMovingSelectedLevel;
	private Rewired.Player _player;
	private Vector2 _touchOrigin = Vector2.zero;

	private void Awake()
	{
		// GlobalControllers is looked up by tag only when it is not assigned in the inspector.
		if (GlobalControllers == null)
		{
			GlobalControllers = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);
		}
		_navigationController = gameObject.GetComponent<NavigationController>();
		_soundManager = GlobalControllers.SafeGetComponent<SoundManager>();
		_achievementsManager = GlobalControllers.SafeGetComponent<AchievementsManager>();
		_achievementsManager.AchievementsNotificationPanel = AchievementsNotificationPanel;
		// An input manager is created only if this object has none, and this happens before player
		// 0 is fetched from Rewired.
		if (!gameObject.HasComponent<Rewired.InputManager>())
		{
			Instantiate(InputManagerPrefab);
		}
		_player = Rewired.ReInput.players.GetPlayer(0);

		ObjectivesCounterPanel.SetActive(false);
		AchievementsButton.SetActive(false);
		GreenlightButton.SetActive(true);
	}

    public void OnGreenlightButtonClicked()
    {
		// Opens a fixed web page in the system browser.
		Application.OpenURL("http://www.game.example/greenlight/index.html");
    }

    private void Start()
	{
		var settingsManager = GlobalControllers.SafeGetComponent<SettingsManager>();
		if (settingsManager != null)
		{
			settingsManager.UpdateQualitySettings();
		}
		else
		{
			DebugHelper.LogWarning("LevelSelectPage Start couldn't get SettingsManager");
		}

		if (_soundManager != null)
		{
			_soundManager.StopAllSounds();
			_soundManager.SwitchToMusic();
		}
		// Subscribed here and removed in OnDestroy, so the fade to opaque runs whenever the
		// navigation controller starts a transition.
		if (_navigationController != null)
			_navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;

		// Setup loading over image
		LoadingOverImage.gameObject.SetActive(true);
		// Starts fully opaque, fades out over 0.4 s to reveal the screen, and is then deactivated.
		LoadingOverImage.SetAlpha(1f);
		LoadingOverImage.DOFade(0, 0.4f).OnComplete(() =>
		{
			LoadingOverImage.gameObject.SetActive(false);
		});

		// Chapter numbers start at 1, so a stored value of 0 or less falls back to the first
		// chapter.
		if (UserDataManager.CurrentChapter <= 0)
			UserDataManager.CurrentChapter = 1;

		StartCoroutine(Setup(UserDataManager.CurrentChapter));
	}

	private void OnDestroy()
	{
		if (_navigationController != null)
			_navigationController.OnStartTransitionEvent -= NavigationController_OnStartTransitionEvent;
	}

	private void Update()
	{
		ManageInput();
	}

	private void ManageInput()
	{
		// While OverCanvas is active, nothing below runs, including the recentring at the end.
		if (OverCanvas.activeInHierarchy)
			return;

		// Only the first touch is tracked. With no touch, the left mouse button feeds the same
		// slide logic. ManageSlide never reads the finger id, so the 10 passed for the mouse has
		// no effect.
		if (Input.touchCount > 0)
		{
			Touch touch = Input.touches[0];
			ManageSlide(touch.fingerId, touch.position, touch.phase);
		}
		else if (Input.GetMouseButtonDown(0))
		{
			ManageSlide(10, Input.mousePosition, TouchPhase.Began);
		}
		else if (Input.GetMouseButton(0))
		{
			ManageSlide(10, Input.mousePosition, TouchPhase.Moved);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			ManageSlide(10, Input.mousePosition, TouchPhase.Ended);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Calls the transition handler directly so the fade starts along with Quit.
			NavigationController_OnStartTransitionEvent(this, new EventArgs());
			_navigationController.Quit();
		}

		// update currently selected level
		if (!_isCurrentlyMovingSelectedLevel)
		{
			// Left steps back one level. Stepping before the first level loads the previous
			// chapter, if there is one, with CurrentLevel set to 1. The index is clamped to 0
			// either way.
			if (Input.GetKeyUp(KeyCode.LeftArrow) || _player.GetAxis("Move Horizontal") < -0.5f)
			{
				_currentlySelectedIndex--;
				if (_currentlySelectedIndex < 0)
				{
					if (UserDataManager.CurrentChapter > 1)
					{
						PreviousButtonClickHandler();
						UserDataManager.CurrentLevel = 1;
					}
					_currentlySelectedIndex = 0;
				}
				HighlightCurrentlySelectedLevel();
				_isCurrentlyMovingSelectedLevel = true;
			}
			else if (Input.GetKeyUp(KeyCode.RightArrow) || _player.GetAxis("Move Horizontal") > 0.5f)
			{
				_currentlySelectedIndex++;
				// Past the last level, the next chapter is requested and CurrentLevel is set to 1.
				// The index is clamped to the last level of the chapter just shown, e.g. 11 with
				// 12 levels; Setup, once it runs, sets it again from CurrentLevel.
				if (_currentlySelectedIndex >= _nbLevelsInChapter)
				{
					NextButtonClickHandler();
					UserDataManager.CurrentLevel = 1;
					_currentlySelectedIndex = Math.Max(0, _nbLevelsInChapter - 1);
				}
				HighlightCurrentlySelectedLevel();
				_isCurrentlyMovingSelectedLevel = true;
			}
			else if (Input.GetKeyUp(KeyCode.UpArrow) || _player.GetAxis("Move Vertical") > 0.5f)
			{
				// Up and down move by 6 indices only if the target exists. With 10 levels, down
				// from 2 goes to 8, but from 5 it stays because 11 is out of range. The latch is
				// set even when nothing moves.
				if (_currentlySelectedIndex - 6 >= 0)
				{
					_currentlySelectedIndex -= 6;
					HighlightCurrentlySelectedLevel();
				}
				_isCurrentlyMovingSelectedLevel = true;
			}
			else if (Input.GetKeyUp(KeyCode.DownArrow) || _player.GetAxis("Move Vertical") < -0.5f)
			{
				if (_currentlySelectedIndex + 6 < _nbLevelsInChapter)
				{
					_currentlySelectedIndex += 6;
					HighlightCurrentlySelectedLevel();
				}
				_isCurrentlyMovingSelectedLevel = true;
			}
		}
		else
		{
			if (Math.Abs(_player.GetAxis("Move Horizontal")) < 0.25f && Math.Abs(_player.GetAxis("Move Vertical")) < 0.25f)
			{
				_isCurrentlyMovingSelectedLevel = false;
			}
		}

		// Select the currently selected level using the player controller
		if (_player.GetButtonDown("Select") || _player.GetButtonDown("Use"))
		{
			// Child order matches level order because Setup adds the buttons from level 1 upward.
			// A non-interactable (locked) button only logs.
			var selectedLevelGO = LevelsPanel.transform.GetChild(_currentlySelectedIndex).gameObject;
			if (selectedLevelGO != null)
			{
				var selectedLevelButton = selectedLevelGO.SafeGetComponent<Button>();
				if (selectedLevelButton != null)
				{
					if (selectedLevelButton.IsInteractable())
						OnLevelButtonClicked(UserDataManager.CurrentChapter, _currentlySelectedIndex + 1);
					else
						DebugHelper.Log("Level locked", debugMode: false);
				}
			}
		}

		// While not dragging, the panel is faded to opaque and tweened to x 0 on every frame,
		// which undoes any partial drag.
		if (!_isSliding)
		{
			var canvasGroup = LevelsPanel.SafeGetComponent<CanvasGroup>();
			canvasGroup.DOFade(1, 0.3f);
			LevelsPanel.transform.DOLocalMoveX(0, 0.3f); // move back to center
		}
	}

	private void ManageSlide(int touchFingerId, Vector3 touchPosition, TouchPhase touchPhase)
	{
		if (touchPhase == TouchPhase.Began)
		{
			// A press records its origin. Moved events are ignored until a Began has set
			// _isSliding.
			_touchOrigin = touchPosition;
			_isSliding = true;
		}
		else if (_isSliding && touchPhase == TouchPhase.Moved)
		{
			float x = touchPosition.x - _touchOrigin.x;
			float y = touchPosition.y - _touchOrigin.y;

			// Moving more than 2 units from the origin marks the press as a drag, which blocks
			// level clicks until release.
			if (Vector3.Distance(touchPosition, _touchOrigin) > 2)
				_isDoingHorizontalSlide = true;

			// The panel follows only the horizontal offset, and only while it is larger than the
			// vertical one.
			if (Mathf.Abs(x) > Mathf.Abs(y))
				DoHorizontalSlide(x);
		}
		else if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled)
		{
			_isSliding = false;
			_isDoingHorizontalSlide = false;
			_previousHorizontalSlideX = 0;
			// On release or cancel, all drag state is cleared and the panel eases back to x 0.
			LevelsPanel.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutQuad);
		}
	}

	/// <summary>
	/// x is the total offset from the press origin in screen pixels. With Screen.width 1080 and
	/// LevelSelectPctOfWidthToSlide 0.33, x = 400 gives about 0.37, which passes the limit and
	/// loads the previous chapter; x = -400 loads the next one.
	/// </summary>
	private void DoHorizontalSlide(float x)
	{
		// check if slide is far enough to move to the next or previous level
		float pctOfWidth = x / Screen.width;

		// The panel moves only by the change since the last call, so offsets of 120 and then 150
		// move it by 120 and then 30.
		float slideXDelta = x - _previousHorizontalSlideX;
		_previousHorizontalSlideX = x;
		LevelsPanel.transform.DOBlendableLocalMoveBy(new Vector3(slideXDelta, 0, 0), 0.1f);
		var canvasGroup = LevelsPanel.SafeGetComponent<CanvasGroup>();
		float newAlpha;
		float maxPct = ScriptableObjectsManager.Settings.LevelSelectPctOfWidthToSlide;
		// Alpha goes to DataHelper.Map with 0.8 at rest and 0 at the threshold on either side, so
		// the panel fades as the drag nears a chapter change.
		if (pctOfWidth > 0f)
			newAlpha = DataHelper.Map(pctOfWidth, 0, maxPct, 0.8f, 0); // from V2.2.4, will at first display blur as alpha 0.8 and not 1f
		else
			newAlpha = DataHelper.Map(pctOfWidth, -maxPct, 0, 0, 0.8f); // from V2.2.4, will at last display blur as alpha 0.8 and not 1f
		canvasGroup.DOFade(newAlpha, 0.1f);

		if (pctOfWidth > maxPct)
		{
			// Clearing _isSliding makes later Moved events of this press do nothing, so one drag
			// changes the chapter at most once.
			_isSliding = false;
			_isDoingHorizontalSlide = false;
			PreviousButtonClickHandler();
		}
		else if (pctOfWidth < -maxPct)
		{
			_isSliding = false;
			_isDoingHorizontalSlide = false;
			NextButtonClickHandler();
		}
	}

	/// <summary>
	/// Fades LoadingOverImage from clear to opaque over 0.4 s. After that it forces a garbage
	/// collection and raises OnEndTransitionEvent.
	/// </summary>
	private void NavigationController_OnStartTransitionEvent(object sender, EventArgs e)
	{
		LoadingOverImage.SetAlpha(0);
		LoadingOverImage.gameObject.SetActive(true);
		LoadingOverImage.DOFade(1, 0.4f).OnComplete(() =>
		{
			System.GC.Collect();
			RaiseOnEndTransitionEvent();
		});
	}

	/// <summary>
	/// Raised only after the fade to opaque has completed.
	/// </summary>
	public event System.EventHandler OnEndTransitionEvent;

	private void RaiseOnEndTransitionEvent()
	{
		OnEndTransitionEvent?.Invoke(this, new EventArgs());
	}

	/// <summary>
	/// Rebuilds the level buttons for chapterNumber and stores that number as the current chapter.
	/// It is a coroutine because it waits for Main to set the chapter's level count before reading
	/// it.
	/// </summary>
	private IEnumerator Setup(int chapterNumber)
	{
		UserDataManager.CurrentChapter = chapterNumber;

		// Kill all existing tweens
		LevelsPanel.DestroyChildren();
		// Killing the panel's tweens stops a drag or recentring tween from competing with the new
		// 1 s move to x 0.
		LevelsPanel.transform.DOKill();
		LevelsPanel.transform.DOLocalMoveX(0, 1f).SetEase(Ease.OutQuad);

		Title.text = GameDataHelper.ToRoman(UserDataManager.CurrentChapter);

		// Hide these 2 as they are not used in this game at the moment
		PreviousButton.SetActive(false);
		NextButton.SetActive(false);

		int nbObjectivesFulfiled = UserDataManager.UserData.NbObjectivesFulfiled;
		ObjectivesCounterText.text = nbObjectivesFulfiled.ToString();
		int nbObjectivesNeededForChapter = UserDataManager.NumberOfObjectivesFulfiledToUnlockCurrentChapter;
		// With 4 objectives fulfilled and 9 needed, the panel shows "4 / 9" and fades in from
		// alpha 0 over 0.5 s after a 0.6 s delay.
		if (nbObjectivesFulfiled < nbObjectivesNeededForChapter)
		{
			ChapterRequirementsText.text = nbObjectivesFulfiled + " / " + nbObjectivesNeededForChapter;
			ChapterRequirementsPanel.SetActive(true);
			CanvasGroup unlockCanvasGroup = ChapterRequirementsPanel.GetComponent<CanvasGroup>();
			unlockCanvasGroup.alpha = 0;
			unlockCanvasGroup.DOFade(1, 0.5f).SetDelay(0.6f);
		}
		else
		{
			CanvasGroup unlockCanvasGroup = ChapterRequirementsPanel.GetComponent<CanvasGroup>();
			unlockCanvasGroup.DOFade(0, 0.2f).OnComplete(() =>
			{
				ChapterRequirementsPanel.SetActive(false);
			});
		}

		// Instanciate controls for each level of this chapter
		if (GlobalControllers == null)
			GlobalControllers = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);
		// Looked up again here in case GlobalControllers is null.
		var main = GlobalControllers.GetComponent<Main>();
		yield return StartCoroutine(main.DoWaitSetNumberOfLevelsInChapter(UserDataManager.CurrentChapter));
		// Each button's show delay is 0.05 s later than the one before: level 1 at 0.25 s, level
		// 10 at 0.70 s.
		float delayToShow = 0.25f;
		_nbLevelsInChapter = UserDataManager.GetNumberOfLevelsInChapter(UserDataManager.CurrentChapter);
		for (int i = 1; i <= _nbLevelsInChapter; i++)
		{
			var levelControl = Instantiate(LevelControlPrefab);
			levelControl.transform.SetParent(LevelsPanel.transform);
			var levelButtonController = levelControl.SafeGetComponent<LevelButtonController>();
			if (levelButtonController != null)
			{
				ObjectiveResultEnum[] objectivesFulfilment = null;
				var levelResult = UserDataManager.GetLevelResult(chapterNumber, i);
				// A level with no stored result is treated as locked, with no objective results.
				bool isLocked = true;
				if (levelResult != null)
				{
					objectivesFulfilment = levelResult.ObjectivesFulfilment;
					isLocked = levelResult.IsLocked;
				}
				// Counts the entries whose result is not None, so a three-entry array with one
				// None gives 2.
				int nbObjectivesFullfiled = 0;
				if (objectivesFulfilment != null)
				{
					for (int j = 0; j < objectivesFulfilment.Length; j++)
					{
						if (objectivesFulfilment[j] != ObjectiveResultEnum.None)
							nbObjectivesFullfiled++;
					}
				}
				levelButtonController.Setup(UserDataManager.CurrentChapter, i, isLocked, objectivesFulfilment, nbObjectivesFullfiled, this, delayToShow);
			}

			delayToShow += 0.05f;
		}

		// Selection starts at CurrentLevel clamped to the chapter. CurrentLevel 15 with 12 levels
		// selects index 11; CurrentLevel 0 gives -1, which is raised to 0.
		_currentlySelectedIndex = Math.Min(UserDataManager.CurrentLevel, _nbLevelsInChapter) - 1;
		if (_currentlySelectedIndex < 0)
			_currentlySelectedIndex = 0;
		HighlightCurrentlySelectedLevel();
	}

	/// <summary>
	/// Runs only on non-touch devices. The counter advances for every child, with or without a
	/// LevelButtonController, so it matches GetChild indices.
	/// </summary>
	private void HighlightCurrentlySelectedLevel()
	{
		if (!TouchHelper.IsTouchScreen)
		{
			int i = -1;
			foreach (Transform child in LevelsPanel.transform)
			{
				i++;
				var buttonController = child.gameObject.SafeGetComponent<LevelButtonController>();
				if (buttonController != null)
				{
					if (i == _currentlySelectedIndex)
						buttonController.Highlight();
					else
						buttonController.StopHighlight();
				}
			}
		}
	}

	/// <summary>
	/// Setup hands this page to each LevelButtonController, and controller selection also calls
	/// this. It does nothing while a drag is in progress.
	/// </summary>
	public void OnLevelButtonClicked(int chapterNb, int levelNb)
	{
		if (!_isDoingHorizontalSlide)
		{
			_soundManager.PlayButtonClickedSound();

			_navigationController.PlayLevel(chapterNb, levelNb);
		}
	}

	public void PreviousButtonClickHandler()
	{
		// Does nothing on chapter 1; NextButtonClickHandler likewise stops at NbChapters.
		if (UserDataManager.CurrentChapter > 1)
		{
			if (_soundManager != null)
			{
				_soundManager.PlayButtonClickedSound();
			}
			StartCoroutine(Setup(UserDataManager.CurrentChapter - 1));
		}
	}

	public void NextButtonClickHandler()
	{
		if (UserDataManager.CurrentChapter < ScriptableObjectsManager.Settings.NbChapters)
		{
			if (_soundManager != null)
			{
				_soundManager.PlayButtonClickedSound();
			}
			StartCoroutine(Setup(UserDataManager.CurrentChapter + 1));
		}
	}

	public void SettingsButtonClickHandler()
	{
		if(_soundManager != null)
		{
			_soundManager.PlayButtonClickedSound();
		}
		SettingsPanel.GetComponent<SettingsPanel>().Show();
	}

	public void AboutButtonClickHandler()
	{
		if (_soundManager != null)
		{
			_soundManager.PlayButtonClickedSound();
		}
		AboutPanel.GetComponent<AboutPanel>().Show();
	}

	public void AchievementsButtonClickHandler()
	{
		if (_soundManager != null)
		{
			_soundManager.PlayButtonClickedSound();
		}
		_achievementsManager.DisplayAchievementsList();
	}
}
