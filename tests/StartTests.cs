using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Vision.Tests
{
    /// <summary>
    /// The start: the start command, `mono Player.exe ARGS` in the working folder (the tests' output folder, which
    /// holds Managed/ and Player.exe), runs ApplicationLauncher; the tests read its output and exit code.
    /// </summary>
    public class StartTests
    {
        const string HomePageLoaded = "[Player] scene 1 (HomePage) loaded";

        /// <summary>
        /// Runs the Player; onLine sees each output line and may answer on the Player's standard input (the window's
        /// events). The Player is ended (exit code null) once `done` holds for the output so far, or after `seconds`.
        /// </summary>
        internal static (int? exitCode, string output) RunPlayer(string args, Func<string, string> onLine = null, Func<string, bool> done = null, int seconds = 90)
        {
            // Run in the tests' output folder, so Player.exe finds Managed/ there.
            var psi = new ProcessStartInfo("mono", "Player.exe " + args)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            var output = new StringBuilder();
            using (var p = new Process { StartInfo = psi })
            {
                // Standard output and standard error share one handler, so the log holds both.
                // Answers are written as soon as their line arrives.
                DataReceivedEventHandler read = (s, e) =>
                {
                    if (e.Data == null) return;
                    // Handlers run on reader threads while the loop below reads the same builder,
                    // so both lock it.
                    lock (output) output.AppendLine(e.Data);
                    var answer = onLine?.Invoke(e.Data);
                    if (answer != null) p.StandardInput.WriteLine(answer);
                };
                p.OutputDataReceived += read;
                p.ErrorDataReceived += read;
                p.Start();
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                var stopwatch = Stopwatch.StartNew();
                bool exited;
                // Checks done and the time limit every 100 ms.
                while (!(exited = p.WaitForExit(100)))
                {
                    string sofar;
                    lock (output) sofar = output.ToString();
                    if (stopwatch.Elapsed.TotalSeconds > seconds || (done != null && done(sofar))) break;
                }
                if (!exited) p.Kill();
                // WaitForExit() with no timeout also waits for the redirected streams to drain, so
                // the returned output is complete.
                p.WaitForExit();
                lock (output) return (exited ? p.ExitCode : (int?)null, output.ToString());
            }
        }

        [Fact]
        public void StartRunsToTheHomePage()
        {
            var (_, log) = RunPlayer("mode=high", done: all => all.Contains(HomePageLoaded) && all.Contains("欢迎使用魅演3D"));

            Assert.Contains("[WizZard] Ready to startup..", log);
            Assert.Contains("欢迎使用魅演3D", log);
            // Lines made only of a positive number, '#' and a number.
            Assert.Matches(@"(?m)^[1-9]\d*#[0-9]+$", log); // the font picker's Chinese and other fonts, from the fonts registered
            int loading = log.IndexOf("[Player] scene 4 (Loading) loaded"), home = log.IndexOf(HomePageLoaded);
            // The Loading scene must come before the home page.
            Assert.True(loading > 0 && home > loading, log);
        }

        [Fact]
        public void WrongCommandLineQuits()
        {
            var (noMode, log) = RunPlayer("");
            Assert.True(noMode.HasValue, log);
            // Only the low byte is compared, since the platform reports 8-bit exit codes: -22 as a
            // byte is 234.
            Assert.Equal(unchecked((byte)-22), (byte)noMode.Value);
            Assert.Contains("Proxy program quality not found rule-compliant parameters", log);

            var (fast, log2) = RunPlayer("mode=fast");
            Assert.True(fast.HasValue, log2);
            Assert.Equal(unchecked((byte)-23), (byte)fast.Value);
            Assert.Contains("not an rule-compliant parameters:fast", log2);
        }

        [Fact]
        public void QuitFromTheHomePageAsks()
        {
            var (code, log) = RunPlayer("mode=high", line => line.Contains(HomePageLoaded) ? "close" : null);

            Assert.Equal(0, code);
            Assert.Contains("是否退出程序", log);
            Assert.Contains("QUIT APP", log);
            // The question must come after the home page, not during the start.
            Assert.True(log.IndexOf("是否退出程序") > log.IndexOf(HomePageLoaded), log);
        }
    }
}
