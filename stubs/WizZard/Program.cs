// Stand-in for Managed/WizZard.exe, the window that shows the program's start-up log. ApplicationLauncher starts it
// with its standard input redirected and writes each log line as one line of base64 (UTF-8 text); this replacement
// decodes each line and prints it to its standard output (the console it shares with the program) until the input
// closes or the launcher kills it.
using System;
using System.IO;
using System.Text;

namespace WizZard
{
    static class Program
    {
        static int Main()
        {
            var output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Length == 0)
                    continue;
                try
                {
                    output.WriteLine("[WizZard] " + Encoding.UTF8.GetString(Convert.FromBase64String(line.Trim())));
                }
                catch (FormatException)
                {
                    output.WriteLine("[WizZard] (not base64) " + line);
                }
            }
            return 0;
        }
    }
}
