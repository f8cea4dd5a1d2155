/*
 * Converts objects of type T to and from XML strings with XmlSerializer, and both directions
 * swallow errors: serializing returns an empty string and deserializing returns null.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace BrineRex.Helpers
{
    public class XmlHelpers<T> where T: class
    {
        /// <summary>
        /// The XML is written through a StringWriter, whose encoding is UTF-16, so the XML
        /// declaration names utf-16.
        /// </summary>
        public string XmlSerializer(T CSharpObject)
        {
            string xmlString = "";
            XmlSerializer xsSubmit = new XmlSerializer(typeof(T));

            try
            {
                using (var sw = new StringWriter())
                {
                    using (var writer = System.Xml.XmlWriter.Create(sw))
                    {
                        xsSubmit.Serialize(writer, CSharpObject);
                        xmlString = sw.ToString(); // Your XML
                    }
                }

                return xmlString;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Malformed XML, or a root element that doesn't match T, gives null just like any other
        /// failure.
        /// </summary>
        public T XmlDeserializer(string xmlString)
        {
            XmlSerializer ox = new XmlSerializer(typeof(T));

            try
            {
                using (TextReader reader = new StringReader(xmlString))
                {
                    var cs = (T)ox.Deserialize(reader);
                    return cs;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
