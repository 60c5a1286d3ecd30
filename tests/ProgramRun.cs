/*
 * Launches executables that sit beside the test assembly and gives each argument its own pair of
 * double quotes. Start returns the running Process for tests that watch it live, while Run waits
 * for the exit and keeps the exit code and both output streams. TempFolder makes a new, uniquely
 * named folder under the system temp path for fixtures.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>Starts a built program beside the tests as a user would and collects what it prints.</summary>
    internal class ProgramRun
    {
        public int ExitCode;
        public string Output;
        public string Error;

        public static string Beside(string file)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
        }

        public static Process Start(string exe, params string[] args)
        {
            // The quotes keep a path that has spaces as a single argument.
            var info = new ProcessStartInfo(Beside(exe), string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            return Process.Start(info);
        }

        public static ProgramRun Run(string exe, params string[] args)
        {
            using (var process = Start(exe, args))
            {
                // Standard error is read in the background while standard output is read to its
                // end, so a full error pipe cannot stall the child while this thread waits on
                // output.
                var error = process.StandardError.ReadToEndAsync();
                var run = new ProgramRun { Output = process.StandardOutput.ReadToEnd(), Error = error.Result };
                // Both streams are already drained here, so the wait cannot block on a full pipe,
                // and ExitCode can only be read after the process has ended.
                process.WaitForExit();
                run.ExitCode = process.ExitCode;
                return run;
            }
        }

        public static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
