/*
 * Five map orientations, with Unknown as the zero default.
 */
namespace TiledSharp
{
    public enum OrientationType { Unknown, Orthogonal, Isometric, Staggered, Hexagonal }
}
