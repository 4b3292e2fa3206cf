/*
 * Gets or sets a SpriteRenderer's alpha alone; setting changes a copy of the colour and assigns it
 * back.
 */
using UnityEngine;

public static class SpriteRendererExtensionMethods
{
    public static float GetAlpha(this SpriteRenderer spriteRenderer)
    {
        return spriteRenderer.color.a;
    }

    public static void SetAlpha(this SpriteRenderer spriteRenderer, float alpha)
    {
        Color color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }
}
