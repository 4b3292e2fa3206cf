/*
 * Builds and animates the objectives list for one level, with the results read from saved user
 * data. Setup stores its dependencies and subscribes to the navigation transition event. It then
 * applies an optional position offset, caches the camera blur when the user preference allows it,
 * and calls SetObjectives to create the rows. Show and Hide fade the panel and toggle that cached
 * blur. When a transition starts, the handler unsubscribes itself and hides the panel, and
 * OnDestroy removes the subscription if the panel is destroyed first.
 */
using UnityStandardAssets.ImageEffects;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ObjectivesPanel : MonoBehaviour
{
    [Header("Elements")]
    public Transform SubPanel;
    public GameObject BackgroundButton;
    [Header("Prefabs")]
    public GameObject ObjectiveContainerPrefab;
    [Header("Settings")]
    public float StartY = -150f;
    public float OffsetY = 130f;

    // Data
    private int _chapterNb;
    private int _levelNb;
    private SoundManager _soundManager;
    private NavigationController _navigationController;
    private GameManager _gameManager;

    // Other
    private CanvasGroup _canvasGroup;
    private BlurOptimized _cameraBlur;
    void Awake()
    {
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        // Starts invisible so nothing shows before Show fades it in.
        _canvasGroup.alpha = 0;
    }

    void OnDestroy()
    {
        if (_navigationController != null)
        {
            _navigationController.OnStartTransitionEvent -= NavigationController_OnStartTransitionEvent;
        }
    }

    public void Setup(int chapterNb, int levelNb, SoundManager soundManager, NavigationController navigationController, GameManager gameManager, Vector2 offset, bool isBackgroundButtonEnabled = true)
    {
        // Data init
        _chapterNb = chapterNb;
        _levelNb = levelNb;
        _soundManager = soundManager;
        _navigationController = navigationController;
        _gameManager = gameManager;

        // Setup event
        _navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;

        gameObject.SetActive(true);

        // Some scenes need a different position
        if (offset != Vector2.zero)
        {
            Vector3 pos = transform.position;
            pos += offset.ToVector3();
            transform.position = pos;
        }

        BackgroundButton.SetActive(isBackgroundButtonEnabled);
        if (UserDataManager.UserPreferences.AreVignetteAndBlurEffectsEnabled)
        {
            // Stays null when the preference is off, which makes Show and Hide skip the blur.
            _cameraBlur = Camera.main.gameObject.SafeGetComponent<BlurOptimized>();
        }
        SetObjectives(_gameManager.Level.Objectives, _gameManager.NbObjectivesInLevel);
    }

    private void SetObjectives(System.Collections.Generic.List<Objective> objectives, int nbObjectives)
    {
        // Clears rows from any earlier Setup; with a null list the panel is left empty.
        SubPanel.gameObject.DestroyChildren();

        if (objectives != null)
        {
            // Both objectives and the saved ObjectivesFulfilment array must hold at least
            // nbObjectives entries.
            for (int i = 0; i < nbObjectives; ++i)
            {
                Objective objective = objectives[i];
                GameObject objectiveContainerGO = Instantiate(ObjectiveContainerPrefab);
                objectiveContainerGO.transform.SetParent(SubPanel);
                RectTransform rt = objectiveContainerGO.GetComponent<RectTransform>();
                // Rows stack downward: with the defaults, i = 0, 1, 2 sit at y = -150, -280 and
                // -410.
                rt.anchoredPosition = new Vector2(0, StartY - (i * OffsetY));

                // SOUND
                float soundDelay = i * 0.3f;
                _soundManager.PlayObjectiveSound(soundDelay);

                // OBJECTIVE STATE
                ObjectiveResultEnum result = UserDataManager.GetLevelResult(_chapterNb, _levelNb).ObjectivesFulfilment[i];
                bool hasObjectiveResultChanged = _gameManager.HasObjectiveResultChanged(i);
                // The saved fulfilled count goes up once for each changed objective every time
                // this runs, so calling Setup again for the same level adds to it again.
                if (hasObjectiveResultChanged)
                {
                    UserDataManager.IncrementNbObjectivesFulfiled();
                }
                ObjectiveContainerPanel objectiveContainerPanel = objectiveContainerGO.GetComponent<ObjectiveContainerPanel>();
                StartCoroutine(objectiveContainerPanel.Setup(objective, result, hasObjectiveResultChanged));

                // POSITION + ANIMATION
                float delay = 0.3f + (i * 0.15f);
                // Must follow the anchoredPosition assignment above, because the effect reads that
                // x as the slide target.
                DoObjectivePresentationEffect(delay, objectiveContainerGO);
            }
        }
    }

    private void DoObjectivePresentationEffect(float delay, GameObject objectiveGO)
    {
        CanvasGroup cg = objectiveGO.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        cg.DOFade(1, 0.3f).SetDelay(delay);

        RectTransform rt = objectiveGO.GetComponent<RectTransform>();
        float x = rt.anchoredPosition.x;
        // Moves the row 100 units left so the tween can slide it back to its laid-out x.
        rt.anchoredPosition = new Vector2(x - 100.0f, rt.anchoredPosition.y);
        rt.DOAnchorPosX(x, 0.3f).SetDelay(delay); 
    }

    public void Show()
    {
        // Show does not activate the object, so Setup must have run first; it calls
        // SetActive(true).
        _canvasGroup.blocksRaycasts = true;

        _canvasGroup.alpha = 0;
        _canvasGroup.DOFade(1, 0.3f);

        if (_cameraBlur != null)
        {
            _cameraBlur.enabled = true;
        }
    }

    public void Hide()
    {
        // An inactive panel is left as it is, so no fade or deactivation is scheduled for it.
        if (gameObject.activeInHierarchy)
        {
            // Input stops at once, while the object is deactivated only after the 0.2 s fade
            // completes.
            _canvasGroup.blocksRaycasts = false;

            _canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });

            if (_cameraBlur != null)
            {
                _cameraBlur.enabled = false;
            }
        }
    }

    private void NavigationController_OnStartTransitionEvent(object sender, System.EventArgs e)
    {
        // Unsubscribes before hiding, so later transitions do not call Hide again for this panel.
        _navigationController.OnStartTransitionEvent -= NavigationController_OnStartTransitionEvent;
        Hide();
    }
}
