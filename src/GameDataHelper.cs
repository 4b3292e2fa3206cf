/*
 * Game-wide helpers: turning directions (clockwise is Up, Right, Down, Left; Up is y+1, Right is
 * x+1), the tiles an item covers and the areas around a tile, world positions from tiles (a tile is
 * Settings.TileSize wide, tile (0,0) starts at the origin, items are placed by their centre),
 * sprite helpers, the streaming assets path, the day count and Roman numerals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GameDataHelper
{
    private static readonly DirectionEnum[] ClockWiseDirections = { DirectionEnum.Up, DirectionEnum.Right, DirectionEnum.Down, DirectionEnum.Left };
    private static readonly DirectionComparisonEnum[] Comparisons = { DirectionComparisonEnum.Same, DirectionComparisonEnum.ClockWise, DirectionComparisonEnum.Reverse, DirectionComparisonEnum.CounterClockWise };
    private static readonly DateTime ReferenceDay = new DateTime(2017, 1, 1);

    #region Directions

    /// <summary>
    /// Turns each part of the direction (diagonals too) by the comparison; None stays None.
    /// </summary>
    public static DirectionEnum TransformDirection(DirectionEnum direction, DirectionComparisonEnum transformation)
    {
        int quarterTurns = Array.IndexOf(Comparisons, transformation);
        DirectionEnum result = DirectionEnum.None;
        for (int i = 0; i < ClockWiseDirections.Length; i++)
        {
            if ((direction & ClockWiseDirections[i]) != 0)
                result |= ClockWiseDirections[(i + quarterTurns) % ClockWiseDirections.Length];
        }
        return result;
    }

    /// <summary>
    /// How otherDirection stands to referenceDirection: ClockWise when otherDirection is a quarter
    /// turn clockwise from it. Directions no turn relates give Same.
    /// </summary>
    public static DirectionComparisonEnum CompareDirection(DirectionEnum referenceDirection, DirectionEnum otherDirection)
    {
        foreach (DirectionComparisonEnum comparison in Comparisons)
        {
            if (TransformDirection(referenceDirection, comparison) == otherDirection)
                return comparison;
        }
        return DirectionComparisonEnum.Same;
    }

    /// <summary>
    /// The coordinates one tile further in the direction (a diagonal moves on both axes).
    /// </summary>
    public static TileCoordinates TransformCoordinates(TileCoordinates coordinates, DirectionEnum direction)
    {
        int dx = ((direction & DirectionEnum.Right) != 0 ? 1 : 0) - ((direction & DirectionEnum.Left) != 0 ? 1 : 0);
        int dy = ((direction & DirectionEnum.Up) != 0 ? 1 : 0) - ((direction & DirectionEnum.Down) != 0 ? 1 : 0);
        return new TileCoordinates(coordinates.x + dx, coordinates.y + dy);
    }

    public static bool IsHorizontal(DirectionEnum direction)
    {
        return direction == DirectionEnum.Left || direction == DirectionEnum.Right;
    }

    public static bool IsVertical(DirectionEnum direction)
    {
        return direction == DirectionEnum.Up || direction == DirectionEnum.Down;
    }

    /// <summary>
    /// A corner turns swimmers going its direction clockwise and those going a quarter turn
    /// counterclockwise from it counterclockwise; a flipped corner is the mirror image, whose
    /// direction is a quarter turn clockwise.
    /// </summary>
    public static DirectionEnum GetCornerDirectionConsideringFlip(TiledItem corner)
    {
        return corner.IsFlipped ? TransformDirection(corner.Direction, DirectionComparisonEnum.ClockWise) : corner.Direction;
    }

    public static Quaternion GetDefaultRotationFromDirection(DirectionEnum direction)
    {
        switch (direction)
        {
            case DirectionEnum.Left: return Quaternion.Euler(0f, 0f, 90f);
            case DirectionEnum.Right: return Quaternion.Euler(0f, 0f, -90f);
            case DirectionEnum.Down: return Quaternion.Euler(0f, 0f, 180f);
            default: return Quaternion.Euler(0f, 0f, 0f);
        }
    }

    #endregion

    #region Tile areas

    /// <summary>
    /// The tiles of a width x height item whose bottom-left tile is at coordinates; facing Left or
    /// Right it lies across, height x width.
    /// </summary>
    public static List<TileCoordinates> GetOccupiedTilesAtCoordAndDirection(TileCoordinates coordinates, int width, int height, DirectionEnum direction)
    {
        List<TileCoordinates> result = new List<TileCoordinates>();
        if (coordinates == null) return result;
        bool across = IsHorizontal(direction);
        int nbX = across ? height : width;
        int nbY = across ? width : height;
        for (int y = 0; y < nbY; y++)
        {
            for (int x = 0; x < nbX; x++)
            {
                result.Add(new TileCoordinates(coordinates.x + x, coordinates.y + y));
            }
        }
        return result;
    }

    public static bool ExistsAreaIntersection(List<TileCoordinates> area1, List<TileCoordinates> area2)
    {
        return area1.Exists(t => area2.Contains(t));
    }

    /// <summary>
    /// Tiles within radius of the centre (the centre included).
    /// </summary>
    public static List<TileCoordinates> GetCircleCoordsAround(TileCoordinates center, int radius)
    {
        List<TileCoordinates> result = GetSquareCoordsAround(center, radius);
        result.RemoveAll(t => (t.x - center.x) * (t.x - center.x) + (t.y - center.y) * (t.y - center.y) > radius * radius);
        return result;
    }

    /// <summary>
    /// Tiles at most radius tiles away on each axis (the centre included).
    /// </summary>
    public static List<TileCoordinates> GetSquareCoordsAround(TileCoordinates center, int radius)
    {
        List<TileCoordinates> result = new List<TileCoordinates>();
        for (int y = -radius; y <= radius; y++)
        {
            for (int x = -radius; x <= radius; x++)
            {
                result.Add(new TileCoordinates(center.x + x, center.y + y));
            }
        }
        return result;
    }

    public static List<TileCoordinates> GetHorizontalCoordsAround(TileCoordinates center, int radius)
    {
        List<TileCoordinates> result = new List<TileCoordinates>();
        for (int x = -radius; x <= radius; x++)
        {
            result.Add(new TileCoordinates(center.x + x, center.y));
        }
        return result;
    }

    public static List<TileCoordinates> GetVerticalCoordsAround(TileCoordinates center, int radius)
    {
        List<TileCoordinates> result = new List<TileCoordinates>();
        for (int y = -radius; y <= radius; y++)
        {
            result.Add(new TileCoordinates(center.x, center.y + y));
        }
        return result;
    }

    #endregion

    #region Positions

    /// <summary>
    /// The centre of the tile.
    /// </summary>
    public static Vector3 GetPositionFromTileCoordinates(TileCoordinates coordinates)
    {
        return GetTiledItemPositionAtCoordAndDirection(1, 1, coordinates, DirectionEnum.Up);
    }

    public static Vector3 GetPositionFromTiledItem(TiledItem item)
    {
        return GetTiledItemPositionAtCoordAndDirection(item.Width, item.Height, item.Coordinates, item.Direction);
    }

    /// <summary>
    /// The centre of the area the item would cover there.
    /// </summary>
    public static Vector3 GetTiledItemPositionAtCoordAndDirection(int width, int height, TileCoordinates coordinates, DirectionEnum direction)
    {
        Vector2 tileSize = ScriptableObjectsManager.Settings.TileSize;
        Vector2 area = GetAreaSize(width, height, direction);
        return new Vector3((coordinates.x + area.x / 2f) * tileSize.x, (coordinates.y + area.y / 2f) * tileSize.y, 0f);
    }

    /// <summary>
    /// The badge's place from the item's centre: the top-right corner of its area moved by
    /// Settings.BadgeOffsetFromTopRight (in tiles).
    /// </summary>
    public static Vector3 GetBadgeLocalPositionFromTiledItem(TiledItem item)
    {
        Vector2 tileSize = ScriptableObjectsManager.Settings.TileSize;
        Vector2 offset = ScriptableObjectsManager.Settings.BadgeOffsetFromTopRight;
        Vector2 area = GetAreaSize(item.Width, item.Height, item.Direction);
        return new Vector3((area.x / 2f + offset.x) * tileSize.x, (area.y / 2f + offset.y) * tileSize.y, 0f);
    }

    private static Vector2 GetAreaSize(int width, int height, DirectionEnum direction)
    {
        return IsHorizontal(direction) ? new Vector2(height, width) : new Vector2(width, height);
    }

    #endregion

    #region Sprites

    /// <summary>
    /// Adds orderToAdd to the sorting order of the sprites (the children's too) drawn in that
    /// sorting layer.
    /// </summary>
    public static void AddSpriteSortingOrderForLayer(GameObject go, int orderToAdd, string sortingLayerName)
    {
        foreach (SpriteRenderer spriteRenderer in go.GetComponentsInChildren<SpriteRenderer>())
        {
            if (spriteRenderer.sortingLayerName == sortingLayerName)
                spriteRenderer.sortingOrder += orderToAdd;
        }
    }

    public static GameObject CreateGameObjectWithSprite(Sprite sprite, string name, string sortingLayerName, int sortingOrder)
    {
        GameObject go = new GameObject(name);
        SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingLayerName = sortingLayerName;
        spriteRenderer.sortingOrder = sortingOrder;
        return go;
    }

    #endregion

    #region Files, days and numbers

    /// <summary>
    /// The address WWW reads a streaming asset from (Android's path is already one).
    /// </summary>
    public static string GetStreamingAssetFilepath(string folder, string filename)
    {
        string path = Path.Combine(Application.streamingAssetsPath, folder, filename);
        return Application.platform == RuntimePlatform.Android ? path : "file://" + path;
    }

    public static int NbDaysSinceReferenceDay
    {
        get { return (int)(DateTime.Today - ReferenceDay).TotalDays; }
    }

    /// <summary>
    /// Roman numeral of a positive number (e.g. 4 gives "IV"); 0 or less gives "".
    /// </summary>
    public static string ToRoman(this int number)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        string result = string.Empty;
        for (int i = 0; i < values.Length; i++)
        {
            while (number >= values[i])
            {
                result += numerals[i];
                number -= values[i];
            }
        }
        return result;
    }

    #endregion
}
