/*
 * Runs the level screen. Start finds the global controllers, sets the water colors for the level's
 * environment, waits for GameManager to set up the board and enter the pool, and only then opens
 * the player's turn. Each frame, ManageInput turns swipes, mouse drags, Rewired axes and arrow
 * keys into a hero direction, a molus activation or a target tile and hands it to GameManager.
 * _listenToUserInput, _listenToMolus and _boardInputMode decide which input is read; public
 * callbacks switch them back on. Restart and level select hook the navigation start-transition
 * event, which fades in the loading background and raises OnEndTransitionEvent once it is opaque.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class GamePage : MonoBehaviour {
    /// <summary>
    /// Gate for board input. It is cleared as soon as an input is passed to GameManager, so a held
    /// key or stick gives one input until a callback such as OnDirectionInputRefused or
    /// StartPlayerTurn sets it again.
    /// </summary>
    private bool _listenToUserInput;
    /// <summary>
    /// Chooses what ManageInput reads: hero directions (set by StartPlayerTurn and
    /// OnMolusDeselected) or a target tile (set by OnPlayerAttemptTargetSelection).
    /// </summary>
    private BoardInputModeEnum _boardInputMode;
    /// <summary>
    /// Tracks whether molus activation is accepted; the bag panel's actions are enabled and
    /// disabled together with it.
    /// </summary>
    private bool _listenToMolus;

    [Header("Objects")]
    public GameObject LoadingBackground;
    /// <summary>
    /// While this object is active in the hierarchy, ManageInput returns at once, so even the
    /// global keys are ignored.
    /// </summary>
    public GameObject OverCanvas;

    [Header("UI")]
    public GameObject MainPanel;
    public GameObject InfoPanel;
    public GameObject BagPanel;
    public GameObject ObjectivesButtonPanel;
    public GameObject ObjectivesPanel;
    public GameObject EffectiveMolusOnHeroPanel;
    public GameObject SettingsPanel;
    public Image EffectiveMolusOnHeroImage;
    public GameObject NbMovesPanel;
    public Text NbMovesText;
    public GameObject LevelNumberPanel;
    public Text LevelNumberText;

    [Header("Prefabs")]
    public GameObject InputManagerPrefab;

    [Header("Used when starting with Game Scene")]
    [Tooltip("For testing when playing directly GameScene")]
    public int SceneTestChapterNb = 1;

    [Tooltip("For testing when playing directly GameScene")]
    public int SceneTestLevelNb = 1;

    /// <summary>
    /// True from a touch or mouse press until a direction is found, the time limit passes, the
    /// press ends, or listening is stopped.
    /// </summary>
    private bool _isSliding;
    private float _slideStartTime;
    /// <summary>
    /// Screen position where the current slide began; deltas in ManageSlide are measured from it.
    /// </summary>
    private Vector2 _touchOrigin = Vector2.zero;
    private GameManager _gameManager;
    private SoundManager _soundManager;
    private CutscenesManager _cutscenesManager;
    private NavigationController _navigationController;
    private BagPanelController _bagPanelController;
    private MainPanel _mainPanel;
    private ObjectivesButtonPanel _objectivesButtonPanel;
    private ObjectivesPanel _objectivesPanel;
    /// <summary>
    /// Keyboard or gamepad cursor for target selection. Null means the next step starts from the
    /// hero's current coordinates.
    /// </summary>
    private TileCoordinates _currentTargetInputCoords;
    /// <summary>
    /// Latch so that a held stick moves the target cursor by one tile only. It is released once
    /// both axes fall back under 0.25.
    /// </summary>
    private bool _isCurrentlyMovingTargetInputCoords;
    private Player _player;

    /// <summary>
    /// Target chosen by the player, published for whoever waits on it. It is emptied at the start
    /// of each target selection. HandleTargetInput sets it, to null when a click hits no collider.
    /// </summary>
    public GenericHolder<TileCoordinates> LastTargetInputCoords { get; private set; }

    #region --------------------------------------------- INIT -------------------------------------------------------
    /// <summary>
    /// References are fetched here rather than in Start because OnEnable, which runs right after
    /// Awake on the same object, already subscribes to _bagPanelController.
    /// </summary>
    private void Awake() {
        _gameManager = gameObject.SafeGetComponent<GameManager>();
        _navigationController = gameObject.SafeGetComponent<NavigationController>();
        _bagPanelController = BagPanel.GetComponent<BagPanelController>();
        _cutscenesManager = gameObject.SafeGetComponent<CutscenesManager>();
        _mainPanel = MainPanel.GetComponent<MainPanel>();
        _objectivesButtonPanel = ObjectivesButtonPanel.GetComponent<ObjectivesButtonPanel>();
        _objectivesPanel = ObjectivesPanel.GetComponent<ObjectivesPanel>();
        LastTargetInputCoords = new GenericHolder<TileCoordinates>();

        // An InputManager is instantiated only when this object has none. Rewired's ReInput needs
        // one to be active before player 0 can be fetched below.
        if (!gameObject.HasComponent<InputManager>()) {
            Instantiate(InputManagerPrefab);
        }

        _player = ReInput.players.GetPlayer(0);
    }

    private void Start() {
        GameObject globalControllersGameObject =
            GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);

        // To update quality settings in global controllers scene
        SettingsManager settingsManager = globalControllersGameObject.SafeGetComponent<SettingsManager>();
        if (settingsManager != null) {
            settingsManager.UpdateQualitySettings();
        } else {
            DebugHelper.LogWarning("GamePage Start couldn't get SettingsManager");
        }

        _soundManager = globalControllersGameObject.SafeGetComponent<SoundManager>();
        if (_soundManager != null) {
            _soundManager.StopAllSounds();
            _soundManager.SwitchToAmbience();
        } else {
            DebugHelper.LogWarning("GamePage Start couldn't get SoundManager");
        }

        // The sound manager may be null here when it was not found above.
        _mainPanel.Setup(_soundManager);
        // InitGame runs synchronously up to its first yield, so chapter and level are already
        // settled when the check below reads CurrentChapter. Until StartPlayerTurn runs,
        // _listenToUserInput stays false, so only the global keys in ManageInput work during
        // setup.
        StartCoroutine(InitGame());

        // For a player who has not finished level 1, InitGame has just forced CurrentChapter to 1,
        // so the number of levels is computed for chapter 1.
        if (!UserDataManager.UserData.HasFinishedLevel1) {
            Main main = globalControllersGameObject.GetComponent<Main>();
            StartCoroutine(main.DoWaitSetNumberOfLevelsInChapter(UserDataManager.CurrentChapter));
        }
    }

    private void Update() {
        ManageInput();
    }

    private void OnEnable() {
        _bagPanelController.MolusClickedEvent += OnMolusClickedEvent;
    }

    /// <summary>
    /// Removing a handler that was never added does nothing in C#, so both removals are harmless.
    /// The shared materials are reset to the pool colors so that a river or sea color set by
    /// SetUnderwaterMaterialColor does not stay on them after this page goes away.
    /// </summary>
    private void OnDisable() {
        _bagPanelController.MolusClickedEvent -= OnMolusClickedEvent;
        _navigationController.OnStartTransitionEvent -= NavigationController_OnStartTransitionEvent;
        ScriptableObjectsManager.Effects.UnderwaterMaterial.color =
                ScriptableObjectsManager.Settings.UnderwaterColorPool;
        ScriptableObjectsManager.Effects.ShadowOnWaterMaterial.color =
                ScriptableObjectsManager.Settings.ShadowOnWaterColorPool;
    }

    /// <summary>
    /// A player who has not finished level 1 always plays chapter 1 level 1. Otherwise, a
    /// CurrentLevel below 1 means no level was chosen, so the inspector test values are used.
    /// </summary>
    private IEnumerator InitGame() {
        if (!UserDataManager.UserData.HasFinishedLevel1) {
            UserDataManager.CurrentChapter = 1;
            UserDataManager.CurrentLevel = 1;
        } else if (UserDataManager.CurrentLevel < 1) {
            UserDataManager.CurrentChapter = SceneTestChapterNb;
            UserDataManager.CurrentLevel = SceneTestLevelNb;
        }

        SetUnderwaterMaterialColor();
        // Both panels start transparent so they can fade in later; the text gets chapter (via
        // ToRoman), " - ", then the level number.
        LevelNumberPanel.GetComponent<CanvasGroup>().alpha = 0;
        LevelNumberText.text = GameDataHelper.ToRoman(UserDataManager.CurrentChapter) + " - " + UserDataManager.CurrentLevel;

        NbMovesPanel.GetComponent<CanvasGroup>().alpha = 0;
        // Zero shows an empty text, as UpdateNbMovesDisplay blanks any count of 0 or less.
        UpdateNbMovesDisplay(0);

        // The inventory slot count and objective count read below are only known after
        // GameManager's setup coroutine ends.
        yield return StartCoroutine(_gameManager.DoWaitSetupGame());

        int nbInventorySlots = _gameManager.NbInventorySlotsInLevel;
        // The bag is always initialised, even with zero slots, but only shown when the level has
        // at least one.
        _bagPanelController.Init(nbInventorySlots);
        if (nbInventorySlots > 0) {
            _bagPanelController.Show();
        }

        DisplayMainPanel();
        DisplayLevelNumberPanel();
        DisplayNbMovesPanel();

        // The objectives button appears only if the level has objectives and a stored result
        // exists for it, whose fulfilment array seeds the indicators.
        if (_gameManager.NbObjectivesInLevel > 0) {
            UserLevelResult userLevelResult = UserDataManager.GetCurrentLevelResult();
            if (userLevelResult != null) {
                ObjectiveResultEnum[] playerObjectiveResults = userLevelResult.ObjectivesFulfilment;
                _objectivesButtonPanel.Setup(playerObjectiveResults, _gameManager.NbObjectivesInLevel);
                _objectivesButtonPanel.Show();
            }
        }

        // The loading background fades out while the hero enters the pool. StartPlayerTurn waits
        // for that entry, so input stays off during the intro.
        HideLoadingBackground();
        yield return StartCoroutine(_gameManager.DoWaitEnterCurrentPool(false));

        StartPlayerTurn();
    }

    #endregion

    #region --------------------------------------------- VISUALS UPDATES ON GAME START ---------------------------------

    private void DisplayLoadingBackground() {
        SpriteRenderer spriteRenderer = LoadingBackground.SafeGetComponent<SpriteRenderer>();
        if (spriteRenderer != null) {
            // Stops any fade still running before forcing the background opaque.
            spriteRenderer.DOKill();
            spriteRenderer.SetAlpha(1);
            LoadingBackground.SetActive(true);
        }
    }

    private void HideLoadingBackground() {
        SpriteRenderer spriteRenderer = LoadingBackground.SafeGetComponent<SpriteRenderer>();
        if (spriteRenderer != null) {
            spriteRenderer.DOKill();

            // With the 0.5 s delay the background is fully transparent 2 s after the call, and is
            // then deactivated.
            float duration = 1.5f;

            spriteRenderer
                .DOFade(alpha: 0, duration: duration)
                .SetDelay(0.5f)
                .OnComplete(() => LoadingBackground.SetActive(false));
        }
    }

    /// <summary>
    /// UnderwaterMaterial and ShadowOnWaterMaterial are shared assets, so setting their colors
    /// changes every object using them. An unknown environment leaves them unchanged and only logs
    /// an error.
    /// </summary>
    private void SetUnderwaterMaterialColor() {
        switch (UserDataManager.CurrentLevelEnvironment) {
            case LevelEnvironmentEnum.SwimmingPool:
                ScriptableObjectsManager.Effects.UnderwaterMaterial.color =
                        ScriptableObjectsManager.Settings.UnderwaterColorPool;
                ScriptableObjectsManager.Effects.ShadowOnWaterMaterial.color =
                        ScriptableObjectsManager.Settings.ShadowOnWaterColorPool;
                break;
            case LevelEnvironmentEnum.River:
                ScriptableObjectsManager.Effects.UnderwaterMaterial.color =
                        ScriptableObjectsManager.Settings.UnderwaterColorRiver;
                ScriptableObjectsManager.Effects.ShadowOnWaterMaterial.color =
                        ScriptableObjectsManager.Settings.ShadowOnWaterColorRiver;
                break;
            case LevelEnvironmentEnum.Sea:
                ScriptableObjectsManager.Effects.UnderwaterMaterial.color =
                        ScriptableObjectsManager.Settings.UnderwaterColorSea;
                ScriptableObjectsManager.Effects.ShadowOnWaterMaterial.color =
                        ScriptableObjectsManager.Settings.ShadowOnWaterColorSea;
                break;
            default:
                DebugHelper.LogError("SetUnderwaterMaterialColor : unknown chapter number : " +
                                     UserDataManager.CurrentChapter);
                break;
        }
    }

    /// <summary>
    /// Starts a turn: direction mode, molus activation enabled and board input enabled, with slide
    /// state reset.
    /// </summary>
    public void StartPlayerTurn() {
        _boardInputMode = BoardInputModeEnum.ListenToDirection;

        StartListeningToMolus();
        StartListeningToUserInput();
    }

    private void StartListeningToMolus() {
        _listenToMolus = true;
        _bagPanelController.EnableActions();
    }

    private void StopListeningToMolus() {
        _listenToMolus = false;
        _bagPanelController.DisableActions();
    }

    /// <summary>
    /// The flag is set only on chapter 1 level 1. Once set, InitGame stops forcing level 1 and the
    /// main and level-number panels start appearing.
    /// </summary>
    public IEnumerator ManageWin() {
        if (UserDataManager.CurrentChapter == 1 && UserDataManager.CurrentLevel == 1 && !UserDataManager.UserData.HasFinishedLevel1) {
            UserDataManager.UserData.HasFinishedLevel1 = true;
        }

        if (_soundManager != null) {
            _soundManager.SwitchToMusic();
        }

        // Yields a single frame after starting the cutscene.
        _cutscenesManager.PlayScene();
        yield return null;
    }

    /// <summary>
    /// The 0.4 s wait between whistle and music happens only when a sound manager exists. The level
    /// then restarts through the same path as the restart button.
    /// </summary>
    public IEnumerator ManageLost() {
        if (_soundManager != null) {
            _soundManager.PlayWhistleSound();

            yield return new WaitForSeconds(0.4f);
            _soundManager.SwitchToMusic();
        }

        RestartButtonHandler();
        yield return null;
    }

    /// <summary>
    /// Shown only after level 1 is finished. The panel moves 112 local units (100 + 12) above its
    /// current y over 1 s after a 0.8 s delay, with an overshooting ease.
    /// </summary>
    private void DisplayMainPanel() {
        if (UserDataManager.UserData.HasFinishedLevel1) {
            RectTransform rectTransform = MainPanel.GetComponent<RectTransform>();
            float initialY = rectTransform.localPosition.y;

            MainPanel.SetActive(true);

            rectTransform
            .DOLocalMoveY(initialY + 100 + 12, 1)
            .SetEase(Ease.OutBack)
                .SetDelay(0.8f);

            // Closing before showing resets the panel to its closed state.
            _mainPanel.Close();
            _mainPanel.Show();
        }
    }

    private void DisplayLevelNumberPanel() {
        if (UserDataManager.UserData.HasFinishedLevel1) {
            // After level 1 only: fades in over 1.5 s after a 1 s delay.
            LevelNumberPanel.GetComponent<CanvasGroup>().DOFade(1, 1.5f).SetDelay(1);
        }
    }

    private void HideLevelNumberPanel() {
        LevelNumberPanel.GetComponent<CanvasGroup>().DOFade(0, 0.3f);
    }

    private void DisplayNbMovesPanel() {
    }

    public void UpdateNbMovesDisplay(int nbMoves) {
        // For example 5 shows "5", while 0 or a negative count shows nothing.
        NbMovesText.text = nbMoves > 0 ? nbMoves.ToString() : string.Empty;
    }

    private void HideNbMovesPanel() {
    }

    /// <summary>
    /// The effective molus sprite is kept (false), so DisplayEffectiveMolusOnHero can show it again
    /// when the objectives panel closes.
    /// </summary>
    private void HidePanels() {
        _mainPanel.Hide();
        _bagPanelController.Hide();
        HideEffectiveMolusOnHero(false);
        _objectivesButtonPanel.Hide();
        HideLevelNumberPanel();
        HideNbMovesPanel();
    }

    private void DisplayObjectivesPanel(Vector2 offset, bool isBackgroundButtonEnabled) {
        _objectivesPanel.Setup(UserDataManager.CurrentChapter,
                               UserDataManager.CurrentLevel,
                               _soundManager, _navigationController, _gameManager,
                               offset, isBackgroundButtonEnabled);
        _objectivesPanel.Show();
    }

    /// <summary>
    /// Restores what HidePanels hid. The effective molus reappears only if a sprite is still set,
    /// and the bag only if the level has slots.
    /// </summary>
    public void OnHideObjectivesPanel() {
        _objectivesPanel.Hide();
        DisplayMainPanel();
        DisplayEffectiveMolusOnHero();

        if (_gameManager.NbInventorySlotsInLevel > 0) {
            _bagPanelController.Show();
        }

        _objectivesButtonPanel.Show();
        DisplayLevelNumberPanel();
        DisplayNbMovesPanel();
    }

    public void SettingsButtonClickHandler() {
        SettingsPanel.GetComponent<SettingsPanel>().Show();
    }
    #endregion

    #region --------------------------------------------- USER INPUT -------------------------------------------------------
    // ALGORITHM INPUT
    private void ManageInput() {
        // An active OverCanvas blocks every command below, including the global keys.
        if (OverCanvas.activeInHierarchy) {
            return;
        }

        if (_listenToUserInput) {
            // This pattern will only process user input for direction when it's allowed
            switch (_boardInputMode) {
                case BoardInputModeEnum.ListenToDirection:
                    DirectionEnum inputDirection = DirectionEnum.None;

                    // TOUCH
                    if (Input.touchCount > 0) {
                        Touch touch = Input.touches[0];
                        inputDirection = ManageSlide(touch.fingerId, touch.position, touch.phase);
                    } else if (Input.GetMouseButtonDown(0)) {
                        inputDirection = ManageSlide(10, Input.mousePosition, TouchPhase.Began);
                    } else if (Input.GetMouseButton(0)) {
                        inputDirection = ManageSlide(10, Input.mousePosition, TouchPhase.Moved);
                    } else if (Input.GetMouseButtonUp(0)) {
                        inputDirection = ManageSlide(10, Input.mousePosition, TouchPhase.Ended);
                    }

                    // Read after touch, so a key or axis overrides a swipe found in the same
                    // frame. The 0.5 threshold is tested horizontal first, so a diagonal stick
                    // gives Left or Right.
                    if (_player.GetAxis("Move Horizontal") < -0.5f ||
                        Input.GetKeyDown(KeyCode.LeftArrow)) {
                        inputDirection = DirectionEnum.Left;
                    } else if (_player.GetAxis("Move Horizontal") > 0.5f ||
                               Input.GetKeyDown(KeyCode.RightArrow)) {
                        inputDirection = DirectionEnum.Right;
                    } else if (_player.GetAxis("Move Vertical") > 0.5f || Input.GetKeyDown(KeyCode.UpArrow)) {
                        inputDirection = DirectionEnum.Up;
                    } else if (_player.GetAxis("Move Vertical") < -0.5f || Input.GetKeyDown(KeyCode.DownArrow)) {
                        inputDirection = DirectionEnum.Down;
                    }

                    // HandleDirectionInput stops listening, so a stick held over several frames
                    // sends a single direction.
                    if (inputDirection != DirectionEnum.None) {
                        HandleDirectionInput(inputDirection);
                    }
                    break;

                case BoardInputModeEnum.ListenToTarget:
                    // Clicks over a UI element are ignored. The ray's hit collider is expected to
                    // sit under the tile object holding the WaterController, whose item
                    // coordinates become the target. A miss sends null.
                    if (!EventSystem.current.IsPointerOverGameObject() && Input.GetMouseButtonDown(0)) {
                        TileCoordinates inputTargetCoordinates = null;

                        // https://answers.unity.com/questions/185396/how-to-raycast-2d.html
                        RaycastHit hit;
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                        if (Physics.Raycast(ray, out hit)) {
                            GameObject tileGO = hit.transform.parent.gameObject;
                            WaterController itemController = tileGO.SafeGetComponent<WaterController>();
                            inputTargetCoordinates = itemController.Item.Coordinates;
                        }

                        HandleTargetInput(inputTargetCoordinates);
                    }

                    // One step per stick push: after a move the latch blocks further steps until
                    // the stick returns near the center below.
                    if (!_isCurrentlyMovingTargetInputCoords) {
                        DirectionEnum inputDirectionTile = DirectionEnum.None;
                        if (_player.GetAxis("Move Horizontal") < -0.5f ||
                            Input.GetKeyDown(KeyCode.LeftArrow)) {
                            inputDirectionTile = DirectionEnum.Left;
                        } else if (_player.GetAxis("Move Horizontal") > 0.5f ||
                                   Input.GetKeyDown(KeyCode.RightArrow)) {
                            inputDirectionTile = DirectionEnum.Right;
                        } else if (_player.GetAxis("Move Vertical") > 0.5f || 
                                   Input.GetKeyDown(KeyCode.UpArrow)) {
                            inputDirectionTile = DirectionEnum.Up;
                        } else if (_player.GetAxis("Move Vertical") < -0.5f || 
                                   Input.GetKeyDown(KeyCode.DownArrow)) {
                            inputDirectionTile = DirectionEnum.Down;
                        }

                        if (inputDirectionTile != DirectionEnum.None) {
                            HandleTargetSelectDirectionInput(inputDirectionTile);
                            _isCurrentlyMovingTargetInputCoords = true;
                        }
                    } else if (Math.Abs(_player.GetAxis("Move Horizontal")) < 0.25f &&
                               Math.Abs(_player.GetAxis("Move Vertical")) < 0.25f) {
                        _isCurrentlyMovingTargetInputCoords = false;
                    }
                    break;
            }

            // This block will process any other command
            if (_listenToMolus) {
                // When exactly one action is available, the loop walks the bag's children to the
                // index of the first slot that is not empty and activates that molus.
                if (Input.GetKeyUp(KeyCode.Space) || _player.GetButtonDown("Select")) {
                    int nbActions = _bagPanelController.NbActions;

                    if (nbActions > 0) {
                        _soundManager.PlayButtonClickedSound();

                        if (nbActions > 1) {
                            DebugHelper.LogError("Not implemented !");
                        } else {
                            int molusManualActivationValue = 0;
                            while (_bagPanelController.ButtonsPanel.GetChild(molusManualActivationValue).GetComponent<BagItemController>().IsEmpty) {
                                molusManualActivationValue++;
                            }
                            HandleMolusInput(molusManualActivationValue);
                        }
                    }
                }
            } else if (_boardInputMode == BoardInputModeEnum.ListenToTarget) {
                if (_player.GetButtonDown("Use") || Input.GetKeyUp(KeyCode.Space)) {
                    HandleTargetInput(_currentTargetInputCoords);
                }
            }
        }

        // This block will process global commands like level select, restart, etc.
        if (_player.GetButtonUp("Level Select") || Input.GetKeyDown(KeyCode.L)) {
            // These run even while board input is off. Escape takes the same route as
            // LevelSelectButtonHandler, but without the click sound.
            LevelSelectButtonHandler();
        } else if (_player.GetButtonUp("Restart") || Input.GetKeyDown(KeyCode.R)) {
            RestartButtonHandler();
        } else if (Input.GetKeyDown(KeyCode.O)) {
            ObjectivesButtonClickHandler();
        } else if (Input.GetKeyDown(KeyCode.Escape)) {
            _mainPanel.Hide();
            _navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;
            _navigationController.GoToLevelSelect();
        }
    }

    /// <summary>
    /// Recognises a swipe while it moves rather than at release. It returns a direction on the
    /// first Moved frame where the larger of the two deltas, divided by screen width (horizontal)
    /// or height (vertical), passes MinimumMoveDistanceToSlide within MaximumDurationToSlide. With
    /// width 1000, a threshold of 0.1 and deltas (150, 40), the ratio is 0.15, giving Right.
    /// Sliding then ends, so one swipe yields one direction.
    /// </summary>
    private DirectionEnum ManageSlide(int touchFingerId, Vector3 touchPosition, TouchPhase touchPhase) {
        DirectionEnum direction = DirectionEnum.None;

        /* References :
         - User slides finger : https://forum.unity.com/threads/swipe-in-all-directions-touch-and-mouse.165416/
         - Unity scripting doc : https://docs.unity3d.com/ScriptReference/EventSystems.EventTrigger.html
         - Rewired doc: https://guavaman.com/projects/rewired/docs/MouseAndTouchInput.html#touch
         - Upgrade 
            - https://answers.unity.com/questions/54390/slide-finger-to-move.html
        */

        if (touchPhase == TouchPhase.Began) {
            _touchOrigin = touchPosition;
            _isSliding = true;
            _slideStartTime = Time.time;
        } else if (_isSliding && touchPhase == TouchPhase.Moved) {
            float slideDuration = Time.time - _slideStartTime;

            // A slide that has not found a direction in time is dropped. Further movement gives
            // nothing until a new press begins.
            if (slideDuration > ScriptableObjectsManager.Settings.MaximumDurationToSlide) {
                _isSliding = false;
            } else {
                Vector2 currentPosition = touchPosition;

                float horizontalDelta = currentPosition.x - _touchOrigin.x;
                float verticalDelta = currentPosition.y - _touchOrigin.y;

                if (Mathf.Abs(horizontalDelta) > Mathf.Abs(verticalDelta)) {
                    float ratio = horizontalDelta / Screen.width;

                    if (ratio > ScriptableObjectsManager.Settings.MinimumMoveDistanceToSlide) {
                        _isSliding = false;
                        direction = DirectionEnum.Right;
                    } else if (ratio < -ScriptableObjectsManager.Settings.MinimumMoveDistanceToSlide) {
                        _isSliding = false;
                        direction = DirectionEnum.Left;
                    }
                } else {
                    float ratio = verticalDelta / Screen.height;

                    if (ratio > ScriptableObjectsManager.Settings.MinimumMoveDistanceToSlide) {
                        _isSliding = false;
                        direction = DirectionEnum.Up;
                    } else if (ratio < -ScriptableObjectsManager.Settings.MinimumMoveDistanceToSlide) {
                        _isSliding = false;
                        direction = DirectionEnum.Down;
                    }
                }
            }
        } else if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled) {
            _isSliding = false;
        }

        return direction;
    }

    /// <summary>
    /// Bag clicks count only while both board and molus input are on. The slot index comes in an
    /// IntEventArgs.
    /// </summary>
    private void OnMolusClickedEvent(object sender, System.EventArgs e) {
        if (_listenToUserInput && _listenToMolus) {
            _soundManager.PlayButtonClickedSound();
            int molusIndex = ((IntEventArgs) e).Value;
            HandleMolusInput(molusIndex);
        }
    }

    /// <summary>
    /// Listening stops before GameManager is called, so later frames cannot send another direction
    /// before the answer. A refusal re-enables input through OnDirectionInputRefused.
    /// </summary>
    private void HandleDirectionInput(DirectionEnum direction) {
        StopListeningToUserInput();
        _gameManager.AttemptHeroDirection(direction);
    }

    /// <summary>
    /// Both board and molus input stay off until a callback such as OnMolusDeselected or
    /// OnPlayerAttemptTargetSelection turns them on.
    /// </summary>
    private void HandleMolusInput(int molusIndex) {
        StopListeningToUserInput();
        StopListeningToMolus();
        _gameManager.AttemptMolusManualActivation(molusIndex);
    }

    /// <summary>
    /// Moves the target cursor one tile from the hero or from its last spot. Up is y + 1 and Down
    /// is y - 1, so a hero at (2, 3) pressing Left gives (1, 3). A step that GameManager reports as
    /// outside the current pool is dropped and the cursor stays put.
    /// </summary>
    private void HandleTargetSelectDirectionInput(DirectionEnum direction) {
        if (_currentTargetInputCoords == null) {
            _currentTargetInputCoords = _gameManager.HeroController.CurrentCoordinates;
        }

        TileCoordinates newTileCoords = _currentTargetInputCoords.Copy();
        switch (direction) {
            case DirectionEnum.Right:
                newTileCoords.x = _currentTargetInputCoords.x + 1;
                break;
            case DirectionEnum.Left:
                newTileCoords.x = _currentTargetInputCoords.x - 1;
                break;
            case DirectionEnum.Up:
                newTileCoords.y = _currentTargetInputCoords.y + 1;
                break;
            case DirectionEnum.Down:
                newTileCoords.y = _currentTargetInputCoords.y - 1;
                break;
        }

        if (!_gameManager.IsOutOfCurrentPoolFromModel(new List<TileCoordinates> { newTileCoords })) {
            _currentTargetInputCoords = newTileCoords;
            _gameManager.SelectMolusTargetTile(_currentTargetInputCoords);
        }
    }

    /// <summary>
    /// Null is stored as-is when a click found no tile.
    /// </summary>
    private void HandleTargetInput(TileCoordinates coords) {
        StopListeningToUserInput();
        LastTargetInputCoords.SetValue(coords);
    }

    /// <summary>
    /// Clearing slide state here means a swipe begun before the stop cannot complete after input
    /// resumes.
    /// </summary>
    private void StopListeningToUserInput() {
        _listenToUserInput = false;
        _isSliding = false;
        _slideStartTime = 0;
    }

    private void StartListeningToUserInput() {
        _isSliding = false;
        _slideStartTime = 0;
        _listenToUserInput = true;
    }

    /// <summary>
    /// Plays the error sound and listens again in the same board mode. The molus flag is left
    /// unchanged.
    /// </summary>
    public void OnDirectionInputRefused() {
        _soundManager.PlayErrorSound(1);
        StartListeningToUserInput();
    }

    /// <summary>
    /// Once a direction is accepted, molus activation stays off until StartPlayerTurn re-enables
    /// it.
    /// </summary>
    public void OnDirectionInputAccepted() {
        StopListeningToMolus();
    }

    public void OnMolusDeselected() {
        _boardInputMode = BoardInputModeEnum.ListenToDirection;
        StartListeningToUserInput();
    }

    /// <summary>
    /// The holder is emptied first so code waiting on it cannot read the previous selection.
    /// </summary>
    public void OnPlayerAttemptTargetSelection() {
        LastTargetInputCoords.Empty();
        _currentTargetInputCoords = null; // each selection starts from the hero, as shown
        _boardInputMode = BoardInputModeEnum.ListenToTarget;
        StartListeningToUserInput();
    }

    /// <summary>
    /// Turns molus input off, then returns to direction mode with board input on.
    /// </summary>
    public void OnMolusConsumed() {
        StopListeningToMolus();
        OnMolusDeselected();
    }

    #endregion

    #region  --------------------------------------------- TRANSITIONS -------------------------------------------------------
    /// <summary>
    /// One-shot: it removes itself, so each transition start needs a new subscription, as the
    /// handlers below add. The background fades from transparent to opaque in 0.3 s, then
    /// OnEndTransitionEvent is raised while the panels are hidden.
    /// </summary>
    private void NavigationController_OnStartTransitionEvent(object sender, EventArgs e) {
        _navigationController.OnStartTransitionEvent -= NavigationController_OnStartTransitionEvent;

        SpriteRenderer spriteRenderer = LoadingBackground.GetComponent<SpriteRenderer>();
        spriteRenderer.DOKill();
        spriteRenderer.SetAlpha(0);
        LoadingBackground.SetActive(true);
        spriteRenderer
            .DOFade(alpha: 1, duration: 0.3f)
            .OnComplete(() => RaiseOnEndTransitionEvent());

        _objectivesPanel.Hide();
        HidePanels();
    }

    /// <summary>
    /// Raised once the loading background is fully opaque after a transition has started.
    /// </summary>
    public event EventHandler OnEndTransitionEvent;

    private void RaiseOnEndTransitionEvent() {
        if (OnEndTransitionEvent != null) {
            OnEndTransitionEvent(this, new EventArgs());
        }
    }

    #endregion

    #region --------------------------------------------- BUTTONS CLICKS HANDLERS ---------------------------

    public void RestartButtonHandler() {
        _soundManager.PlayButtonClickedSound();

        // Subscribes before asking for the transition so the handler is in place when the start
        // event is raised.
        _navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;
        _navigationController.PlayLevel(UserDataManager.CurrentChapter, UserDataManager.CurrentLevel);
    }

    public void LevelSelectButtonHandler() {
        _soundManager.PlayButtonClickedSound();
        _mainPanel.Hide();

        _navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;
        _navigationController.GoToLevelSelect();
    }

    /// <summary>
    /// Does nothing in a level without objectives. Otherwise the other panels are hidden and the
    /// objectives panel is shown with no offset and its background button enabled.
    /// </summary>
    public void ObjectivesButtonClickHandler() {
        if (_gameManager.NbObjectivesInLevel > 0) {
            HidePanels();
            DisplayObjectivesPanel(Vector2.zero, true);
        }
    }

    public void SaveStateHandler() {
        _gameManager.SaveState();
    }

    public void RestoreStateHandler() {
        _gameManager.RestoreState();
    }

    #endregion

    #region --------------------------------------------- MOLUS UI MANAGEMENT ---------------------------

    /// <summary>
    /// In chapter 1 level 6 the bag grows to 1.6 times between 0.6 s and 1.4 s, then shrinks back
    /// between 2 s and 2.4 s.
    /// </summary>
    public void AddMolusButton(int index, Sprite sprite, int activationNb) {
        if (_bagPanelController != null) {
            _bagPanelController.AddMolusButton(index, sprite, activationNb);

            if (UserDataManager.CurrentChapter == 1 && UserDataManager.CurrentLevel == 6) {
                BagPanel.transform.DOScale(new Vector3(1.6f, 1.6f, 1), 0.8f).SetDelay(0.6f);
                BagPanel.transform.DOScale(Vector3.one, 0.4f).SetDelay(2f);
            }
        }
    }

    public void UpdateMolusDisplay(int index, int activationNb) {
        if (_bagPanelController != null) {
            _bagPanelController.UpdateDisplay(index, activationNb);
        }
    }

    public void RemoveMolusButtonAtIndex(int index) {
        if (_bagPanelController != null) {
            _bagPanelController.RemoveMolusButtonAtIndex(index);
        }
    }

    /// <summary>
    /// Waits until the bag's highlight coroutine finishes, and returns at once when there is no bag
    /// controller.
    /// </summary>
    public IEnumerator DoWaitHighlightMolusButtonAtIndex(int index) {
        if (_bagPanelController != null) {
            yield return StartCoroutine(_bagPanelController.DoWaitHighlightMolusButtonAtIndex(index));
        }
    }

    public void StopHighlightMolusButtons() {
        _bagPanelController.StopHighlightMolusButtons();
    }

    /// <summary>
    /// Sets the sprite before displaying it, because DisplayEffectiveMolusOnHero shows the panel
    /// only when a sprite is set.
    /// </summary>
    public void SetEffectiveMolusOnHero(Sprite sprite, int lastForXTurns) {
        EffectiveMolusOnHeroImage.sprite = sprite;
        DisplayEffectiveMolusOnHero();
        UpdateEffectiveMolusOnHeroBadge(lastForXTurns);
    }

    public void UpdateEffectiveMolusOnHeroBadge(int lastForXTurns) {
        EquipmentController equipmentController = EffectiveMolusOnHeroPanel.SafeGetComponent<EquipmentController>();
        if (equipmentController != null) {
            equipmentController.UpdateBadge(lastForXTurns);
        }
    }

    private void DisplayEffectiveMolusOnHero() {
        if (EffectiveMolusOnHeroImage.sprite != null) {
            CanvasGroup canvasGroup = EffectiveMolusOnHeroPanel.SafeGetComponent<CanvasGroup>();
            if (canvasGroup != null) {
                canvasGroup.DOKill();
                canvasGroup.DOFade(1, 0.2f);
            }
        }
    }

    /// <summary>
    /// Loops with no end (-1) until StopHighlightEffectiveMolusOnHero kills the tween and resets
    /// the scale.
    /// </summary>
    public void StartHighlightEffectiveMolusOnHero() {
        EffectiveMolusOnHeroImage.transform.DOShakeScale(ScriptableObjectsManager.Settings.HighlightMolusButtonLoopDuration,
                                                            new Vector3(0.033f, 0.033f, 0))
                                               .SetLoops(-1);
    }

    public void StopHighlightEffectiveMolusOnHero() {
        EffectiveMolusOnHeroImage.transform.DOKill();
        EffectiveMolusOnHeroImage.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// DOKill drops any running fade, so an earlier fade's callback cannot fire. The sprite is
    /// cleared only after this fade completes, and only when asked, letting a later display bring
    /// it back otherwise.
    /// </summary>
    public void HideEffectiveMolusOnHero(bool setSpriteNull) {
        CanvasGroup canvasGroup = EffectiveMolusOnHeroPanel.GetComponent<CanvasGroup>();
        canvasGroup.DOKill();
        canvasGroup
            .DOFade(0, 0.2f)
            .OnComplete(() => {
                            if (setSpriteNull) {
                                EffectiveMolusOnHeroImage.sprite = null;
                            }
                        });
    }

    /// <summary>
    /// Either list may be null and is then skipped. Entries are indicator indexes, animated as
    /// positive (true) or negative (false).
    /// </summary>
    public void AnimateObjectiveIndicators(List<int> positiveObjectivesIndicatorToAnimate,
                                           List<int> negativeObjectivesIndicatorToAnimate) {
        if (positiveObjectivesIndicatorToAnimate != null) {
            foreach (int index in positiveObjectivesIndicatorToAnimate) {
                _objectivesButtonPanel.Animate(index, true);
            }
        }

        if (negativeObjectivesIndicatorToAnimate != null) {
            foreach (int index in negativeObjectivesIndicatorToAnimate) {
                _objectivesButtonPanel.Animate(index, false);
            }
        }
    }
    #endregion
}
