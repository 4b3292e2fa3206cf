/*
 * Shows a badge sprite for how many turns a character must skip. It picks the sprite from the
 * badge list and places the badge from the character's tiled item.
 */
using UnityEngine;
using DG.Tweening;

public class CharacterBadgeController : MonoBehaviour 
{
    public GameObject Badge;
    private SpriteRenderer _spriteRenderer;

    /// <summary>
    /// Must be set before UpdateBadge, which reads its Item.
    /// </summary>
    public CharacterBaseController CharacterController { private get; set; }

    private void Awake()
    {
        _spriteRenderer = Badge.SafeGetComponent<SpriteRenderer>(true);
    }

    public void UpdateBadge()
    {
        if(null != Badge)
        {
            var skipXTurns = CharacterController.Item.SkipXTurns + CharacterController.Item.SkipXTurnsMolusEffectOffset;
            // The count adds the molus offset, and count n uses index n-1. For example, 2 plus 1
            // picks Sprites[2], which needs at least 3 sprites. Zero, negative or too large counts
            // clear the sprite.
            if(skipXTurns > 0 && ScriptableObjectsManager.Badges.Sprites.Length >= skipXTurns)
            {
                Vector3 badgePosition = GameDataHelper.GetBadgeLocalPositionFromTiledItem(CharacterController.Item);                            
                Badge.transform.localPosition = badgePosition;
                Badge.transform.localScale = new Vector3(
                    ScriptableObjectsManager.Settings.BadgeScaling, 
                    ScriptableObjectsManager.Settings.BadgeScaling, 
                    1.0f);
                _spriteRenderer.sprite = ScriptableObjectsManager.Badges.Sprites[skipXTurns -1];
            }
            else
                _spriteRenderer.sprite = null;
        }
    }
}
