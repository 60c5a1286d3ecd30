/*
 * Command-line entry point: parses the input, stylesheet, PDF and debug options and checks that
 * the input path and the stylesheet exist. It then either merges the XML into one HTML string
 * shown in MainForm, or transforms each file separately and has PdfSaver join them into a PDF
 * while a console progress bar is drawn. Validation failures set the exit code to -1 and return
 * early. The console color saved first is put back on every exit path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Fclp;
using Fclp.Internals;

namespace XmlToHtmlReader
{
    internal static class Program
    {
        /// <summary>
        /// Base directory of the running program; debug.log, debug.htm and wkhtmltopdf.exe are all
        /// placed or looked up here.
        /// </summary>
        public static string AssemblyDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        [STAThread]
        static void Main(string[] args)
        {
            var oldcolor = Console.ForegroundColor;

            string xmlname = null;
            string xsltname = null;
            string pdfprint = null;
            bool debug = false;

            // Each option's callback writes into the locals above while Parse runs, so they hold
            // their final values only after the Parse call.
            var p = new FluentCommandLineParser();

            p.Setup<string>('i', "input")
             .Callback(i => xmlname = i)
             .WithDescription("File XML di input")
             .Required();

            // When -t is omitted, xmlview.xsl in the entry executable's folder is used.
            p.Setup<string>('t', "transform")
             .Callback(t => xsltname = t)
             .WithDescription("File XSLT utilizzato per la trasformazione (default xmlview.xsl)")
             .SetDefault(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "xmlview.xsl"));

            p.Setup<string>('p', "pdf")
             .Callback(pdf => pdfprint = pdf)
             .WithDescription("Output PDF");

            p.Setup<bool>('d', "debug")
             .Callback(d => debug = d)
             .WithDescription("Modalita di debug?")
             .SetDefault(false);

            p.SetupHelp("?", "help")
             .Callback(text => Console.WriteLine(text));

            var result = p.Parse(args);

            // Called after parsing because the debug flag is only known then; it empties any log
            // left from an earlier run.
            InitializeLog(debug);

            if (!result.HelpCalled)
            {
                if (result.HasErrors)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Error.WriteLine("Sintassi invalida");
                    p.HelpOption.ShowHelp(p.Options);
                    Environment.ExitCode = -1;
                    Console.ForegroundColor = oldcolor;
                    return;
                }

                // Groups as (input is neither a directory nor a file) or (stylesheet file
                // missing): the input may be a folder, the stylesheet may not.
                if (!Directory.Exists(xmlname) && !File.Exists(xmlname) || !File.Exists(xsltname))
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Error.WriteLine("I seguenti file non sono presenti sul disco:");
                    if (!Directory.Exists(xmlname) && !File.Exists(xmlname))
                        Console.Error.WriteLine("File XML : " + Path.GetFullPath(xmlname));

                    if (!File.Exists(xsltname))
                        Console.Error.WriteLine("File XSLT: " + Path.GetFullPath(xsltname));

                    Environment.ExitCode = -1;
                    Console.ForegroundColor = oldcolor;
                    return;
                }

                try
                {
                    // Without -p, or with an empty or blank value, the HTML is shown in a window;
                    // otherwise a PDF is written to that path.
                    if (string.IsNullOrWhiteSpace(pdfprint))
                    {
                        Log("XSLT Transformation", debug);
                        // ParseXml merges every file of a folder into one HTML document, whereas
                        // the PDF branch keeps one document per file.
                        using (var writer = XmlToHtmlParser.ParseXml(xmlname, xsltname))
                        {
                            var html = writer.ToString();

                            if (debug) File.WriteAllText(Path.Combine(AssemblyDirectory, "debug.htm"), html);
                            Log("Opening window", debug);
                            Application.EnableVisualStyles();
                            Application.SetCompatibleTextRenderingDefault(false);
                            Application.Run(new MainForm(html));
                            Log("Closing window", debug);
                        }
                    }
                    else
                    {
                        using (var saver = new PdfSaver())
                        {
                            var htmls = XmlToHtmlParser.ParseMultipleXml(xmlname, xsltname);
                            Console.WriteLine("PDF Rendering");
                            saver.SavePdf(htmls.Htmls, pdfprint, htmls.Indexes,
                                (i, count) => drawTextProgressBar(i, count));
                        }
                    }
                }
                catch (NeverThrownException e)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Error.WriteLine(e.ToString());
                    Log(e.ToString(), debug);
                    Environment.ExitCode = -1;
                }
                finally
                {
                    // Runs on every path out of the try, so the red set for errors does not stay
                    // on the console after the program ends.
                    Console.ForegroundColor = oldcolor;
                }
            }
        }

        private static void InitializeLog(bool debug)
        {
            if (debug)
            {
                File.WriteAllText(Path.Combine(AssemblyDirectory, "debug.log"), "");
            }
        }

        private static void Log(string message, bool debug)
        {
            if (debug)
            {
                File.AppendAllText(Path.Combine(AssemblyDirectory, "debug.log"), message);
            }
        }

        /// <summary>
        /// Redraws a 31-cell bar between brackets at columns 0 and 32, with green for done and red
        /// for the rest, then writes the counts at column 35. The green count is the number of
        /// integers below progress * 30 / total: with total 4 and progress 1 that is 7.5, giving 8
        /// green cells (columns 1 to 8) and 23 red ones.
        /// </summary>
        private static void drawTextProgressBar(int progress, int total)
        {
            //draw empty progress bar
            Console.CursorLeft = 0;
            Console.Write("["); //start
            Console.CursorLeft = 32;
            Console.Write("]"); //end
            Console.CursorLeft = 1;
            var onechunk = 30.0f / total;
            int position = 1;
            for (int i = 0; i < onechunk * progress; i++)
            {
                Console.BackgroundColor = ConsoleColor.Green;
                Console.CursorLeft = position++;
                Console.Write(" ");
            }

            for (int i = position; i <= 31; i++)
            {
                Console.BackgroundColor = ConsoleColor.Red;
                Console.CursorLeft = position++;
                Console.Write(" ");
            }

            //draw totals
            Console.CursorLeft = 35;
            // Reset before the text so the counts and any later output are not painted red.
            Console.BackgroundColor = ConsoleColor.Black;
            Console.Write(progress.ToString() + " of " + total.ToString() + "    "); //blanks at the end remove any excess
        }
    }
}
