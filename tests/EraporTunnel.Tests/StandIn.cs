using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace EraporTunnel.Tests
{
    // Dasar tes yang memakai server stand-in (stubs/ServerApi.cs, dibangun oleh stubs/run.sh):
    // server baru untuk tiap tes; sesudahnya server dan proses tunnel stand-in dihentikan.
    public abstract class DenganStandIn : IDisposable
    {
        /// <summary>
        /// Read from the test assembly's app config. Only its port is used to launch and probe the
        /// server, which always listens on 127.0.0.1.
        /// </summary>
        public static readonly string Server = ConfigurationManager.AppSettings["ServerApi"];
        static readonly string Run = Environment.GetEnvironmentVariable("ERAPOR_STUBS");
        Process server;

        protected DenganStandIn() { ServerHidup("cloudflared.exe"); }

        protected void ServerHidup(string installer)
        {
            ServerMati();
            int port = new Uri(Server).Port;
            // Arguments follow the server's order: port, the parent of the stubs folder as data
            // folder, and the installer file.
            server = Process.Start(new ProcessStartInfo("mono", $"\"{Run}/ServerApi.exe\" {port} \"{Run}/..\" \"{Run}/{installer}\"") { UseShellExecute = false });
            for (int i = 0; ; i++)
            {
                // Returns at the first successful connect. It rethrows after the 101st failure
                // (about 10 s of 100 ms sleeps), or at once if the server process has exited.
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { if (i == 100 || server.HasExited) throw; Thread.Sleep(100); }
            }
        }

        protected void ServerMati()
        {
            if (server != null && !server.HasExited) { server.Kill(); server.WaitForExit(); }
        }

        // cloudflared.exe yang dipasang msiexec.exe stand-in, dicari di PATH seperti oleh cmd.exe
        protected static string Terpasang() => Environment.GetEnvironmentVariable("PATH").Split(':')
            .Select(d => Path.Combine(d, "cloudflared.exe")).FirstOrDefault(File.Exists);

        public void Dispose()
        {
            ServerMati();
            // Kills all cloudflared processes visible to the test, not only ones this test
            // started.
            foreach (var p in Process.GetProcessesByName("cloudflared")) { p.Kill(); p.WaitForExit(); }
        }
    }
}
