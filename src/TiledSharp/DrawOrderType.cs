/*
 * Object draw orders; UnknownOrder is -1, so TopDown is 0 and IndexOrder is 1.
 */
namespace TiledSharp
{
    public enum DrawOrderType { UnknownOrder = -1, TopDown, IndexOrder }
}
