/*
 * Molus visuals with their own encounter and dump animations. The encounter only shrinks the
 * object with a bouncing ease before Hide, without the parent's sorting-layer change or sound. The
 * dump spins, shrinks and shifts the object.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using DG.Tweening;

public class MovingMolusPopVisualBehaviour : MolusPopVisualBehaviour 
{
    
    public override IEnumerator DoWaitAnimationEncounterCharacter(GameView gameView)
    {
        var duration = ScriptableObjectsManager.Settings.AnimationPickupFloatingObjectDuration;  
        var scaleTween = _poolObjectController.GlobalTransform.DOScale(0.0f, duration).SetEase(Ease.InOutBounce);
        yield return scaleTween.WaitForCompletion();
        Hide(gameView);
    }
    
    public override IEnumerator DoWaitAnimationDump(GameView gameView)
    {
        var scaleTween = _poolObjectController.GlobalTransform.DOScale(0.0f, 0.6f).SetEase(Ease.OutBounce);
        var rotateTween = _poolObjectController.GlobalTransform.DOBlendableRotateBy(new Vector3(0, 0, 360), 0.6f);

        // Down and Left add 0.3 to y and x, while Up and Right subtract 0.3. Any other direction
        // keeps a zero offset.
        var moveDirection = Vector3.zero;
        switch(_poolObjectController.CurrentDirection)
        {
            case DirectionEnum.Down:
                moveDirection.y += 0.3f;
                break;
            case DirectionEnum.Up:
                moveDirection.y -= 0.3f;
                break;
            case DirectionEnum.Left:
                moveDirection.x += 0.3f;
                break;
            case DirectionEnum.Right:
                moveDirection.x -= 0.3f;
                break;
        }
        moveDirection += _poolObjectController.GlobalTransform.position;
        var moveTween = _poolObjectController.GlobalTransform.DOMove(moveDirection, 0.6f).SetEase(Ease.OutElastic, 0.7f, 0.25f);

        // The three tweens run together for 0.6 seconds, so the waits end when all are done.
        yield return rotateTween.WaitForCompletion();
        yield return scaleTween.WaitForCompletion();
        yield return moveTween.WaitForCompletion();
    }
}
