/*
 * Drives one bag slot: it shows or clears an item sprite with a scale tween, shows a count badge
 * only for counts above one, and toggles interactivity and a looping background rotation. The
 * owning panel sets the slot up, marks it empty, and enables or disables its actions. Awake caches
 * the button and badge canvas group that those calls use.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BagItemController : MonoBehaviour
{
    #region Fields

    #region Elements
    [Header("Elements")]
    public Transform BackgroundImageTransform;
    public Image MolusImage;
    public GameObject BadgePanel;
    public Text BadgeText;
    #endregion

    #region Prefab References
    [NonSerialized]
    public int Index;
    public bool IsEmpty;
    #endregion

    private Button _button;
    private CanvasGroup _badgeCanvasGroup;

    private Tween _backgroundImageRotationTween;
    #endregion

    #region MonoBehaviour implementation

    void Awake()
    {
        _button = gameObject.GetComponent<Button>();
        _badgeCanvasGroup = BadgePanel.GetComponent<CanvasGroup>();
    }

    #endregion

    #region Setup

    public void SetupEmpty(int index)
    {
        Index = index;
        MolusImage.transform.DOScale(0, 0.2f).OnComplete(() => { MolusImage.sprite = null; });
        UpdateBadge(0);
        _button.interactable = false;
        IsEmpty = true;
    }

    public void Setup(Sprite sprite, int activationNb)
    {
        MolusImage.sprite = sprite;
        // Kills a pending shrink from SetupEmpty, so its completion callback does not clear the
        // sprite that was just assigned.
        MolusImage.transform.DOKill();
        MolusImage.transform.DOScale(1, 0.2f).SetEase(Ease.OutCirc);
        UpdateBadge(activationNb);
        _button.interactable = true;
        IsEmpty = false;
    }

    public void UpdateBadge(int activationNb)
    {
        // Counts of one or less hide the badge: 3 shows "3", while 1 fades the panel out and
        // deactivates it when the fade ends.
        if (activationNb > 1)
        {
            BadgePanel.SetActive(true);
            _badgeCanvasGroup.DOFade(1, 0.3f);
            BadgeText.text = activationNb.ToString();
        }
        else
        {
            _badgeCanvasGroup.DOFade(0, 0.3f).OnComplete(() => { BadgePanel.SetActive(false); });
        }
    }

    #endregion

    #region Highlight

    public void StartHighlight()
    {
        MolusImage.transform.DOShakeScale(ScriptableObjectsManager.Settings.HighlightMolusButtonLoopDuration, new Vector3(0.2f, 0.2f, 0.0f), 10, 90, true).SetLoops(-1);
    }

    public void StopHighlight()
    {
        MolusImage.transform.DOKill();
        // Empty slots keep their shrunken scale; only slots holding a sprite snap back to full
        // size.
        if (MolusImage.sprite != null)
        {
            MolusImage.transform.localScale = Vector3.one;
        }
    }

    #endregion

    #region Enablement

    public void EnableActions()
    {
        _button.interactable = !IsEmpty; // an empty slot has no molus to activate

        if (MolusImage.sprite != null)
        {
            // The rotation tween is built on the first enable that has a sprite, then only paused
            // and resumed. Each incremental loop adds another half turn, so the rotation never
            // reverses.
            if (_backgroundImageRotationTween == null)
            {
                _backgroundImageRotationTween = BackgroundImageTransform
                    .DORotate(new Vector3(0, 0, 180), ScriptableObjectsManager.Settings.BagItemBackgroundHalfTurnRotationDuration, RotateMode.Fast)
                    .SetEase(Ease.Linear)
                    .SetLoops(-1, LoopType.Incremental);
            }
            else
            {
                _backgroundImageRotationTween.Play();
            }
        }
    }

    public void DisableActions()
    {
        _button.interactable = false;

        if (_backgroundImageRotationTween != null)
        {
            _backgroundImageRotationTween.Pause();
        }
    }

    #endregion
}
