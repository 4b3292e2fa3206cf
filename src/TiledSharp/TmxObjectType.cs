namespace TiledSharp
{
    /// <summary>
    /// Five TMX object kinds; Basic is zero and thus the default.
    /// </summary>
    public enum TmxObjectType { Basic, Tile, Ellipse, Polygon, Polyline }
}
