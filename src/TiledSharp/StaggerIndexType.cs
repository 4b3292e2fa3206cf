/*
 * Whether odd or even rows or columns are staggered; Odd is the default.
 */
namespace TiledSharp
{
    public enum StaggerIndexType { Odd, Even }
}
