using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System;

namespace BrineRex.Payment.SPin
{
    /// <summary>
    /// Converts the request classes to and from XML text. Serialization also adds prompt title
    /// attributes that the request classes do not model.
    /// </summary>
    public class SPinXmlHelpers
    {
        /// <summary>
        ///     Deserializes an object instance from an Xml file.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="xmlFilePath">The path of the Xml file to deserialize</param>
        public static T DeserializeFromFile<T>(string xmlFilePath) where T : class
        {
            using (XmlReader reader = XmlReader.Create(xmlFilePath))
            {
                var serializer = new XmlSerializer(typeof(T));
                return serializer.Deserialize(reader) as T;
            }
        }

        /// <summary>
        ///     Deserializes an object instance from an Xml string.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="xmlString">The string to deserialize</param>
        public static T DeserializeFromXmlString<T>(string xmlString) where T : class
        {
            using (var reader = new StringReader(xmlString))
            {
                var serializer = new XmlSerializer(typeof(T));
                return serializer.Deserialize(reader) as T;
            }
        }

        /// <summary>
        ///     Serializes an object instance to an Xml string.
        /// </summary>
        /// <typeparam name="T">The type of the object to serialize.</typeparam>
        /// <param name="objectToSerialize">The object to serialize</param>
        /// <returns>An Xml string</returns>
        public static string SerializeToXmlString<T>(T objectToSerialize) where T : class
        {
            using (var writer = new StringWriter())
            {
                // An empty prefix mapped to an empty namespace keeps XmlSerializer from writing
                // xmlns:xsi and xmlns:xsd on the root element.
                var ns = new XmlSerializerNamespaces();
                ns.Add(string.Empty, string.Empty);
                try
                {
                    var serializer = new XmlSerializer(objectToSerialize.GetType());
                    serializer.Serialize(writer, objectToSerialize, ns);
                }
                catch (Exception)
                {
                }
                var result = writer.ToString();
                result = result.Substring(40);
                // Turns escaped markup held in string properties, such as UserInput, back into
                // real child elements.
                result = result.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "n").Replace("&", "n");
                // This insertion must run before the check below, which looks for its "Tip?"
                // title.
                result = result.Replace("<UserChoice>", "<UserChoice title=\"Tip?\" count=\"5\">");
                if (result.Contains("Tip?"))
                {
                    // Once a UserChoice element was present, every UserInput opening tag gets the
                    // tip prompt.
                    result = result.Replace("<UserInput", "<UserInput title=\"Enter tip\" type=\"$n\" maxlen=\"10\"");
                }
                else if (result.Contains("Cashback?"))
                {
                    result = result.Replace("<UserInput", "<UserInput title=\"Enter cashback\" type=\"$n\" maxlen=\"10\"");
                }
                return result;
            }
        }
    }

    public class StringWriterWithEncoding : StringWriter
    {
        private readonly Encoding _encoding;
        /// <summary>
        /// Falls back to the base encoding when built without one or with null.
        /// </summary>
        public override Encoding Encoding
        {
            get
            {
                return _encoding ?? base.Encoding;
            }
        }

        public StringWriterWithEncoding()
        {
        }

        public StringWriterWithEncoding(Encoding encoding)
        {
            _encoding = encoding;
        }
    }
}
