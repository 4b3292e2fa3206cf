// Stand-in for TiledSharp's TmxMap and TmxList<T>: reads a Tiled map (embedded tilesets, tile layers,
// object groups, properties) from an XDocument, as TmxController loads it.
using System.Collections.Generic;
using System.Xml.Linq;

namespace TiledSharp
{
    public class TmxMap
    {
        public TmxMap(XDocument xDoc, string tmxDirectory)
        {
            XElement xMap = xDoc.Element("map");
            Width = (int)xMap.Attribute("width");
            Height = (int)xMap.Attribute("height");
            TileWidth = (int)xMap.Attribute("tilewidth");
            TileHeight = (int)xMap.Attribute("tileheight");
            Properties = new PropertyDict(xMap.Element("properties"));
            foreach (XElement xTileset in xMap.Elements("tileset"))
                Tilesets.Add(new TmxTileset(xTileset));

            // Tile layers and object groups share one order, that of the document.
            int layerOrder = 0;
            foreach (XElement e in xMap.Elements())
            {
                if (e.Name == "layer")
                    Layers.Add(new TmxLayer(e, layerOrder++, Width, Height));
                else if (e.Name == "objectgroup")
                    ObjectGroups.Add(new TmxObjectGroup(e, layerOrder++));
            }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int TileWidth { get; private set; }
        public int TileHeight { get; private set; }
        public PropertyDict Properties { get; private set; }
        public TmxList<TmxTileset> Tilesets { get; } = new TmxList<TmxTileset>();
        public TmxList<TmxLayer> Layers { get; } = new TmxList<TmxLayer>();
        public TmxList<TmxObjectGroup> ObjectGroups { get; } = new TmxList<TmxObjectGroup>();
    }

    // Elements in document order; by name gives the first of that name, or null when there is none.
    public class TmxList<T> : List<T> where T : class, ITmxElement
    {
        public T this[string name] => Find(e => e.Name == name);

        public bool Contains(string name) => this[name] != null;
    }
}
