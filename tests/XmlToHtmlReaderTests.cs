/*
 * Tests XmlToHtmlReader both through its parser calls and by starting XmlToHtmlReader.exe as a
 * separate process. The window path is watched through the debug.log and debug.htm files the
 * program writes beside itself. The PDF path is checked by opening the produced file with
 * PDFsharp. Option and file errors are checked through the exit code and the two output streams.
 * Fixtures go into new temp folders, and TwoOrders builds a folder of two order files plus a
 * stylesheet whose template can be swapped.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using XmlToHtmlReader;
using Xunit;

namespace Tests
{
    public class XmlToHtmlReaderTests
    {
        /// <summary>A folder holding a.xml and b.xml, with a stylesheet of this template beside it; returns the folder.</summary>
        private static string TwoOrders(out string xslt,
            string template = "<html><body><h1><xsl:value-of select=\"order/id\"/></h1></body></html>")
        {
            // The stylesheet goes in the parent folder, so the returned folder holds only the two
            // XML files.
            var root = ProgramRun.TempFolder();
            var folder = Directory.CreateDirectory(Path.Combine(root, "orders")).FullName;
            File.WriteAllText(Path.Combine(folder, "a.xml"), "<order><id>Order A</id></order>");
            File.WriteAllText(Path.Combine(folder, "b.xml"), "<order><id>Order B</id></order>");
            xslt = Path.Combine(root, "style.xsl");
            File.WriteAllText(xslt, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                "<xsl:template match=\"/\">" + template + "</xsl:template></xsl:stylesheet>");
            return folder;
        }

        [Fact]
        public void WindowOpensWithTheLeafListOfTheDefaultStylesheet()
        {
            var xml = Path.Combine(ProgramRun.TempFolder(), "order.xml");
            File.WriteAllText(xml, "<order><id>7</id><customer><name>Anna</name></customer></order>");
            var log = ProgramRun.Beside("debug.log");
            var htm = ProgramRun.Beside("debug.htm");
            // These are the program's own debug files, because the exe sits beside the tests;
            // deleting them keeps files left by an earlier run from satisfying the wait below.
            File.Delete(log);
            File.Delete(htm);

            using (var process = ProgramRun.Start("XmlToHtmlReader.exe", "-i", xml, "-d"))
            {
                try
                {
                    // Polls up to 600 times, 100 ms apart, so about 60 seconds in all. The loop
                    // stops once the log shows "Opening window", which is logged after debug.htm
                    // has been written and just before the window runs.
                    for (var i = 0; i < 600 && !(File.Exists(log) && File.ReadAllText(log).Contains("Opening window")); i++)
                    {
                        // An early exit means the window never opened, so the test fails and shows
                        // the program's error output.
                        if (process.HasExited) Assert.Fail(process.StandardError.ReadToEnd());
                        Thread.Sleep(100);
                    }

                    Assert.Contains("Opening window", File.ReadAllText(log));
                    var html = File.ReadAllText(htm);
                    // No -t is given, so the default xmlview.xsl is used; it lists each leaf
                    // element as its name and its text.
                    Assert.Contains("<li><strong>id: </strong>7</li><li><strong>name: </strong>Anna</li>", html);
                    // After a second the process must still be running, which shows the window's
                    // message loop has not returned; the finally block kills it because nothing
                    // closes the window.
                    Thread.Sleep(1000);
                    Assert.False(process.HasExited, "the window closed by itself");
                }
                finally
                {
                    if (!process.HasExited) process.Kill();
                }
            }
        }

        [Fact]
        public void FolderIsMergedWithPageBreaksBetweenFiles()
        {
            string xslt;
            var folder = TwoOrders(out xslt);

            using (var writer = XmlToHtmlParser.ParseXml(folder, xslt))
            {
                var body = XDocument.Parse(writer.ToString()).Root.Element("body").Elements().ToArray();

                // Each file's body content is kept, and the two files are separated by one
                // paragraph with page-break-after and one with page-break-before.
                Assert.Equal(new[] { "h1", "p", "p", "h1" }, body.Select(e => e.Name.LocalName));
                Assert.Equal("page-break-after", (string)body[1].Attribute("class"));
                Assert.Equal("page-break-before", (string)body[2].Attribute("class"));
                // Sorted because the test does not fix the order in which the folder's files are
                // merged.
                Assert.Equal(new[] { "Order A", "Order B" }, new[] { body[0].Value, body[3].Value }.OrderBy(v => v));
            }

            // Text right inside the body, and output with no html or body at all, keep every file's content.
            foreach (var template in new[] { "<html><body><xsl:value-of select=\"order/id\"/></body></html>",
                         "<div><xsl:value-of select=\"order/id\"/></div>" })
            {
                using (var writer = XmlToHtmlParser.ParseXml(TwoOrders(out xslt, template), xslt))
                {
                    Assert.Contains("Order A", writer.ToString());
                    Assert.Contains("Order B", writer.ToString());
                }
            }
        }

        [Fact]
        public void EmptyBodyGetsTheLeafListWithLongValuesCut()
        {
            var xml = Path.Combine(ProgramRun.TempFolder(), "leaves.xml");
            var longValue = new string('x', 150);
            // The element c is empty and d holds 150 characters, testing both an empty value and a
            // cut value.
            File.WriteAllText(xml, "<a><b>hi</b><c/><d>" + longValue + "</d></a>");

            using (var writer = XmlToHtmlParser.ParseSingleXml(xml, ProgramRun.Beside("xmlview.xsl")))
            {
                // Values longer than the limit are cut to their first 100 characters plus "...",
                // so 150 x's become 100 x's and "...", and the empty c gives an item with a label
                // only.
                Assert.Contains("<ul><li><strong>b: </strong>hi</li><li><strong>c: </strong></li>" +
                                "<li><strong>d: </strong>" + longValue.Substring(0, 100) + "...</li></ul>",
                    writer.ToString());
            }
        }

        [Fact]
        public void PdfHoldsEveryFileWithABookmarkEach()
        {
            string xslt;
            var folder = TwoOrders(out xslt);
            var pdf = Path.Combine(ProgramRun.TempFolder(), "out.pdf");

            // Passing -p takes the PDF branch, where each file is transformed on its own.
            var run = ProgramRun.Run("XmlToHtmlReader.exe", "-i", folder, "-t", xslt, "-p", pdf);

            Assert.Equal(0, run.ExitCode);
            // This is the count text the progress bar writes after the first of the two files.
            Assert.Contains("1 of 2", run.Output);
            using (var document = PdfReader.Open(pdf, PdfDocumentOpenMode.ReadOnly))
            {
                // One page per file, since each order is short.
                Assert.Equal(2, document.PageCount);
                // Read from the catalog: PDFsharp's outline reader fails on the "/XYZ null null" targets it writes.
                var first = document.Internals.Catalog.Elements.GetDictionary("/Outlines").Elements.GetDictionary("/First");
                var second = first.Elements.GetDictionary("/Next");
                // Each bookmark is titled with its file's name without the extension, in folder
                // order.
                Assert.Equal(new[] { "a", "b" }, new[] { first, second }.Select(o => o.Elements.GetString("/Title")));
            }
        }

        [Fact]
        public void HelpListsEveryOption()
        {
            // Both names come from SetupHelp, and either one must be recognised.
            foreach (var option in new[] { "-?", "--help" })
            {
                var run = ProgramRun.Run("XmlToHtmlReader.exe", option);

                // A help request skips every check, so the missing -i causes no error and the exit
                // code stays 0.
                Assert.Equal(0, run.ExitCode);
                // The expected text matches the stub's help format, with the names and the
                // description separated by a tab.
                Assert.Contains("-i, --input\tFile XML di input", run.Output);
                Assert.Contains("-d, --debug\tModalita di debug?", run.Output);
            }
        }

        [Fact]
        public void MissingInputOptionIsASyntaxError()
        {
            // Without the required -i, parsing reports an error, so the program prints the syntax
            // message and then the help text.
            var run = ProgramRun.Run("XmlToHtmlReader.exe", "-t", "style.xsl");

            // The program sets Environment.ExitCode to -1, and the test expects the parent process
            // to read that as 255.
            Assert.Equal(255, run.ExitCode);
            Assert.Contains("Sintassi invalida", run.Error);
            // The help text goes to standard output through the help callback, while the error
            // line goes to standard error.
            Assert.Contains("-t, --transform", run.Output);
        }

        [Fact]
        public void MissingFilesAreListed()
        {
            var folder = ProgramRun.TempFolder();
            var xml = Path.Combine(folder, "none.xml");
            var xslt = Path.Combine(folder, "none.xsl");

            var run = ProgramRun.Run("XmlToHtmlReader.exe", "-i", xml, "-t", xslt);

            Assert.Equal(255, run.ExitCode);
            // Both paths are already absolute, so Path.GetFullPath prints them unchanged and the
            // strings match exactly.
            Assert.Contains("File XML : " + xml, run.Error);
            Assert.Contains("File XSLT: " + xslt, run.Error);
        }
    }
}
