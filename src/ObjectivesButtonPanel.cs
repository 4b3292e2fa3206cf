/*
 * Shows the row of objective indicators beside a button. Setup stores the results and the count,
 * and Show must follow it because Show reads both to slide the panel in, fade it in and rebuild
 * one indicator per objective. Animate then picks an indicator by child index, which matches the
 * objective index because Show creates children in that order. Hide only fades the panel out and
 * leaves it active.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ObjectivesButtonPanel : MonoBehaviour
{
    public Transform IndicatorsPanel;    
    [Header("Prefabs")]
    public GameObject IndicatorPrefab;
    
    // Data
    private ObjectiveResultEnum[] _objectivesFulfilment;
    private int _nbObjectives;

    public void Setup(ObjectiveResultEnum[] objectivesFulfilment, int nbObjectives)
    {
        _objectivesFulfilment = objectivesFulfilment;
        _nbObjectives = nbObjectives;
    }

    public void Show()
    {
        // Panel animation
        RectTransform rt = gameObject.GetComponent<RectTransform>();
        // Starts 132 units right of its resting x of -12 and slides in over 1 s after a 1.1 s
        // delay, with the fade starting 0.1 s after the slide.
        rt.anchoredPosition = new Vector3(120, -12, 0);
        gameObject.SetActive(true);
        rt.DOAnchorPosX(-12, 1.0f).SetEase(Ease.OutExpo).SetDelay(1.1f);
        CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        cg.DOFade(1, 0.3f).SetDelay(1.2f);

        // Indicators
        IndicatorsPanel.gameObject.DestroyChildren();
        // _objectivesFulfilment must hold at least _nbObjectives entries, or indexing it throws.
        for (int i = 0; i < _nbObjectives; ++i)
        {
            GameObject go = Instantiate(IndicatorPrefab);
            go.transform.SetParent(IndicatorsPanel);
            ObjectiveFulfilIndicatorController controller = go.SafeGetComponent<ObjectiveFulfilIndicatorController>();
            controller.Setup(_objectivesFulfilment[i]);
        }
    }

    public void Hide()
    {
        CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
        cg.DOFade(0, 0.2f);
    }

    public void Animate(int index, bool isPositive)
    {
        // The index must be below the child count, so Show has to have built the indicators first.
        Transform t = IndicatorsPanel.GetChild(index);
        ObjectiveFulfilIndicatorController controller = t.GetComponent<ObjectiveFulfilIndicatorController>();
        if (controller != null)
        {
            // The coroutine runs on this panel, so it stops if this panel is deactivated.
            StartCoroutine(controller.DoBlinkAnimation(isPositive));
        }
    }
}
