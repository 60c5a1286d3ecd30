/*
 * XML writer that gives every element a full end tag, so empty elements such as the page-break
 * paragraphs come out as <p ...></p>, not <p/>.
 */
using System.Xml;
using System.IO;

namespace XmlToHtmlReader
{
    internal class XmlNonSelfClosingWriter : XmlTextWriter
    {
        public XmlNonSelfClosingWriter(StringWriter stream) : base(stream) { }

        public override void WriteEndElement()
        {
            base.WriteFullEndElement();
        }
    }
}
