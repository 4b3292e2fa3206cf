/*
 * Cycles the sprites of a linked image at a fixed interval while the object is enabled, and makes
 * the object drift with two looping back-and-forth local moves, one per axis. Disabling the object
 * stops both.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimationWinController : MonoBehaviour
{
    public Image Image;

    [Range(0.1f, 3f)]
    public float DurationBetweenImages = 1.4f;

    public Vector3 AutoMove = new Vector3(10, 10, 0);

    private IEnumerator _cycleUpdate;

    private void OnEnable()
    {
        StartCoroutine(_cycleUpdate = CycleUpdate());

        // The horizontal and vertical drifts use different periods, 0.9s and 1.1s, so the combined
        // path keeps shifting instead of tracing one straight diagonal.
        transform.DOBlendableLocalMoveBy(new Vector3(AutoMove.x, 0, 0), 0.9f).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
        transform.DOBlendableLocalMoveBy(new Vector3(0, AutoMove.y, 0), 1.1f).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDisable()
    {
        StopCoroutine(_cycleUpdate);
        transform.DOKill();
    }

    private IEnumerator CycleUpdate()
    {
        var multipleSpritesController = Image.GetComponent<MultipleSpritesController>();
        while (isActiveAndEnabled)
        {
            yield return new WaitForSeconds(DurationBetweenImages);
            multipleSpritesController.GoToNextSprite();
        }
    }
}
