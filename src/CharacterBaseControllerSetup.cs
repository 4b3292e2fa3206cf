/*
 * Inspector values on a character prefab; the hero controller copies Sprites into itself and
 * passes SkipXTurnsByDefault to its character data.
 */
using UnityEngine;

/// <summary>
/// Character base controller setup.
/// </summary>
public abstract class CharacterBaseControllerSetup : TiledItemControllerSetup {

    /// <summary>
    /// If left empty, SpritesTransform falls back to the prefab's root transform, so rotation,
    /// shake and flip apply there instead.
    /// </summary>
    [Header("Character Properties")]
    [Tooltip("Sprites container game object")]
    public GameObject Sprites;

    [Header("Properties by Default")]
    [SerializeField]
    public int SkipXTurnsByDefault;

}
