/*
 * Extension methods that turn an object into XML text and back using XmlSerializer.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BrineRex.Payment.SPin
{
    public static class SPinObjectExtensions
    {
        /// <summary>
        /// The value argument only fixes T; the result is a new object read from the xml text.
        /// </summary>
        public static T FromXmlString<T>(this T value, string xml)
where T : class
        {
            using (var stream = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>
        /// With the defaults the output is indented, has no XML declaration and carries no default
        /// namespace declarations.
        /// </summary>
        public static string ToXmlString<T>(this T value, bool removeDefaultXmlNamespaces = true, bool omitXmlDeclaration = true, Encoding encoding = null)
where T : class
        {
            // An empty namespace list stops XmlSerializer from adding its default xsi and xsd
            // namespace declarations to the root element.
            var namespaces = removeDefaultXmlNamespaces
? new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty })
: null;
            var settings = new XmlWriterSettings()
            {
                Indent = true,
                OmitXmlDeclaration = omitXmlDeclaration,
                CheckCharacters = false,
            };

            using (var sw = new StringWriterWithEncoding(encoding))
            using (var xw = XmlWriter.Create(sw, settings))
            {
                // The runtime type of value is used rather than T, so a derived instance
                // serializes with its own members; a null value throws here.
                new XmlSerializer(value.GetType()).Serialize(xw, value, namespaces);
                return sw.ToString();
            }
        }
    }
}
