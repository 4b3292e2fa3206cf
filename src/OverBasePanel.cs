/*
 * Its Show activates the parent and the panel, fades the CanvasGroup in when there is one, and
 * scales the panel from 0.8 to 1. It enables the camera blur when the vignette-and-blur preference
 * is on, and otherwise fades the background button's image to 0.8 alpha. Hide runs the reverse
 * tweens and deactivates the objects when they finish.
 */
using UnityStandardAssets.ImageEffects;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base class for all panels which should simply smoothly appear
/// over the whole screen.
/// </summary>
public class OverBasePanel : MonoBehaviour
{
    public GameObject BackgroundButton;

    public virtual void Show()
    {
        // The parent is activated first, because a child under an inactive parent stays hidden.
        transform.parent.gameObject.SetActive(true);
        gameObject.SetActive(true);

        // Appear effect
        CanvasGroup cg = gameObject.SafeGetComponent<CanvasGroup>();
        if (cg != null)
        {
            cg.alpha = 0.0f;
            cg.DOFade(1, 0.3f);
        }

        transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCirc);

        if (UserDataManager.UserPreferences.AreVignetteAndBlurEffectsEnabled)
        {
            BlurOptimized cameraBlur = Camera.main.gameObject.SafeGetComponent<BlurOptimized>(false);
            if (cameraBlur != null)
            {
                cameraBlur.enabled = true;
            }
        }
        else
        {
            Image image = BackgroundButton.SafeGetComponent<Image>();
            image.DOFade(0.8f, 0.4f);
        }
    }
    public virtual void Hide()
    {
        CanvasGroup cg = gameObject.SafeGetComponent<CanvasGroup>();
        if (cg != null)
        {
            // Only this branch deactivates the parent, so without a CanvasGroup the parent stays
            // active after Hide.
            cg.DOFade(0, 0.2f).OnComplete(() =>
            {
                gameObject.SetActive(false);
                transform.parent.gameObject.SetActive(false);
            });
        }

        // Shrinks during the second half of the 0.2 s fade, and both callbacks deactivate the
        // panel at about the same moment.
        transform.DOScale(0.8f, 0.1f).SetDelay(0.1f).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });


        if (UserDataManager.UserPreferences.AreVignetteAndBlurEffectsEnabled)
        {
            BlurOptimized cameraBlur = Camera.main.gameObject.SafeGetComponent<BlurOptimized>(false);
            if (cameraBlur != null)
            {
                cameraBlur.enabled = false;
            }
        }
        else
        {
            Image image = BackgroundButton.SafeGetComponent<Image>();
            image.DOFade(0.0f, 0.2f);
        }
    }
}
