/*
 * Keeps a background spinning in half-turn steps while the object is enabled, and shows a badge
 * sprite chosen by a remaining turn count. The tween is created once in Start and is only paused
 * or resumed afterward.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentController : MonoBehaviour
{
    public Transform BackgroundImageTransform;
    public Image BadgeImage;

    private Tween _backgroundImageRotationTween;

    private void Start()
    {
        _backgroundImageRotationTween = BackgroundImageTransform
            .DORotate(new Vector3(0, 0, 180), ScriptableObjectsManager.Settings.BagItemBackgroundHalfTurnRotationDuration, RotateMode.Fast)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Incremental);
    }

    private void OnEnable()
    {
        // On first activation OnEnable runs before Start, when the tween does not exist yet, hence
        // the null check.
        if (_backgroundImageRotationTween != null)
        {
            _backgroundImageRotationTween.Play();
        }
    }

    private void OnDisable()
    {
        if (_backgroundImageRotationTween != null)
        {
            _backgroundImageRotationTween.Pause();
        }
    }

    public void UpdateBadge(int lastForXTurns)
    {
        if (lastForXTurns > 1)
        {
            // Counts index the badge list from one: with five sprites, 3 picks element 2, while 7
            // logs an error and falls back to element 4.
            if (lastForXTurns > ScriptableObjectsManager.Badges.Sprites.Length)
            {
                DebugHelper.LogError("Missing images in badge ?");
                BadgeImage.sprite = ScriptableObjectsManager.Badges.Sprites[ScriptableObjectsManager.Badges.Sprites.Length - 1];
                BadgeImage.DOFade(1, 0.2f);
            }
            else
            {
                BadgeImage.sprite = ScriptableObjectsManager.Badges.Sprites[lastForXTurns - 1];
                BadgeImage.DOFade(1, 0.2f);
            }
        }
        else
        {
            BadgeImage.sprite = null;
            BadgeImage.SetAlpha(0f);
        }
    }
}
