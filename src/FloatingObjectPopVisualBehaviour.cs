/*
 * Character-encounter animation for a floating object. It moves the object to the overall sorting
 * layer and hides its water shades. The object then pulses and fades while two sounds play, and
 * Hide takes it out of view.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using DG.Tweening;

public class FloatingObjectPopVisualBehaviour : PoolObjectBasePopVisualBehaviour {
    
    public override IEnumerator DoWaitAnimationEncounterCharacter(GameView gameView)
    {
        _poolObjectController.GlobalTransform.gameObject.SetGameObjectSortingLayerRecursively(ScriptableObjectsManager.Settings.OverallSortingLayer);
        var shadesController = _poolObjectController.GlobalTransform.gameObject.SafeGetComponent<WaterShadesController>(true);
        if(null != shadesController)
            shadesController.ShadesContainer.SetLayer(ScriptableObjectsManager.Settings.HiddenLayerName);
        
        var duration = ScriptableObjectsManager.Settings.AnimationPickupFloatingObjectDuration;  

        // Four yoyo loops of duration/4 go out, back, out and back, ending at the starting scale
        // after the full duration. With a duration of 1, each leg takes 0.25 seconds.
        var scaleTween = _poolObjectController.GlobalTransform.DOScale(4.00f, duration / 4).SetLoops(4,LoopType.Yoyo);
        var sr = _poolObjectController.GlobalTransform.GetComponent<SpriteRenderer>();
        var fadeTween = sr.DOFade(0.0f, duration);
        
        gameView.SoundManager.PlayPickedUpSound();
        gameView.SoundManager.PlayPickFloatingObjectSound();

        yield return scaleTween.WaitForCompletion();
        yield return fadeTween.WaitForCompletion();

        Hide(gameView);
    }
}
