/*
 * Fills an objective card as a coroutine. It picks the type and result sprites from the
 * objective's enum values, loads each pool item sprite from an asset bundle one after another, and
 * adds an image for each sprite that loads. Awake hides the card, and nothing in this file fades
 * it back in.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveContainerPanel : MonoBehaviour
{
    public GameObject TypeImage;
    public Transform ItemsPanel;
    public GameObject ResultImage;

    void Awake()
    {
        var cg = this.GetComponent<CanvasGroup>();
        cg.alpha = 0;
    }

    public IEnumerator Setup(Objective objective, ObjectiveResultEnum result, bool hasResultChanged)
    {
        // The enum's numeric value is used directly as the sprite index.
        var typeImageIndex = (int)objective.Type;
        TypeImage.GetComponent<MultipleSpritesController>().ForceCurrentSprite(typeImageIndex);

        var bundle = AssetBundlesManager.Get(ScriptableObjectsManager.Settings.AssetBundleName);
        var nbItems = objective.PoolObjects.Count;
        for (int i = 0; i < nbItems; ++i)
        {
            var spriteName = objective.PoolObjects[i].SpriteName;
            var request = bundle.LoadAssetAsync(spriteName, typeof(Sprite));
            // Each load is awaited before the next starts, so items appear in objective order; a
            // sprite that fails to load is logged and skipped.
            yield return request;

            var sprite = request.asset as Sprite;
            if (sprite != null)
            {
                var newGo = new GameObject();
                var im = newGo.AddComponent<Image>();
                im.sprite = sprite;
                im.preserveAspect = true;
                newGo.transform.SetParent(ItemsPanel, false);
            }
            else
            {
                DebugHelper.LogError("unable to load " + spriteName, this);
            }
        }

        var resultImageIndex = (int)result;
        ResultImage.GetComponent<MultipleSpritesController>().ForceCurrentSprite(resultImageIndex);

        var rt = this.gameObject.GetComponent<RectTransform>();
        rt.localScale = new Vector3(1.4f, 1.4f, 1.0f);

        if (hasResultChanged)
        {
            // Six yoyo loops make three pulses from 1.4 to 1.47 and back, starting after 0.2s.
            rt.DOScale(rt.localScale * 1.05f, 0.2f)
                   .SetLoops(6, LoopType.Yoyo)
                   .SetDelay(0.2f);
        }
    }
}
