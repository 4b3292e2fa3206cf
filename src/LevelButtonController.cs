/*
 * Fills in a level-select button: its number, a randomly rotated image that spins only when the
 * level is unlocked, one indicator per objective, and a delayed fade-in to full or locked alpha.
 * Clicks report the chapter and level number to the owning page, and joystick focus drives
 * Animator triggers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonController : MonoBehaviour
{
    #region Fields
    #region Elements
    [Header("Elements")]
    public Text NumberText;
    public GameObject Image;
    public Transform ObjectivesPanel;
    #endregion

    #region Prefab references
    [Header("Prefabs")]
    public GameObject ObjectiveFulfilIndicatorPrefab;
    #endregion

    private int _chapter;
    private int _number;

    private LevelSelectPage _levelSelectPage;

    private CanvasGroup _canvasGroup;
    #endregion

    #region Setup

    public void Setup(int chapter, int number, bool isLocked, ObjectiveResultEnum[] objectivesFulfilment, int nbObjectives, LevelSelectPage levelSelectPage, float delayToShow)
    {
        _chapter = chapter;
        _number = number;
        _levelSelectPage = levelSelectPage;

        _canvasGroup = gameObject.SafeGetComponent<CanvasGroup>(true);

        NumberText.text = _number.ToString();

        // The spin tween below adds its turn to this same random starting angle.
        var angle = Random.Range(0, 360);
        Image.transform.rotation = Quaternion.Euler(0, 0, angle);

        if (isLocked == false)
        {
            var direction = DataHelper.RandomSign;

            var duration = Random.Range(0.02f, 0.03f);
            // Each incremental loop adds almost a full turn in the random direction. The value is
            // 359.9 rather than 360 so the target differs from the start angle under the
            // shortest-path rotate mode.
            Image.transform.DORotate(new Vector3(0, 0, angle + direction * 359.9f), duration, RotateMode.Fast).SetLoops(-1, LoopType.Incremental);
        }

        // Clears indicators from an earlier setup, so repeated calls do not stack them.
        ObjectivesPanel.gameObject.DestroyChildren();

        // objectivesFulfilment must hold at least nbObjectives entries, since it is indexed once
        // for each indicator.
        for (var i = 0; i < nbObjectives; i++)
        {
            var indicator = Instantiate(ObjectiveFulfilIndicatorPrefab);

            indicator.transform.SetParent(ObjectivesPanel);

            var indicatorController = indicator.SafeGetComponent<ObjectiveFulfilIndicatorController>(true);
            if (indicatorController != null)
            {
                indicatorController.Setup(objectivesFulfilment[i]);
            }
        }

        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = 0;

            var alphaTarget = 1.0f;
            // Locked buttons are made non-interactive and fade only to the configured locked
            // alpha; unlocked ones reach 1.
            if (isLocked)
            {
                _canvasGroup.interactable = false;
                alphaTarget = ScriptableObjectsManager.Settings.LockedLevelAlpha;
            }

            _canvasGroup.DOFade(alphaTarget, 0.4f).SetDelay(delayToShow);
        }
    }

    #endregion

    #region ButtonHandler

    public void ClickHandler()
    {
        _levelSelectPage.OnLevelButtonClicked(_chapter, _number);
    }

    #endregion

    #region Joystick

    public void Highlight()
    {
        var anim = gameObject.SafeGetComponent<Animator>(true);
        if (anim != null)
        {
            anim.SetTrigger("Joystick Highlighted");
        }
    }

    public void StopHighlight()
    {
        var anim = gameObject.SafeGetComponent<Animator>(true);
        if (anim != null)
        {
            anim.SetTrigger("Normal");
        }
    }

    #endregion
}
