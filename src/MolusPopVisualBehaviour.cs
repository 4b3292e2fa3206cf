/*
 * Character-encounter animation for a molus. Raised to the overall sorting layer, it grows to 1.6,
 * fades and rises half a unit all at once, then Hide takes it out of view.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using DG.Tweening;

public class MolusPopVisualBehaviour : PoolObjectBasePopVisualBehaviour {
    
    public override IEnumerator DoWaitAnimationEncounterCharacter(GameView gameView)
    {
        _poolObjectController.GlobalTransform.gameObject.SetGameObjectSortingLayerRecursively(ScriptableObjectsManager.Settings.OverallSortingLayer);
        var duration = ScriptableObjectsManager.Settings.AnimationPickupFloatingObjectDuration;  

        var scaleTween = _poolObjectController.GlobalTransform.DOScale(1.60f, duration);
        var sr = _poolObjectController.GlobalTransform.GetComponent<SpriteRenderer>();
        var fadeTween = sr.DOFade(0.0f, duration);
        var moveTween = _poolObjectController.GlobalTransform.DOMoveY(_poolObjectController.GlobalTransform.position.y + 0.5f, duration).SetEase(Ease.OutExpo);

        gameView.SoundManager.PlayPickedUpSound();

        // All three tweens start together with one duration, so waiting on them in turn ends when
        // they all have finished.
        yield return scaleTween.WaitForCompletion();
        yield return fadeTween.WaitForCompletion();
        yield return moveTween.WaitForCompletion();

        Hide(gameView);
    }
}
