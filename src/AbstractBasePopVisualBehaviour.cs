using System.Collections.Generic;

using UnityEngine;
using DG.Tweening;

[DisallowMultipleComponent]
public abstract class AbstractBasePopVisualBehaviour : MonoBehaviour 
{
    private List<SpriteRendererAndInitialAlpha> _sraia = new List<SpriteRendererAndInitialAlpha>();

    public virtual void Init()
    {
        var sraLs = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < sraLs.Length; i++)
        {
            _sraia.Add(new SpriteRendererAndInitialAlpha(sraLs[i]));
            sraLs[i].SetAlpha(0.0f);
        }
    }
    
    public virtual void AnimateOnEnterPool()
    {
        if (null != _sraia)
        {
            foreach(SpriteRendererAndInitialAlpha sraia in _sraia)
            {
                sraia.SpriteRenderer.DOFade(sraia.InitialAlpha, 1.0f).SetDelay(0.25f);
            }
        }
    }
    
    public virtual void AnimateOnExitPool()
    {
        if(null != _sraia)
        {
            foreach(SpriteRendererAndInitialAlpha sraia in _sraia)
            {
                sraia.SpriteRenderer.DOFade(0.0f, 1.0f);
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
