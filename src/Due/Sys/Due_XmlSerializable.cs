using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Due.Sys
{
    /// <summary>
    /// Base of the objects that describe themselves as XML through XmlSerializer.
    /// </summary>
    [ComVisible(true)]
    public abstract class Due_XmlSerializable
    {
        public string ToXml()
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(GetType()).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
