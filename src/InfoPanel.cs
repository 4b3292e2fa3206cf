/*
 * Shows the end-of-level panel with a won or lost title, animation and button set, and blurs the
 * camera while it is up. Setup must run before Show or any handler, since it stores the navigation
 * and sound objects they use. Each button handler subscribes to the navigation controller's
 * transition start. When that fires, the panel unsubscribes, fades and shrinks, and raises
 * OnEndTransitionEvent once the shrink completes.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class InfoPanel : MonoBehaviour
{
    #region Fields

    #region Elements
    [Header("Elements")]
    public Text LevelNumberText;
    public Text TitleText;
    public GameObject RestartButton;
    public GameObject NextButton;
    public GameObject AnimationWin;
    public GameObject AnimationLost;
    #endregion

    #region State
    private CanvasGroup _canvasGroup;
    private bool _hasLost;
    #endregion

    private NavigationController _navigationController;
    private SoundManager _soundManager;

    private int _chapterNb;
    private int _levelNb;

    private BlurOptimized _cameraBlur;

    /// <summary>
    /// Stays false until the Show scale-in completes and is cleared again by Hide; AcceptInput
    /// exposes it so callers can ignore input during the animations.
    /// </summary>
    private bool _acceptInput;

    #endregion

    public bool AcceptInput
    {
        get { return _acceptInput; }
    }

    #region MonoBehaviour implementation

    private void Awake()
    {
        _canvasGroup = gameObject.GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0f;
    }

    /// <summary>
    /// Removes the transition subscription in case a handler subscribed but the transition never
    /// started before destruction.
    /// </summary>
    private void OnDestroy()
    {
        if (_navigationController != null)
        {
            _navigationController.OnStartTransitionEvent -= NavigationController_OnStartTransitionEvent;
        }
    }

    #endregion

    #region Setup

    public void Setup(int chapterNb, int levelNb, NavigationController navigationController, SoundManager soundManager, ResultEnum result, Vector2 offset)
    {
        _chapterNb = chapterNb;
        _levelNb = levelNb;
        _navigationController = navigationController;
        _soundManager = soundManager;
        _hasLost = result == ResultEnum.Lost;
        _acceptInput = false;

        // Blur is fetched only when the user preference allows it; otherwise the field is left as
        // it is, and Show and Hide skip it when it is null.
        if (UserDataManager.UserPreferences.AreVignetteAndBlurEffectsEnabled)
        {
            _cameraBlur = Camera.main.gameObject.SafeGetComponent<BlurOptimized>(true);
        }

        LevelNumberText.text = string.Format("{0} - {1}", chapterNb.ToRoman(), levelNb.ToString());

        if (offset != Vector2.zero)
        {
            transform.DOLocalMove(offset, 0.3f).SetEase(Ease.OutFlash);
        }

        if (_hasLost)
        {
            TitleText.text = "Lost";
            AnimationLost.SetActive(true);
            NextButton.SetActive(false);
        }
        else
        {
            TitleText.text = "Well done !";
            AnimationWin.SetActive(true);
            // Next is offered only when the chapter has more levels than the current number: in a
            // ten-level chapter, level 9 shows it and level 10 hides it.
            var isNextLevelAvailable = UserDataManager.GetNumberOfLevelsInChapter(_chapterNb) > _levelNb;
            NextButton.SetActive(isNextLevelAvailable);
        }

        TitleText.transform.DOShakeScale(0.7f, randomness: 90, strength: 0.4f, vibrato: 10, fadeOut: true).SetDelay(0.4f);

        RestartButton.SetActive(true);
    }

    public IEnumerator Show()
    {
        _navigationController.IsInfoPanelDisplayed = true;

        // Blocks raycasts so clicks do not reach UI behind the panel while it is shown.
        _canvasGroup.blocksRaycasts = true;
        _canvasGroup.alpha = 0;

        _canvasGroup.DOFade(1, 0.3f);

        transform.localScale = new Vector3(0.8f, 0.8f, 1f);

        transform.DOScale(1, 0.3f).SetEase(Ease.OutCirc)
                            .OnComplete(() => { _acceptInput = true; });

        if (_cameraBlur != null)
        {
            _cameraBlur.enabled = true;
        }

        // On a loss the whistle plays after 0.3s, the same length as the fade and the scale-in.
        if (_hasLost)
        {
            yield return new WaitForSeconds(0.3f);
            _soundManager.PlayWhistleSound();
        }

        yield return null;
    }

    /// <summary>
    /// Unlike the transition path, this raises OnHideEvent at once, without waiting for the fade.
    /// </summary>
    public void Hide()
    {
        _acceptInput = false;
        _canvasGroup.blocksRaycasts = false;
        _canvasGroup.DOFade(0, 0.2f);
        transform.DOScale(0.9f, 0.1f).SetDelay(0.1f);

        _navigationController.IsInfoPanelDisplayed = false;

        RaiseOnHideEvent();

        if (_cameraBlur != null)
        {
            _cameraBlur.enabled = false;
        }
    }

    #endregion

    #region ButtonsHandlers

    public void RestartButtonHandler()
    {
        _soundManager.PlayButtonClickedSound();

        // Each handler subscribes just before navigating, so the panel closes only once the
        // resulting transition begins.
        _navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;

        _navigationController.PlayLevel(_chapterNb, _levelNb);
    }

    public void LevelSelectButtonHandler()
    {
        _soundManager.PlayButtonClickedSound();

        _navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;

        _navigationController.GoToLevelSelect();

    }

    public void NextButtonHandler()
    {
        _soundManager.PlayButtonClickedSound();

        _navigationController.OnStartTransitionEvent += NavigationController_OnStartTransitionEvent;

        _navigationController.PlayNextLevel();
    }

    #endregion

    #region Events

    #region OnHide
    public event EventHandler OnHideEvent;
    private void RaiseOnHideEvent()
    {
        var handler = OnHideEvent;
        if (handler != null)
        {
            handler(this, new EventArgs());
        }
    }
    #endregion

    #region OnEndTransition

    private void NavigationController_OnStartTransitionEvent(object sender, EventArgs e)
    {
        // Unsubscribes first, so later transitions do not run this closing sequence again.
        _navigationController.OnStartTransitionEvent -= NavigationController_OnStartTransitionEvent;

        _canvasGroup.DOFade(0, 0.2f);
        // OnEndTransitionEvent fires only after the 0.1s delay and the 0.1s shrink have finished.
        transform.DOScale(0.9f, 0.1f).SetDelay(0.1f).OnComplete(() => { RaiseOnEndTransitionEvent(); });

        _navigationController.IsInfoPanelDisplayed = false;
    }

    public event EventHandler OnEndTransitionEvent;
    private void RaiseOnEndTransitionEvent()
    {
        var handler = OnEndTransitionEvent;
        if (handler != null)
        {
            handler(this, new EventArgs());
        }
    }
    #endregion
    #endregion
}
