/*
 * Unity-serializable pairing of a sprite with a float delay value.
 */
using UnityEngine;

[System.Serializable]
public struct MultipleSpriteData
{
    public Sprite Sprite;
    public float Delay;
}
