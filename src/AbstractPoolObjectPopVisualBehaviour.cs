/*
 * Base for pool-object visuals. The owner assigns the PoolObjectController, then runs these
 * coroutines, which tween its GlobalTransform and yield until the tween ends. Subclasses supply
 * the encounter animation and can call Hide afterwards to take the object out of view.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using DG.Tweening;

public abstract class AbstractPoolObjectPopVisualBehaviour : AbstractBasePopVisualBehaviour 
{
    /// <summary>
    /// Must be assigned before any coroutine or Hide runs, since each of them dereferences it.
    /// </summary>
    protected PoolObjectController _poolObjectController;
    public PoolObjectController PoolObjectController {
        protected get{ return _poolObjectController; }
        set { _poolObjectController = value; }
    }

    public abstract IEnumerator DoWaitAnimationEncounterCharacter(GameView gameView);
    
    public virtual IEnumerator DoWaitAnimationDump(GameView gameView)
    {
        var scaleTween = _poolObjectController.GlobalTransform.DOScale(0.0f, 0.4f);
        yield return scaleTween.WaitForCompletion();
    }

    public virtual IEnumerator DoWaitAnimationSelfRemoval(GameView gameView)
    {
        // Needs a SpriteRenderer on the GlobalTransform object itself, because GetComponent does
        // not search its children.
        var sr = _poolObjectController.GlobalTransform.GetComponent<SpriteRenderer>();
        var fadeTween = sr.DOFade(0.0f, 1.0f);
        yield return fadeTween.WaitForCompletion();
    }

    protected virtual void Hide(GameView gameView)
    {
        this.gameObject.SetLayer(ScriptableObjectsManager.Settings.HiddenLayerName);
        // Reparents under the game view's picked-up-objects layer transform, and disables water
        // shades if this object has them.
        _poolObjectController.GlobalTransform.SetParent(gameView.GetLayerTransform(PoolLayerEnum.PickedUpObjects));

        var wsc = gameObject.SafeGetComponent<WaterShadesController>();
        if(null != wsc)
            wsc.enabled = false;
    }
}
