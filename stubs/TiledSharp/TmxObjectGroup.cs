// Stand-in for TiledSharp's TmxObjectGroup and TmxObject: an object layer and its objects (position,
// size, rotation, the tile of a tile object, properties).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TiledSharp
{
    public class TmxObjectGroup : ITmxElement
    {
        public TmxObjectGroup(XElement xGroup, int layerOrder)
        {
            Name = (string)xGroup.Attribute("name");
            Visible = (bool?)xGroup.Attribute("visible") ?? true;
            LayerOrder = layerOrder;
            Objects = xGroup.Elements("object").Select(e => new TmxObject(e)).ToList();
        }

        public string Name { get; private set; }
        public bool Visible { get; private set; }
        public int LayerOrder { get; private set; }
        /// <summary>
        /// A plain List here, so unlike TiledSharp's TmxList of objects it offers no lookup by
        /// object name.
        /// </summary>
        public List<TmxObject> Objects { get; private set; }
    }

    /// <summary>
    /// Reads no id, name or type attribute, which TiledSharp's TmxObject exposes as Id, Name and
    /// Type.
    /// </summary>
    public class TmxObject
    {
        public TmxObject(XElement xObject)
        {
            X = (double)xObject.Attribute("x");
            Y = (double)xObject.Attribute("y");
            Width = (double?)xObject.Attribute("width") ?? 0;
            Height = (double?)xObject.Attribute("height") ?? 0;
            Rotation = (double?)xObject.Attribute("rotation") ?? 0;
            uint? gid = (uint?)xObject.Attribute("gid");
            if (gid.HasValue)
                Tile = new TmxLayerTile(gid.Value, (int)X, (int)Y);
            Properties = new PropertyDict(xObject.Element("properties"));
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
        public double Rotation { get; private set; }
        // Null unless it is a tile object.
        public TmxLayerTile Tile { get; private set; }
        public PropertyDict Properties { get; private set; }
    }
}
