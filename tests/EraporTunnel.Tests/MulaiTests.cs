/*
 * Checks that a freshly shown Form1, with no tunnel process running, reports OFFLINE and shows the
 * machine name as its domain.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace EraporTunnel.Tests
{
    public class MulaiTests
    {
        [Fact]
        public void JendelaUtamaOfflineDenganNamaPcSaatTunnelTidakBerjalan()
        {
            Jendela.Jalankan(form =>
            {
                Assert.Equal("OFFLINE", Jendela.Cari<Label>(form, "lbstatus").Text);
                Assert.Equal(Environment.MachineName, Jendela.Cari<Label>(form, "lbdomain").Text);
            });
        }
    }
}
