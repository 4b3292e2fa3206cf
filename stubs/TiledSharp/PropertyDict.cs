// Stand-in for TiledSharp's PropertyDict: the <property name value> entries of a <properties>
// element (null gives none); a value may also be the element's text.
using System.Collections.Generic;
using System.Xml.Linq;

namespace TiledSharp
{
    public class PropertyDict : Dictionary<string, string>
    {
        public PropertyDict(XElement xProperties)
        {
            if (xProperties == null)
                return;
            foreach (XElement p in xProperties.Elements("property"))
                this[(string)p.Attribute("name")] = (string)p.Attribute("value") ?? p.Value;
        }
    }
}
