/*
 * Builds one PDF from several HTML strings. Each string goes to a temporary file and is converted
 * to a temporary PDF by wkhtmltopdf.exe, and its pages are appended to an in-memory document, with
 * an optional bookmark on the first page added for that item. The merged document is saved once at
 * the end.
 */
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace XmlToHtmlReader
{
    public class PdfSaver : IDisposable
    {
        /// <summary>
        /// The converter must sit in the program's base directory.
        /// </summary>
        private readonly string WkHtmlPdf = Path.Combine(Program.AssemblyDirectory, "wkhtmltopdf.exe");

        public PdfSaver()
        {
        }


        public void SavePdf(IEnumerable<string> list, string output, IEnumerable<string> index = null,
            Action<int, int> progressAction = null)
        {
            using (var pdf = new PdfDocument())
            {
                var inputList = list.ToArray();
                var indexes = index != null ? index.ToArray() : null;

                var i = 0;
                var beginPage = 0;
                var count = inputList.Count();
                foreach (var item in inputList)
                {
                    // Reports how many items were finished before this one, so the calls run from
                    // (0, count) up to (count - 1, count).
                    if (progressAction != null) progressAction(i, count);
                    Import(item, p =>
                                  {
                                      // The callback runs inside Import while the temporary PDF is
                                      // still open, so beginPage is already set when the bookmark
                                      // line below reads it.
                                      beginPage = pdf.PageCount;

                                      foreach (var page in p.Pages)
                                      {
                                          // Aggiungo la pagina al documento
                                          pdf.AddPage(page);
                                      }
                                  });
                    if (indexes != null)
                    {
                        // indexes needs at least as many entries as list: entry i titles item i,
                        // and its bookmark opens at the page count the document had before that
                        // item's pages were added.
                        pdf.Outlines.Add(indexes[i], pdf.Pages[beginPage], true);
                    }

                    i++;
                }

                // Salvo il PDF su disco
                pdf.Save(output);
            }
        }

        /// <summary>
        /// Converts one HTML string with the external tool and passes the opened result to action;
        /// the temporary files are deleted once action returns or any step fails.
        /// </summary>
        private void Import(string html, Action<PdfDocument> action)
        {
            // Importo il PDF da una file di appoggio
            var file = Path.GetTempFileName() + ".htm";
            var pdfFile = Path.GetTempFileName() + ".pdf";

            try
            {
                File.AppendAllText(file, html); // Salvo su disco l'html
                CommandExecuter.Execute(WkHtmlPdf, string.Format("\"{0}\" \"{1}\"", file, pdfFile));

                using (var pdf = PdfReader.Open(pdfFile, PdfDocumentOpenMode.Import))
                {
                    action(pdf);
                }
            }
            finally
            {
                // Pulisco i file temporanei, anche i .tmp vuoti creati da GetTempFileName
                File.Delete(pdfFile);
                File.Delete(file);
                File.Delete(Path.ChangeExtension(pdfFile, null));
                File.Delete(Path.ChangeExtension(file, null));
            }
        }

        public void Dispose()
        {
        }
    }
}
