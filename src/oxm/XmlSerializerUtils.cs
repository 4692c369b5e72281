/*
 * Converts protocol objects to and from XML strings with XmlSerializer. Serialize writes the
 * runtime type of t without an XML declaration or namespace attributes. Deserialize reads with DTD
 * processing ignored and no resolver, and turns any failure into XML_PARSE_EXCEPTION.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;

using System.Xml.Serialization;
using com.sprite.fenrelio.helper;

namespace com.sprite.fenrelio.oxm
{
    public class XmlSerializerUtils
    {
        public static String Serialize<T>(T t)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = UTF8Encoding.UTF8;
            settings.OmitXmlDeclaration = true;
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops the serializer from adding its
            // xsi and xsd namespace declarations to the root.
            ns.Add("", "");
            using (XmlWriter xw = XmlWriter.Create(sb, settings))
            {
                XmlSerializer serializer =new XmlSerializer(t.GetType());
                serializer.Serialize(xw, t, ns);
                return sb.ToString();
            }

        }

        public static T Deserialize<T>(Type type,string xml)
        {
            using (StringReader sr = new StringReader(xml))
            {
                XmlSerializer serializer =new XmlSerializer(type);
                try
                {
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Ignore;
                    readerSettings.XmlResolver = null;
                    using (XmlReader xr = XmlReader.Create(sr, readerSettings))
                    {
                        // type picks the serializer and T picks the cast. If the two disagree, the
                        // cast fails inside the try and also ends as XML_PARSE_EXCEPTION.
                        return (T)serializer.Deserialize(xr);
                    }
                }
                catch(Exception ex)
                {
                    LogHelper.Error(typeof(XmlSerializerUtils), ex);
                    throw new ClientException(ClientException.XML_PARSE_EXCEPTION);
                }
            }

        }
    }

}
