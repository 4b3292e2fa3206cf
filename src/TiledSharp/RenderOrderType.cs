/*
 * Four tile render orders; RightDown comes first and is the zero default.
 */
namespace TiledSharp
{
    public enum RenderOrderType { RightDown, RightUp, LeftDown, LeftUp }
}
