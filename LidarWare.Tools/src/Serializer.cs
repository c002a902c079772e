/*
 * Converts objects to XML with an XmlSerializer built for the static type T, writing a file or a
 * string, and reads a file back as T.
 */
using System.IO;
using System.Xml.Serialization;

namespace LidarWare.Tools
{
    /// <summary>
    /// XML serialization of settings and parameter objects.
    /// </summary>
    public static class Serializer
    {
        public static void ToXMLFile<T>(T obj, string fileName)
        {
            using (StreamWriter sw = new StreamWriter(fileName))
                new XmlSerializer(typeof(T)).Serialize(sw, obj);
        }

        /// <summary>
        /// Throws if the file is missing or its root element does not match T.
        /// </summary>
        public static T FromXMLFile<T>(string fileName)
        {
            using (StreamReader sr = new StreamReader(fileName))
                return (T)new XmlSerializer(typeof(T)).Deserialize(sr);
        }

        public static string ToXmlString<T>(this T obj)
        {
            using (StringWriter sw = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(sw, obj);
                // The XML declaration names utf-16, which is StringWriter's encoding.
                return sw.ToString();
            }
        }
    }
}
