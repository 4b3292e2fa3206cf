/*
 * Fades every SpriteRenderer under the object in and out around pooling. Init records each
 * renderer's alpha and makes it transparent. The two animation methods then tween back to the
 * recorded values or down to zero, so Init must run before either of them.
 */
using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

[DisallowMultipleComponent]
public abstract class AbstractBasePopVisualBehaviour : MonoBehaviour 
{
    /// <summary>
    /// Holds one entry per renderer found by Init, with the alpha it had at that moment; the enter
    /// animation restores these values.
    /// </summary>
    private List<SpriteRendererAndInitialAlpha> _renderersAndAlphas = new List<SpriteRendererAndInitialAlpha>();

    public virtual void Init()
    {
        var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            // Entries are appended, not replaced. A second Init would add each renderer again,
            // this time recording the 0 alpha that the first call set.
            _renderersAndAlphas.Add(new SpriteRendererAndInitialAlpha(spriteRenderers[i]));
            spriteRenderers[i].SetAlpha(0.0f);
        }
    }
    
    public virtual void AnimateOnEnterPool()
    {
        if (null != _renderersAndAlphas)
        {
            foreach(SpriteRendererAndInitialAlpha rendererAndAlpha in _renderersAndAlphas)
            {
                // Each fade starts after a 0.25 second delay and takes one second.
                rendererAndAlpha.SpriteRenderer.DOFade(rendererAndAlpha.InitialAlpha, 1.0f).SetDelay(0.25f);
            }
        }
    }
    
    public virtual void AnimateOnExitPool()
    {
        if(null != _renderersAndAlphas)
        {
            foreach(SpriteRendererAndInitialAlpha rendererAndAlpha in _renderersAndAlphas)
            {
                rendererAndAlpha.SpriteRenderer.DOFade(0.0f, 1.0f);
            }
        }
    }
    
    private struct SpriteRendererAndInitialAlpha
    {
        public SpriteRenderer SpriteRenderer;
        public float InitialAlpha;
        
        public SpriteRendererAndInitialAlpha(SpriteRenderer sr)
        {
            this.SpriteRenderer = sr;
            this.InitialAlpha = sr.GetAlpha();
        }
    }
}
