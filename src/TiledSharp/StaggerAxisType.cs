/*
 * Stagger axis of a staggered map: X or Y, with X as the default.
 */
using System.Xml.Linq;

namespace TiledSharp
{
    public enum StaggerAxisType { X, Y }
}
