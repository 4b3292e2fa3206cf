/*
 * Handles scene and panel navigation. A scene change has two steps: PlayLevel or GoToLevelSelect
 * raises OnStartTransitionEvent and subscribes to the pages' end-transition events, and the
 * handler that fires loads the scene. Panels are shown one at a time over MainPanel and tracked in
 * _currentPanel. OnDisplayPanel fades a panel in; OnHideCurrentPanel fades and shrinks it,
 * deactivates it, restores MainPanel and raises OnHideCurrentPanelEndedEvent.
 */
using UnityEngine;
using DG.Tweening;
using System;

[DisallowMultipleComponent()]
public class NavigationController : MonoBehaviour
{
    [Header("Pages")]
    public LevelSelectPage LevelSelectPage = null;
    public GamePage GamePage = null;
    public InfoPanel InfoPanel = null;

    [Header("Panels")]
    public GameObject MainPanel = null;
    /// <summary>
    /// At most one popped panel; null means only MainPanel is showing.
    /// </summary>
    private GameObject _currentPanel = null;

    [Header("Parameters")]
    public float AnimationDuration = 0.2f;
    public string GameSceneName = "GameScene";
    public string LevelSelectSceneName = "LevelSelectScene";

    // =================================================================================
    // OVERRIDES
    // =================================================================================

    // Use this for initialization
    private void Start()
    {
        if (MainPanel != null)
        {
            MainPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Detaching handlers keeps pages that outlive this controller from calling into it after it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (LevelSelectPage != null)
        {
            LevelSelectPage.OnEndTransitionEvent -= PlayLevel_OnEndTransitionEvent;
        }

        if (GamePage != null)
        {
            GamePage.OnEndTransitionEvent -= GamePage_OnEndTransitionEvent;
            GamePage.OnEndTransitionEvent -= PlayLevel_OnEndTransitionEvent;
        }

        if (InfoPanel != null)
        {
            InfoPanel.OnEndTransitionEvent -= InfoPanel_OnEndTransitionEvent;
            InfoPanel.OnEndTransitionEvent -= PlayLevel_OnEndTransitionEvent;
        }
    }

    // =================================================================================
    // NAVIGATION METHODS
    // =================================================================================

    public void Quit()
    {
        DebugHelper.Log("Exiting game");
        Application.Quit();
    }

    /// <summary>
    /// Play level.
    /// </summary>
    public void PlayLevel(int chapter, int number)
    {
        // Stored before the transition, because the end handler reads the chapter and level from
        // UserDataManager rather than from these parameters.
        UserDataManager.CurrentChapter = chapter;
        UserDataManager.CurrentLevel = number;

        // Subscriptions are made after raising, so an end-transition fired synchronously during
        // the raise is not caught.
        RaiseOnStartTransitionEvent();

        if (LevelSelectPage != null)
        {
            // All three pages are subscribed; the handler detaches from all three, so only the
            // first page to end its transition triggers the load.
            LevelSelectPage.OnEndTransitionEvent += PlayLevel_OnEndTransitionEvent;
        }

        if (GamePage != null)
        {
            GamePage.OnEndTransitionEvent += PlayLevel_OnEndTransitionEvent;
        }

        if (InfoPanel != null)
        {
            InfoPanel.OnEndTransitionEvent += PlayLevel_OnEndTransitionEvent;
        }
    }

    private void PlayLevel_OnEndTransitionEvent(object sender, EventArgs e)
    {
        if (LevelSelectPage != null)
        {
            LevelSelectPage.OnEndTransitionEvent -= PlayLevel_OnEndTransitionEvent;
        }

        if (GamePage != null)
        {
            GamePage.OnEndTransitionEvent -= PlayLevel_OnEndTransitionEvent;
        }

        if (InfoPanel != null)
        {
            InfoPanel.OnEndTransitionEvent -= PlayLevel_OnEndTransitionEvent;
        }

        // The chapter and number passed here are not used by DoPlayLevel, which only loads
        // GameSceneName.
        DoPlayLevel(UserDataManager.CurrentChapter, UserDataManager.CurrentLevel + 1);
    }

    private void DoPlayLevel(int chapter, int number)
    {
        ApplicationHelper.LoadScene(GameSceneName);
    }

    public void PlayNextLevel()
    {
        PlayLevel(UserDataManager.CurrentChapter, UserDataManager.CurrentLevel + 1);
    }

    public void GoToLevelSelect() // Will be called from Game Page...
    {
        RaiseOnStartTransitionEvent();

        if (GamePage != null)
        {
            // Both handlers are subscribed; each detaches both, so only the first page to end its
            // transition loads the level select scene.
            GamePage.OnEndTransitionEvent += GamePage_OnEndTransitionEvent;
        }

        if (InfoPanel != null)
        {
            InfoPanel.OnEndTransitionEvent += InfoPanel_OnEndTransitionEvent;
        }
    }

    private void GamePage_OnEndTransitionEvent(object sender, EventArgs e)
    {
        GamePage.OnEndTransitionEvent -= GamePage_OnEndTransitionEvent;

        if (InfoPanel != null)
        {
            InfoPanel.OnEndTransitionEvent -= InfoPanel_OnEndTransitionEvent;
        }

        System.GC.Collect();

        ApplicationHelper.LoadScene(LevelSelectSceneName);
    }

    private void InfoPanel_OnEndTransitionEvent(object sender, EventArgs e)
    {
        InfoPanel.OnEndTransitionEvent -= InfoPanel_OnEndTransitionEvent;

        if (GamePage != null)
        {
            GamePage.OnEndTransitionEvent -= GamePage_OnEndTransitionEvent;
        }

        ApplicationHelper.LoadScene(LevelSelectSceneName);
    }

    // =================================================================================
    // PANEL METHODS
    // =================================================================================

    /// <summary>
    /// Pop panel.
    /// </summary>
    public void OnDisplayPanel(GameObject panel)
    {
        // Hide previous panel if there is one
        if (_currentPanel != null)
        {
            // The previous panel is hidden at once, with no animation.
            _currentPanel.SetActive(false);
        }

        if (panel != null)
        {
            // Animate canvas
            CanvasGroup panelCanvasGroup = panel.SafeGetComponent<CanvasGroup>();

            if (panelCanvasGroup != null)
            {
                // Alpha is reset to 0 so the fade always starts from invisible, even after an
                // earlier fade-out.
                panelCanvasGroup.alpha = 0;
                panelCanvasGroup.DOFade(1, AnimationDuration);
            }

            // Pop new panel
            panel.SetActive(true);
            _currentPanel = panel;

            // Restores the full scale that an earlier hide shrank to 0.9.
            _currentPanel.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Hide current panel
    /// </summary>
    public void OnHideCurrentPanel()
    {
        if (_currentPanel != null)
        {
            // Hide with animation

            // Animate canvas
            CanvasGroup panelCanvasGroup = _currentPanel.SafeGetComponent<CanvasGroup>();

            if (panelCanvasGroup != null)
            {
                panelCanvasGroup.DOFade(0, AnimationDuration);
            }

            // The callback acts on the panel being hidden, and only while it is still the current
            // one: a panel displayed in the meantime stays.
            GameObject hiddenPanel = _currentPanel;
            _currentPanel.transform.DOScale(0.9f, AnimationDuration).OnComplete(() =>
            {
                if (_currentPanel != null && _currentPanel == hiddenPanel)
                {
                    _currentPanel.SetActive(false);

                    OnHideCurrentPanelEnd();
                }
            });
        }
        else
        {
            // With no current panel, OnHideCurrentPanelEnd returns at its guard, so MainPanel is
            // not restored and no event fires.
            OnHideCurrentPanelEnd();
        }
    }

    private void OnHideCurrentPanelEnd()
    {
        // The guard makes ending a hide run at most once per shown panel.
        if (_currentPanel == null)
        {
            return;
        }

        _currentPanel = null;

        // Restore main panel
        if (MainPanel != null)
        {
            MainPanel.SetActive(true);
        }

        RaiseOnHideCurrentPanelEndedEvent();
    }

    // =================================================================================
    // ACCESSORS
    // =================================================================================

    // -----------------------------------
    // Events
    // -----------------------------------

    public event EventHandler OnHideCurrentPanelEndedEvent;
    private void RaiseOnHideCurrentPanelEndedEvent()
    {
        // Public members access
        if (OnHideCurrentPanelEndedEvent != null)
        {
            // Raised only after _currentPanel is cleared and MainPanel is restored.
            OnHideCurrentPanelEndedEvent(this, new EventArgs());
        }
    }

    // START TRANSITION
    public event EventHandler OnStartTransitionEvent;
    private void RaiseOnStartTransitionEvent()
    {
        // Public members access
        if (OnStartTransitionEvent != null)
        {
            OnStartTransitionEvent(this, new EventArgs());
        }
    }

    /// <summary>
    /// Stored only; this class never sets or reads it.
    /// </summary>
    public bool IsInfoPanelDisplayed { get; set; }
}
