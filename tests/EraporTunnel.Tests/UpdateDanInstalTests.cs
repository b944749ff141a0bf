/*
 * Checks the update button: App.php is backed up and then replaced with the server's
 * update_app.txt. When the server is down, App.php stays unchanged. Both install buttons must
 * download the installer with progress shown and leave cloudflared.exe on PATH. Installing fails
 * when the server has no installer file or serves something that is not an installer.
 */
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace EraporTunnel.Tests
{
    public class UpdateDanInstalTests : DenganStandIn
    {
        const string AppPhp = @"C:\newappraporsd2025\wwwroot\app\Config\App.php";

        /// <summary>
        /// Backups are looked for in the working directory, under names that begin with the whole
        /// AppPhp string followed by _backup_.
        /// </summary>
        static string[] Backup() => Directory.GetFiles(".").Select(Path.GetFileName).Where(f => f.StartsWith(AppPhp + "_backup_")).ToArray();

        [Fact]
        public void UpdateMembackupAppPhpLaluMenulisTeksServer()
        {
            // Clearing old backups lets Single find exactly the one this run creates.
            foreach (string f in Backup()) File.Delete(f);
            File.WriteAllText(AppPhp, "<?php // lama");
            Jendela.Jalankan(form => Assert.Contains("[SUKSES]", Jendela.Tekan(form, "btnUpdateApp")));

            Assert.Equal("<?php // lama", File.ReadAllText(Backup().Single()));
            Assert.Equal(new WebClient().DownloadString(Server + "/update_app.txt"), File.ReadAllText(AppPhp));
        }

        [Fact]
        public void UpdateGagalTanpaServerDanAppPhpTetap()
        {
            File.WriteAllText(AppPhp, "<?php // lama");
            ServerMati();
            Jendela.Jalankan(form => Assert.Contains("[GAGAL]", Jendela.Tekan(form, "btnUpdateApp")));
            Assert.Equal("<?php // lama", File.ReadAllText(AppPhp));
        }

        [Fact]
        public void Instal64Dan32MengunduhDenganPersenLaluMemasangAplikasi()
        {
            foreach (string tombol in new[] { "btnInstal64", "btnInstal32" })
            {
                // Removing the executable makes each button prove its own install.
                if (Terpasang() != null) File.Delete(Terpasang());
                Jendela.Jalankan(form =>
                {
                    string teks = Jendela.Tekan(form, tombol);
                    Assert.Contains("> Mengunduh data biner... 100%", teks);
                    Assert.Contains("[SUKSES]", teks);
                });
                Assert.NotNull(Terpasang());
            }
        }

        [Fact]
        public void InstalGagalSaatFileTidakAdaDiServerAtauBukanInstaller()
        {
            // A missing file makes the server answer 404 for the installer path. update_app.txt
            // exists but is not an installer.
            foreach (string installer in new[] { "tidak-ada.msi", "../update_app.txt" })
            {
                ServerHidup(installer);
                Jendela.Jalankan(form => Assert.Contains("[GAGAL INSTALASI]", Jendela.Tekan(form, "btnInstal64")));
            }
        }
    }
}
