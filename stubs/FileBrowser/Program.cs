// Stand-in for Managed/FileBrowser.exe, the open/save file dialog that FileBrowser (Scripts/Vision.Lib) starts as
//   FileBrowser.exe PORT MULTISELECT "FILTER" DIALOG      (DIALOG: 0 open file, 1 save file, 2 open folder)
// and whose answer it waits for on 127.0.0.1:PORT (UDP, UTF-8): the chosen path (several joined by '|'), or "cancel".
// There is no window: the user's choice is the environment variable FILEBROWSER_ANSWER (set by the host, e.g. the
// Player's "file PATH" line, or by a test), else one line of standard input; none or an empty one is "cancel".
using System;
using System.Net.Sockets;
using System.Text;

namespace FileBrowser
{
    static class Program
    {
        static readonly string[] Dialogs = { "open file", "save file", "open folder" };

        static int Main(string[] args)
        {
            int port = int.Parse(args[0]);
            int dialog = args.Length > 3 ? int.Parse(args[3]) : 0;
            Console.WriteLine($"[FileBrowser] {Dialogs[dialog]} ({(args.Length > 2 ? args[2] : "")})");
            string answer = Environment.GetEnvironmentVariable("FILEBROWSER_ANSWER") ?? Console.In.ReadLine();
            if (string.IsNullOrEmpty(answer))
                answer = "cancel";
            Console.WriteLine("[FileBrowser] -> " + answer);
            var data = Encoding.UTF8.GetBytes(answer);
            using (var udp = new UdpClient())
                udp.Send(data, data.Length, "127.0.0.1", port);
            return 0;
        }
    }
}
