/*
 * Drives one objective indicator image. Setup hides it for a None result and otherwise shows the
 * fulfilled or not-fulfilled sprite, and DoBlinkAnimation is a coroutine that flashes between
 * sprites and is meant to be run by a caller's StartCoroutine.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveFulfilIndicatorController : MonoBehaviour
{
    public Sprite FulfilSprite;
    public Sprite NotFulfiledSprite;
    public Sprite WontFulfilSprite;

    public void Setup(ObjectiveResultEnum result)
    {
        Image image = gameObject.SafeGetComponent<Image>();
        // Every result other than Fulfil, WontFulfil included, shows NotFulfiledSprite here.
        image.sprite = result == ObjectiveResultEnum.Fulfil ? FulfilSprite : NotFulfiledSprite;
        image.enabled = result != ObjectiveResultEnum.None;
    }

    public System.Collections.IEnumerator DoBlinkAnimation(bool isPositive)
    {
        Image image = gameObject.SafeGetComponent<Image>();
        // Six steps of 0.1 s give 0.6 s: even steps show the outcome sprite and odd steps the
        // not-fulfilled one, so the image is left on NotFulfiledSprite after the last step (i =
        // 5).
        for (int i = 0; i < 6; i++)
        {
            if (i % 2 == 1)
            {
                image.sprite = NotFulfiledSprite;
            }
            else
            {
                image.sprite = isPositive ? FulfilSprite : WontFulfilSprite;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
