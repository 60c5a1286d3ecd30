/*
 * Runs an external program with the given argument string in a hidden window, blocks until it
 * exits and returns its exit code; PdfSaver uses it to start the HTML-to-PDF converter once per
 * document.
 */
using System.Diagnostics;

namespace XmlToHtmlReader
{
    internal static class CommandExecuter
    {
        /// <summary>
        ///     Execute the command Synchronously.
        /// </summary>
        /// <param name="cmd">Command to be executed.</param>
        /// <param name="arguments">Parameters for the command.</param>
        public static int Execute(string cmd, string arguments)
        {
            using (var proc = new Process())
            {
                var startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = cmd;
                // The argument string is passed as one piece, so callers must quote any path that
                // may contain spaces, as PdfSaver does.
                startInfo.Arguments = arguments;

                proc.StartInfo = startInfo;

                proc.Start();
                // Waits with no time limit; ExitCode can only be read once the process has exited.
                proc.WaitForExit();

                return proc.ExitCode;
            }
        }
    }
}
