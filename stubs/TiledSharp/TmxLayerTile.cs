// Stand-in for TiledSharp's TmxLayerTile: one cell's global tile id and its flips, which Tiled keeps
// in the id's three high bits (horizontal, vertical, diagonal).
namespace TiledSharp
{
    public class TmxLayerTile
    {
        public TmxLayerTile(uint id, int x, int y)
        {
            HorizontalFlip = (id & 0x80000000) != 0;
            VerticalFlip = (id & 0x40000000) != 0;
            DiagonalFlip = (id & 0x20000000) != 0;
            Gid = (int)(id & 0x0FFFFFFF);
            X = x;
            Y = y;
        }

        public int Gid { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
        public bool HorizontalFlip { get; private set; }
        public bool VerticalFlip { get; private set; }
        public bool DiagonalFlip { get; private set; }
    }
}
