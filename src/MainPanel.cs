/*
 * Runs a collapsible menu. Opening widens the panel, fades its buttons in and makes them
 * interactive; closing shrinks it back to an 80 by 80 square and disables them. Update closes the
 * panel by itself once it has stayed open for the configured duration, counted from the last Open.
 * Setup must supply the sound manager before OpenOrClose is used.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MainPanel : MonoBehaviour
{
    #region Fields
    private SoundManager _soundManager;

    private bool _isOpen;
    /// <summary>
    /// Holds Time.time at the last Open, which Update compares against the stay-open setting.
    /// </summary>
    private float _timeOpened;

    public float OpenedPanelSizeDeltaHorizontal = 450;

    public GameObject ButtonsPanel;
    public Text ButtonText;

    #endregion

    #region Setup
    public void Setup(SoundManager soundManager)
    {
        _soundManager = soundManager;
    }
    #endregion

    #region MonoBehaviour implementation

    private void Update()
    {
        // With a stay-open duration of 5 and an opening at time 10, the panel closes on the first
        // frame after time 15.
        if (_isOpen && Time.time - _timeOpened > ScriptableObjectsManager.Settings.GameMainPanelStayOpenDuration)
        {
            Close();
        }
    }

    #endregion

    #region MainButton Handler

    public void OpenOrClose()
    {
        _soundManager.PlayButtonClickedSound();

        if (_isOpen)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    #endregion

    #region Open & close

    public void Open()
    {
        // Guarded by _isOpen, so repeated calls do not restart the tweens or reset the auto-close
        // timer.
        if (!_isOpen)
        {
            var rt = gameObject.SafeGetComponent<RectTransform>(true);
            if (rt != null)
            {
                rt.DOSizeDelta(new Vector2(OpenedPanelSizeDeltaHorizontal, 80), 0.5f).SetEase(Ease.OutExpo);
            }

            var cg = ButtonsPanel.SafeGetComponent<CanvasGroup>(true);

            if (cg != null)
            {
                cg.DOFade(1, 0.3f).SetDelay(0.2f);
            }

            ButtonText.text = "<";

            _isOpen = true;

            // The buttons become clickable at once, before the 0.2s-delayed fade-in makes them
            // visible.
            SetButtonsEnablement(true);

            _timeOpened = Time.time;
        }
    }

    public void Close()
    {
        if (_isOpen)
        {
            var rt = gameObject.SafeGetComponent<RectTransform>(true);

            if (rt != null)
            {
                rt.DOSizeDelta(new Vector2(80, 80), 0.3f).SetEase(Ease.InExpo);
            }

            var cg = ButtonsPanel.SafeGetComponent<CanvasGroup>(true);

            if (cg != null)
            {
                cg.DOFade(0, 0.2f);
            }

            ButtonText.text = ">";

            _isOpen = false;

            SetButtonsEnablement(false);
        }
    }

    #endregion

    #region Activation

    private void SetButtonsEnablement(bool isEnabled)
    {
        foreach (Transform child in ButtonsPanel.transform)
        {
            var button = child.gameObject.SafeGetComponent<Button>(true);
            if (button != null)
            {
                button.interactable = isEnabled;
            }
        }
    }


    #endregion

    #region In & out

    public void Show()
    {
        var cg = gameObject.SafeGetComponent<CanvasGroup>(true);
        if (cg != null)
        {
            cg.alpha = 0f;
            // The 0.9s delay keeps the panel invisible before it fades in.
            cg.DOFade(1, 0.3f).SetDelay(0.9f);
        }
    }

    public void Hide()
    {
        var cg = gameObject.SafeGetComponent<CanvasGroup>(true);
        if (cg != null)
        {
            cg.DOFade(0, 0.2f);
        }
    }

    #endregion
}
