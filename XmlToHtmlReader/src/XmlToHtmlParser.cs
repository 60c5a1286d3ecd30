/*
 * Applies an XSLT stylesheet to one XML file or to every file in a folder. ParseXml returns one
 * HTML string and merges several files into one body with page breaks between them.
 * ParseMultipleXml returns one HTML string per file, titled with the file name, for PDF bookmarks.
 * Every transform goes through TransformHtml, which writes full end tags and, when the stylesheet
 * leaves the body empty, fills it with a list of the input's leaf elements.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace XmlToHtmlReader
{
    public static class XmlToHtmlParser
    {
        /// <summary>
        /// Shared page-break paragraphs: XContainer.Add attaches a node directly the first time and
        /// adds a copy once the node already has a parent, so each use across files inserts its own
        /// copy.
        /// </summary>
        private static readonly XElement PageBreakAfter =
            CreateNode("<p class=\"page-break-after\" style=\"page-break-after: always;\"></p>");

        private static readonly XElement PageBreakBefore =
            CreateNode("<p class=\"page-break-before\" style=\"page-break-before: always;\"></p>");

        public static StringWriter ParseXml(string xmlfile, string xsltfile)
        {
            var attributes = File.GetAttributes(xmlfile);

            // A folder is expanded to its top-level files with no extension filter: one file is
            // transformed alone, several are merged, and an empty folder gives an empty writer.
            if (attributes.HasFlag(FileAttributes.Directory))
            {
                var array = Directory.EnumerateFiles(xmlfile).ToArray();
                // Processo se ho un singolo file
                if (array.Length == 1)
                {
                    return ParseSingleXml(array[0], xsltfile);
                }
                else if (array.Length > 1)
                {
                    return ParseXmlInOneFile(array, xsltfile);
                }

                return new StringWriter();
            }

            return ParseSingleXml(xmlfile, xsltfile);
        }

        /// <summary>
        ///     Parses the multiple xml.
        /// </summary>
        /// <param name="xmlfiles"></param>
        /// <param name="xsltfile"></param>
        public static StringWriter ParseXmlInOneFile(IEnumerable<string> xmlfiles, string xsltfile)
        {
            var writer = new StringWriter();

            var first = true;

            // The first file's transformed document becomes the result, and its body receives the
            // content of every later file.
            XDocument resultDoc = null;
            XElement resultNodes = null;

            var trans = new XslCompiledTransform();
            trans.Load(xsltfile);

            // Carico e trasformo tutti gli xml in un singolo file XML e 
            // rimuovo ogni html e body
            foreach (var file in xmlfiles)
            {
                var xPathDocument = LoadXml(file);
                var parsedContent = XDocument.Parse(TransformHtml(trans, xPathDocument, null));

                if (first)
                {
                    first = false;

                    resultDoc = parsedContent;
                    // local-name() matches html and body whether or not the stylesheet output puts
                    // them in a namespace; output with no html/body pair takes the rest in its root.
                    resultNodes = parsedContent.XPathSelectElement("/*[local-name() = 'html']/*[local-name() = 'body']") ?? parsedContent.Root;
                }
                else
                {
                    // Only the child nodes, text included, of each later body (or of its root when
                    // it has none) are taken, so that file's html and body wrappers are dropped; as
                    // they still belong to their own document, Add inserts copies.
                    var nodes =
                        (parsedContent.XPathSelectElement("/*[local-name() = 'html']/*[local-name() = 'body']") ?? parsedContent.Root)
                            .Nodes();
                    // For files A, B and C the body reads A's content, the two breaks, B's
                    // content, the two breaks, then C's content.
                    resultNodes.Add(PageBreakAfter);
                    resultNodes.Add(PageBreakBefore);

                    resultNodes.Add(nodes.ToArray());
                }
            }

            writer.Write(resultDoc.ToString());

            return writer;
        }

        public static TransformationResult ParseMultipleXml(string xmlfile, string xsltfile)
        {
            // Uses the same folder handling as ParseXml, but each file keeps its own HTML and is
            // titled with its name without extension, so report.xml gives the title report.
            var attributes = File.GetAttributes(xmlfile);
            if (attributes.HasFlag(FileAttributes.Directory))
            {
                var array = Directory.EnumerateFiles(xmlfile).ToArray();
                // Processo se ho un singolo file
                if (array.Length == 1)
                {
                    using (var writer = ParseSingleXml(array[0], xsltfile))
                        return new TransformationResult(new[] {Path.GetFileNameWithoutExtension(array[0])}, new[] {writer.ToString()});
                }
                else if (array.Length > 1)
                {
                    return ParseMultipleXml(array, xsltfile);
                }

                return new TransformationResult(Enumerable.Empty<string>(), Enumerable.Empty<string>());
            }

            using (var writer = ParseSingleXml(xmlfile, xsltfile))
                return new TransformationResult(new[] { Path.GetFileNameWithoutExtension(xmlfile) },
                    new[] { writer.ToString() });
        }

        public static TransformationResult ParseMultipleXml(IEnumerable<string> xmlfiles, string xsltfile)
        {
            var indexes = new List<string>();
            var htmls = new List<string>();

            var trans = new XslCompiledTransform();
            trans.Load(xsltfile);

            // Files are taken in string order of their full paths, which sets the bookmark order;
            // the stylesheet is compiled once and used for every file.
            foreach (var file in xmlfiles.OrderBy(s => s))
            {
                var xPathDocument = LoadXml(file);

                indexes.Add(Path.GetFileNameWithoutExtension(file));
                htmls.Add(TransformHtml(trans, xPathDocument, null));
            }

            return new TransformationResult(
                indexes,
                htmls);
        }


        /// <summary>
        /// Loads and compiles the stylesheet on every call and returns a writer holding the whole
        /// HTML, which callers read with ToString and then dispose.
        /// </summary>
        public static StringWriter ParseSingleXml(string xmlfile, string xsltfile)
        {
            var xPathDocument = LoadXml(xmlfile);
            var trans = new XslCompiledTransform();

            trans.Load(xsltfile);
            var writer = new StringWriter();

            writer.Write(TransformHtml(trans, xPathDocument, null));

            return writer;
        }

        private static XPathDocument LoadXml(string file)
        {
            // DTDs in the input are processed, but with no resolver nothing outside the file, such
            // as an external DTD, is fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
            using (var reader = XmlReader.Create(file, settings))
            {
                return new XPathDocument(reader);
            }
        }

        private static XElement CreateNode(string content)
        {
            return XElement.Parse(content);
        }

        /// <summary>
        /// The transform output must be well-formed XML, because it is parsed back with
        /// XDocument.Parse for the empty-body check.
        /// </summary>
        private static string TransformHtml(this XslCompiledTransform transform, IXPathNavigable input,
            XsltArgumentList arguments)
        {
            string strout;
            XDocument xout;
            using (var sw = new StringWriter())
            {
                using (var xw = new XmlNonSelfClosingWriter(sw))
                {
                    // transform the XML with our XSLT and save it to the output
                    transform.Transform(input, arguments, xw);
                }
                strout = sw.ToString();
                xout = XDocument.Parse(strout);
            }

            var element = xout.XPathSelectElement("/*[local-name() = 'html']/*[local-name() = 'body']");
            // A missing body leaves the output unchanged; only a body with no child nodes triggers
            // the fallback list.
            if (element != null && !element.Nodes().Any())
            {
                // Selects every input element that has no child elements, in document order; for
                // <a><b>hi</b><c/></a> the list gets "b: hi" and "c: ".
                var iterator =
                    input.CreateNavigator().Select("//*[count(./*) = 0]");

                var node = new XElement("ul");
                while (iterator.MoveNext())
                {
                    var leaf = iterator.Current;
                    if (leaf.IsNode)
                    {
                        var strong = new XElement("strong", string.Format("{0}: ", leaf.Name));
                        var item = new XElement("li");
                        item.Add(strong);
                        item.Add(leaf.Value.Truncate(100));
                        node.Add(item);
                    }
                }
                element.Add(node);

                // The changed document is serialized again with full end tags, so the added list
                // follows the same closing-tag rule as the first output.
                using (var sw = new StringWriter())
                {
                    using (var xw = new XmlNonSelfClosingWriter(sw))
                    {
                        xout.WriteTo(xw);
                    }
                    return sw.ToString();
                }
            }

            return strout;
        }

        /// <summary>
        /// Returns null or empty unchanged; otherwise keeps at most maxLength characters, so
        /// "abcdef" with 3 gives "abc..." while "abc" with 3 stays "abc".
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength) + "...";
        }
    }
}
