using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsNotificationPanel : MonoBehaviour
{
    public Text Text;

    private Sequence _sequence;

    public void Show(string text)
    {
        bool wasParentActive = transform.parent.gameObject.activeInHierarchy;

        transform.parent.gameObject.SetActive(true);
        this.gameObject.SetActive(true);
        Text.text = text;

        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();

        // A notification still showing is replaced: its end no longer hides the panel.
        if (_sequence != null)
        {
            _sequence.Kill();
        }
        Sequence sequence = DOTween.Sequence();
        _sequence = sequence;
        sequence.Append(canvasGroup.DOFade(1f, 0.3f)).Append(canvasGroup.DOFade(0f, 0.3f).SetDelay(3f)).OnComplete(() =>
        {
			// hide both this one and the parent one
            this.gameObject.SetActive(false);
			if(!wasParentActive)
				transform.parent.gameObject.SetActive(false);
        });
    }
}
