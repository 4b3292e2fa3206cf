/*
 * One pool of a level: its water grid sized to the level, the characters, items and decorations in
 * it, and its camera position and zoom.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Pool.
/// </summary>
public class Pool
{
    #region CONSTRUCTORS
    /// <summary>
    /// This constructor is private, so every pool gets an id through the public constructor while
    /// still getting these empty collections.
    /// </summary>
    private Pool(int levelWidth, int levelHeight)
    {
        // The grid matches the level's dimensions, indexed by x then y.
        Water = new TiledItem[levelWidth, levelHeight];
        Characters = new List<Character>();
        Items = new List<TiledItem>();
        Decos = new List<BaseItem>();
    }

    public Pool(int id, int levelWidth, int levelHeight)
        : this(levelWidth, levelHeight)
    {
        Id = id;
    }
    #endregion CONSTRUCTORS

    #region METHODS
    public override string ToString()
    {
        return Id.ToString();
    }
    #endregion METHODS

    public int Id;
    public TiledItem[,] Water;
    public List<Character> Characters;
    public List<TiledItem> Items;
    public List<BaseItem> Decos;
    public Vector3 CameraPos;
    public float CameraZoomLevel;
}
