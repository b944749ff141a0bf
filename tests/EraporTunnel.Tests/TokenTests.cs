using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Xunit;

namespace EraporTunnel.Tests
{
    public class TokenTests : DenganStandIn
    {
        const string DomainTxt = @"C:\newappraporsd2025\domain.txt";

        /// <summary>
        /// A plain GET, so a 404 from the server surfaces as a WebException.
        /// </summary>
        static string Api(string aksi) => new WebClient().DownloadString(Server + "/tunel/index.php?action=" + aksi);

        // argumen tiap proses tunnel stand-in yang berjalan
        static string[] Tunnel() => Process.GetProcessesByName("cloudflared")
            .Select(p => string.Join(" ", File.ReadAllText($"/proc/{p.Id}/cmdline").TrimEnd('\0').Split('\0').Skip(1))).ToArray();

        /// <summary>
        /// Asserts both labels together, because ONLINE pairs with a domain and OFFLINE with the
        /// machine name.
        /// </summary>
        static void Status(Form1 form, string status, string domain)
        {
            Assert.Equal(status, Jendela.Cari<Label>(form, "lbstatus").Text);
            Assert.Equal(domain, Jendela.Cari<Label>(form, "lbdomain").Text);
        }

        static void PastikanTerpasang(Form1 form) { if (Terpasang() == null) Jendela.Tekan(form, "btnInstal64"); }

        [Fact]
        public void TokenOtomatisMenyalakanTunnelLaluHapusMematikannya()
        {
            // Fetched before the form locks the token, because get_specific searches only unlocked
            // tokens. After Split, [1] is the token and [2] the domain.
            string[] token = Api("get_specific&id=TK-1002").Split('|'); // SUCCESS|token|domain
            Jendela.Jalankan(form =>
            {
                PastikanTerpasang(form);
                string teks = Jendela.Tekan(form, "btnConfigAuto", "TK-1002");
                // Newlines are normalised to CRLF so the check does not depend on
                // Environment.NewLine. The list shows all three free IDs in file order.
                Assert.Contains("   > TK-1001\r\n   > TK-1002\r\n   > TK-1003", teks.Replace(Environment.NewLine, "\r\n"));
                Assert.Contains("[SUKSES MUTLAK]", teks);
                Assert.Contains("https://" + token[2], teks);
                // Exactly one tunnel process must run, carrying the token from the server.
                Assert.Equal(new[] { "tunnel run --token " + token[1] }, Tunnel());
                // A locked token drops out of bat_list, which lists only unlocked IDs.
                Assert.DoesNotContain("TK-1002", Api("bat_list"));
                Assert.Equal(token[2], File.ReadAllText(DomainTxt));
                Status(form, "ONLINE", token[2]);

                teks = Jendela.Tekan(form, "btnDiagnosa");
                Assert.Contains("[STATUS: AMAN (AKTIF)]\r\nDomain Anda: https://" + token[2], teks.Replace(Environment.NewLine, "\r\n"));

                teks = Jendela.Tekan(form, "btnHapusTunnel");
                Assert.Contains("Kaitan berhasil dilepaskan.", teks);
                Assert.Contains("[SUKSES MUTLAK]", teks);
                Assert.Empty(Tunnel());
                // Deleting releases every lock held under this PC's name, so the ID is listed as
                // free again.
                Assert.Contains("TK-1002", Api("bat_list"));
                Assert.False(File.Exists(DomainTxt));
                Status(form, "OFFLINE", Environment.MachineName);

                Assert.Contains("[STATUS: BERHENTI / TIDAK TERDETEKSI]", Jendela.Tekan(form, "btnDiagnosa"));
            });
        }

        [Fact]
        public void TokenOtomatisMenolakIdAsingIdKosongTanpaAplikasiDanServerPenuh()
        {
            // Removing domain.txt first means the later File.Exists check reflects this run, not a
            // leftover from another test.
            File.Delete(DomainTxt);
            Jendela.Jalankan(form =>
            {
                PastikanTerpasang(form);
                Assert.Contains("[GAGAL] Token tidak ditemukan", Jendela.Tekan(form, "btnConfigAuto", "TK-9999"));
                Assert.Contains("[DIBATALKAN]", Jendela.Tekan(form, "btnConfigAuto", ""));

                // Without the installed executable the service install fails. The token must then
                // stay unlocked and no domain file may be written.
                File.Delete(Terpasang());
                Assert.Contains("[GAGAL] Layanan Aplikasi gagal dipasang", Jendela.Tekan(form, "btnConfigAuto", "TK-1002"));
                Assert.Contains("TK-1002", Api("bat_list"));
                Assert.False(File.Exists(DomainTxt));

                // Locks every token under another PC name so bat_list answers EMPTY. No answers
                // are passed to Tekan because no ID prompt is expected. Locks live only in this
                // test's server process.
                foreach (string id in new[] { "TK-1001", "TK-1002", "TK-1003" })
                    new WebClient().UploadValues(Server + "/tunel/index.php?action=lock_token", new NameValueCollection { { "id", id }, { "nama_pc", "PC-LAIN" } });
                Assert.Contains("[GAGAL] Semua token di server sudah terpakai", Jendela.Tekan(form, "btnConfigAuto"));

                Assert.Empty(Tunnel());
                Status(form, "OFFLINE", Environment.MachineName);
            });
        }

        [Fact]
        public void PerintahManualMenyalakanTunnel()
        {
            File.Delete(DomainTxt);
            Jendela.Jalankan(form =>
            {
                PastikanTerpasang(form);
                // The token is the last word of the pasted command.
                string teks = Jendela.Tekan(form, "btnConfigManual", "cloudflared.exe service install eyJtYW51YWwiOiIxIn0=");
                Assert.Contains("[SUKSES] Konfigurasi Manual berhasil!", teks);
                Assert.Equal(new[] { "tunnel run --token eyJtYW51YWwiOiIxIn0=" }, Tunnel());
                // Manual setup gives no domain, so the label shows the fallback text.
                Status(form, "ONLINE", "Domain Tidak Diketahui");
            });
        }

        [Fact]
        public void PerintahManualMenolakTempelanKosongTokenTidakValidDanTanpaAplikasi()
        {
            Jendela.Jalankan(form =>
            {
                PastikanTerpasang(form);
                // A whitespace-only paste counts as empty and cancels.
                Assert.Contains("[DIBATALKAN]", Jendela.Tekan(form, "btnConfigManual", " "));
                // Expects a pasted token containing '&' to be rejected.
                Assert.Contains("[GAGAL] Token pada perintah tidak valid.", Jendela.Tekan(form, "btnConfigManual", "cloudflared.exe service install eyJh&del"));
                File.Delete(Terpasang());
                Assert.Contains("[GAGAL] Layanan Aplikasi gagal dipasang", Jendela.Tekan(form, "btnConfigManual", "cloudflared.exe service install eyJtYW51YWwiOiIxIn0="));
                Assert.Empty(Tunnel());
            });
        }

        [Fact]
        public void HapusTanpaServerTetapMembersihkanLokal()
        {
            Jendela.Jalankan(form =>
            {
                PastikanTerpasang(form);
                Jendela.Tekan(form, "btnConfigManual", "cloudflared.exe service install eyJtYW51YWwiOiIxIn0=");
                File.WriteAllText(DomainTxt, "sdn1.erapor-contoh.example");
                // Stopping the server makes the release call fail, while the process, domain.txt
                // and labels must still be cleaned up locally.
                ServerMati();

                string teks = Jendela.Tekan(form, "btnHapusTunnel");
                Assert.Contains("[WARNING] Gagal menghubungi API", teks);
                Assert.Contains("[SUKSES MUTLAK]", teks);
                Assert.Empty(Tunnel());
                Assert.False(File.Exists(DomainTxt));
                Status(form, "OFFLINE", Environment.MachineName);
            });
        }
    }
}
