/*
 * Minimal contract for TMX elements: each exposes a read-only Name.
 */
using System.IO.Compression;

namespace TiledSharp
{
    public interface ITmxElement
    {
        string Name { get; }
    }
}
