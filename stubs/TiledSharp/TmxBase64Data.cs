// Stand-in for TiledSharp's TmxBase64Data: the stream of a base64 <data> element, uncompressed or
// gzip or zlib as its compression attribute says.
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace TiledSharp
{
    public class TmxBase64Data
    {
        public TmxBase64Data(XElement xData)
        {
            Stream raw = new MemoryStream(Convert.FromBase64String(xData.Value.Trim()));
            switch ((string)xData.Attribute("compression"))
            {
                case null: Data = raw; break;
                case "gzip": Data = new GZipStream(raw, CompressionMode.Decompress); break;
                case "zlib": Data = new ZLibStream(raw, CompressionMode.Decompress); break;
                default: throw new Exception("TmxBase64Data: Unknown compression.");
            }
        }

        public Stream Data { get; private set; }
    }
}
