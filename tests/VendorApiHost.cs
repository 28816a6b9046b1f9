using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace Vision.Tests
{
    // The machine's part for tests that go online: starts the vendor API replacement (VendorApi/VendorApi.exe beside
    // the tests, serving its data folder) on a free loopback port and points the proxy at it, so that the code's URLs,
    // as written, reach it (https too: the machine trusts the stand-in's certificate). Dispose restores the proxy and
    // stops the server.
    sealed class VendorApiHost : IDisposable
    {
        readonly Process server;
        readonly IWebProxy previousProxy;
        public int Port { get; }

        public VendorApiHost()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VendorApi", "VendorApi.exe");
            server = new Process
            {
                StartInfo = new ProcessStartInfo(exe, "--port 0 --attached")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                }
            };
            var listening = new ManualResetEventSlim();
            int port = 0;
            server.OutputDataReceived += (s, e) =>
            {
                // Data is null once the output stream ends.
                var m = e.Data == null ? null : Regex.Match(e.Data, @"listening on http://127\.0\.0\.1:(\d+)/");
                // The port is written on the output thread. Wait returns only after Set, which
                // comes after the write, so the read below sees the port.
                if (m != null && m.Success) { port = int.Parse(m.Groups[1].Value); listening.Set(); }
            };
            server.Start();
            server.BeginOutputReadLine();
            // The server is stopped here because Dispose never runs for an object whose
            // constructor throws.
            if (!listening.Wait(TimeSpan.FromSeconds(30)))
            {
                Stop();
                throw new InvalidOperationException("VendorApi did not start: " + exe);
            }
            Port = port;
            previousProxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            // Accepts certificates that pass normal checks, and also ones with exactly this
            // subject.
            ServicePointManager.ServerCertificateValidationCallback = (o, cert, chain, errors) => errors == System.Net.Security.SslPolicyErrors.None || cert.Subject == "CN=VendorApi stand-in";
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = previousProxy;
            Stop();
        }

        void Stop()
        {
            // Closing stdin is the first way of stopping the server. If it has not exited within 5
            // s it is killed. Both steps ignore exceptions, since the process may already be gone.
            try { server.StandardInput.Close(); } catch { }
            if (!server.WaitForExit(5000))
                try { server.Kill(); } catch { }
            server.Dispose();
        }
    }
}
