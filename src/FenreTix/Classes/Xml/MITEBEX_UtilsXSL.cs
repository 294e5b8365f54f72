using System;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Linq.Expressions;
using System.Data;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Xml
{
    [ComVisible(true)]
    public class MITEBEX_UtilsXSL
    {
        //costruttore
        public MITEBEX_UtilsXSL()
        {
        }

        public static string GetXslTransformation(string xmlSorgente, string nomeFileFiltroXSL)
        {
            try
            {
                //--Carichiamo l'XML
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the source document from fetching external entities or
                // DTDs.
                doc.XmlResolver = null;
                doc.LoadXml(xmlSorgente);
                XmlElement rootElement = doc.DocumentElement;

                //--Stream
                MemoryStream stmOut = new MemoryStream();

                //Compiliamo il file XSL
                XslCompiledTransform xslDoc = new XslCompiledTransform();

                //--Effettua una trasformazione (filtro di output)
                //-- Carico l'XSL
                xslDoc.Load(nomeFileFiltroXSL);

                //--crea il navigatore per l'XML
                xslDoc.Transform(rootElement.CreateNavigator(), null, stmOut);

                //--Restituisce l'output del documento XSL filtrato
                // The stream holds the text in the encoding the stylesheet declares (UTF-8 when it
                // declares none) and may start with a byte order mark, which is not part of the text.
                return xslDoc.OutputSettings.Encoding.GetString(stmOut.ToArray()).TrimStart('\uFEFF');
            }
            catch (Exception ex)
            {
                // Any failure, including malformed input or a missing stylesheet, is written to
                // the console and returns an empty string rather than throwing.
                Console.Write(ex.Message);
                return string.Empty;
            }
        }
    }
}
