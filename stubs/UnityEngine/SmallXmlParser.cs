// Stand-in for Mono's Mono.Xml.SmallXmlParser as the game uses it: a SAX-style walk over the
// document, with the parsing itself handed on to System.Xml's XmlReader.
using System.IO;
using System.Xml;

namespace Mono.Xml
{
    public class SmallXmlParser
    {
        public interface IContentHandler
        {
            void OnStartParsing(SmallXmlParser parser);
            void OnEndParsing(SmallXmlParser parser);
            void OnStartElement(string name, IAttrList attrs);
            void OnEndElement(string name);
            void OnChars(string text);
            void OnIgnorableWhitespace(string text);
            void OnProcessingInstruction(string name, string text);
        }

        /// <summary>
        /// Mono's attribute list also offers IsEmpty, Names, Values and a lookup of a value by
        /// name; this stub gives only the count and lookup by index.
        /// </summary>
        public interface IAttrList
        {
            int Length { get; }
            string GetName(int i);
            string GetValue(int i);
        }

        class AttrList : IAttrList
        {
            string[] mNames, mValues;

            public AttrList(XmlReader reader)
            {
                mNames = new string[reader.AttributeCount];
                mValues = new string[reader.AttributeCount];
                for (int i = 0; i < mNames.Length; i++)
                {
                    reader.MoveToAttribute(i);
                    mNames[i] = reader.Name;
                    mValues[i] = reader.Value;
                }
                reader.MoveToElement();
            }

            public int Length { get { return mNames.Length; } }
            public string GetName(int i) { return mNames[i]; }
            public string GetValue(int i) { return mValues[i]; }
        }

        public void Parse(TextReader input, IContentHandler handler)
        {
            handler.OnStartParsing(this);
            // Malformed input throws XmlReader's XmlException here, where Mono's parser throws its
            // own SmallXmlParserException.
            using (XmlReader reader = XmlReader.Create(input))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            string name = reader.Name;
                            bool empty = reader.IsEmptyElement;
                            handler.OnStartElement(name, new AttrList(reader));
                            if (empty) handler.OnEndElement(name);
                            break;
                        case XmlNodeType.EndElement: handler.OnEndElement(reader.Name); break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA: handler.OnChars(reader.Value); break;
                        case XmlNodeType.Whitespace:
                        case XmlNodeType.SignificantWhitespace: handler.OnIgnorableWhitespace(reader.Value); break;
                        case XmlNodeType.ProcessingInstruction: handler.OnProcessingInstruction(reader.Name, reader.Value); break;
                    }
                }
            }
            handler.OnEndParsing(this);
        }
    }
}
