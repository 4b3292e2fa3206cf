/*
 * Reads one layer of a Tiled TMX map from XML into a flat collection of tiles with their grid
 * coordinates, plus the layer's name, opacity, visibility, offsets and custom properties. The
 * encoding attribute of the data element picks the parser: base64, csv, or one tile element per
 * cell. Any other encoding throws. Tiles are added row by row, so the tile at index i has x = i %
 * width and y = i / width.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Linq;

namespace TiledSharp {
	public class TmxLayer : ITmxElement {
		public TmxLayer(XElement xLayer, int layerOrder, int width, int height) {
			LayerOrder = layerOrder;
			Name = (string)xLayer.Attribute("name");
			// Missing attributes fall back to defaults: opacity 1, visible true and offsets 0.
			Opacity = (double?)xLayer.Attribute("opacity") ?? 1.0;
			Visible = (bool?)xLayer.Attribute("visible") ?? true;

			OffsetX = (double?)xLayer.Attribute("offsetx") ?? 0.0;
			OffsetY = (double?)xLayer.Attribute("offsety") ?? 0.0;

			XElement data = xLayer.Element("data");
			string encoding = (string)data.Attribute("encoding");

			Tiles = new Collection<TmxLayerTile>();

			if (encoding == "base64") {
				var tileData = new TmxBase64Data(data);
				Stream str = tileData.Data;

				// Reads width times height 32-bit ids row by row and throws if the stream ends
				// early. Disposing the reader also closes the stream.
				using (var br = new BinaryReader(str)) {
					for (int y = 0; y < height; y++) {
						for (int x = 0; x < width; x++) {
							uint id = br.ReadUInt32();
							Tiles.Add(new TmxLayerTile(id, x, y));
						}
					}
				}
			} else if (encoding == "csv") {
				// With a width of 3, the fifth id (index 4) lands at x 1, y 1. uint.Parse throws
				// on any entry that is empty or not a number.
				string[] strIDs = data.Value.Split(new char[]{','});
				int idx = 0;
				foreach (string strID in strIDs) {
					uint id = uint.Parse(strID.Trim());
					int tileX = idx%width;
					int tileY = idx/width;

					Tiles.Add(new TmxLayerTile(id, tileX, tileY));
					idx++;
				}
			} else if (encoding == null) {
				int idx = 0;

				foreach (XElement xTile in data.Elements("tile")) {
					// The cast to uint throws when a tile element has no gid attribute.
					uint id = (uint)xTile.Attribute("gid");
					int tileX = idx%width;
					int tileY = idx/width;

					Tiles.Add(new TmxLayerTile(id, tileX, tileY));
					idx++;
				}
			} else {
				throw new Exception("TmxLayer: Unknown encoding.");
			}

			Properties = new PropertyDict(xLayer.Element("properties"));
		}

		public string Name { get; private set; }
		public int LayerOrder { get; private set; }
		public double Opacity { get; private set; }
		public bool Visible { get; private set; }
		public double? OffsetX { get; private set; }
		public double? OffsetY { get; private set; }

		public Collection<TmxLayerTile> Tiles { get; private set; }
		public PropertyDict Properties { get; private set; }
	}
}
