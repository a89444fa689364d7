/*
 * XML-serializable result for one file: its words with position and size as attributes and text as
 * element content, plus the file name and page size. GetXmlString turns an instance into an XML
 * string with XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace DalreFen.Core.Items
{
    [Serializable]
    public class ResultXML
    {
        /// <summary>
        /// The list is written as a Words element with one Word element per entry.
        /// </summary>
        [XmlArrayItem("Word")]
        [XmlArray("Words")]
        public List<ResultWord> Words { get; set; } = new List<ResultWord>();

        public string FileName { get; set; } = String.Empty;

        public int Width { get; set; } = 0;

        public int Height { get; set; } = 0;

        public static string GetXmlString(ResultXML xml)
        {
            XmlSerializer x = new XmlSerializer(typeof(ResultXML));
            using (StringWriter sww = new StringWriter())
            {
                x.Serialize(sww, xml);
                return sww.ToString();
            }
        }
    }

    public class ResultWord
    {
        [XmlAttribute]
        public int X { get; set; }

        [XmlAttribute]
        public int Y { get; set; }

        [XmlAttribute]
        public int Width { get; set; }

        [XmlAttribute]
        public int Height { get; set; }

        [XmlText]
        public string Value { get; set; }

        /// <summary>
        /// Bottom edge of the word, left out of the XML; Y 10 and Height 5 give 15.
        /// </summary>
        [XmlIgnore]
        public int Y2 { get => this.Y + this.Height; }
    }
}
