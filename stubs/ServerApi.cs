// Stand-in for the API server (App.php update, free tokens, token lock and release) and for the
// installer download folder, on 127.0.0.1 for runs and tests here. Written from Form1's calls;
// the tokens are made-up values from token.txt (ID|token|domain), locks live while it runs.
// Usage: mono ServerApi.exe <port> <folder of token.txt and update_app.txt> <installer file>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

class ServerApi
{
    static void Main(string[] args)
    {
        string folder = args[1], installer = args[2];
        var token = File.ReadAllLines(Path.Combine(folder, "token.txt")).Where(l => l.Contains("|")).Select(l => l.Split('|')).ToList();
        var terkunci = new Dictionary<string, string>(); // ID token -> nama_pc
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("Server stand-in siap: http://127.0.0.1:" + args[0]);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            var query = ctx.Request.QueryString;
            var form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
            var bebas = token.Where(t => !terkunci.ContainsKey(t[0])).ToList();
            string path = ctx.Request.Url.AbsolutePath, jawab = null;
            byte[] isi = null;

            if (path == "/update_app.txt") isi = File.ReadAllBytes(Path.Combine(folder, "update_app.txt"));
            else if ((path == "/unduh/cloudflared-windows-amd64.msi" || path == "/unduh/cloudflared-windows-386.msi") && File.Exists(installer)) isi = File.ReadAllBytes(installer);
            else if (path == "/tunel/index.php")
            {
                switch (query["action"])
                {
                    case "bat_list":
                        jawab = bebas.Count == 0 ? "EMPTY" : string.Join("<br>", bebas.Select(t => t[0]));
                        break;
                    case "get_specific":
                        string[] pilih = bebas.FirstOrDefault(t => t[0] == query["id"]);
                        jawab = pilih == null ? "NOT_FOUND" : "SUCCESS|" + pilih[1] + "|" + pilih[2];
                        break;
                    case "lock_token":
                        jawab = bebas.Any(t => t[0] == form["id"]) ? "LOCKED" : "NOT_FOUND";
                        if (jawab == "LOCKED") terkunci[form["id"]] = form["nama_pc"];
                        break;
                    case "release_token":
                        foreach (string id in terkunci.Where(k => k.Value == form["nama_pc"]).Select(k => k.Key).ToList()) terkunci.Remove(id);
                        jawab = "RELEASED";
                        break;
                }
            }
            if (jawab != null) isi = Encoding.UTF8.GetBytes(jawab);

            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + (isi == null ? "404" : jawab ?? isi.Length + " byte"));
            if (isi == null) { ctx.Response.StatusCode = 404; isi = Encoding.UTF8.GetBytes("Not Found"); }
            ctx.Response.ContentLength64 = isi.Length;
            ctx.Response.OutputStream.Write(isi, 0, isi.Length);
            ctx.Response.Close();
        }
    }
}
