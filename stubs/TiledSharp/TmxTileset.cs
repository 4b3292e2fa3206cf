// Stand-in for TiledSharp's TmxTileset, TmxTilesetTile and TmxImage: an embedded tileset with one
// image or an image collection, and its <tile> entries (id, properties, image) in document order.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TiledSharp
{
    public class TmxTileset : ITmxElement
    {
        public TmxTileset(XElement xTileset)
        {
            FirstGid = (int)xTileset.Attribute("firstgid");
            Name = (string)xTileset.Attribute("name");
            TileWidth = (int)xTileset.Attribute("tilewidth");
            TileHeight = (int)xTileset.Attribute("tileheight");
            Image = new TmxImage(xTileset.Element("image"));
            Tiles = xTileset.Elements("tile").Select(e => new TmxTilesetTile(e)).ToList();
        }

        public int FirstGid { get; private set; }
        public string Name { get; private set; }
        public int TileWidth { get; private set; }
        public int TileHeight { get; private set; }
        // Never null: Source is null for an image collection.
        public TmxImage Image { get; private set; }
        public List<TmxTilesetTile> Tiles { get; private set; }
    }

    public class TmxTilesetTile
    {
        public TmxTilesetTile(XElement xTile)
        {
            Id = (int)xTile.Attribute("id");
            Properties = new PropertyDict(xTile.Element("properties"));
            // A tile with no <image> still gets a TmxImage whose Source, Width and Height are
            // null, whereas TiledSharp leaves Image null in that case.
            Image = new TmxImage(xTile.Element("image"));
        }

        public int Id { get; private set; }
        public PropertyDict Properties { get; private set; }
        public TmxImage Image { get; private set; }
    }

    public class TmxImage
    {
        public TmxImage(XElement xImage)
        {
            Source = (string)xImage?.Attribute("source");
            Width = (int?)xImage?.Attribute("width");
            Height = (int?)xImage?.Attribute("height");
        }

        public string Source { get; private set; }
        public int? Width { get; private set; }
        public int? Height { get; private set; }
    }
}
