/*
 * Every Form1 test runs on one background STA thread that takes queued jobs one at a time.
 * Jalankan queues a job that creates, shows and disposes a form around the test body. It blocks
 * the caller until that job ends, then rethrows any exception on the test thread. Tunggu polls a
 * condition while pumping window messages. Tekan uses Tunggu to drive the terminal window that a
 * button opens.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EraporTunnel.Tests
{
    // Menjalankan Form1 seperti Main: di satu thread STA (Mono menerima satu thread jendela saja
    // dalam satu proses), dengan pesan jendela yang dipompa.
    static class Jendela
    {
        /// <summary>
        /// The queue is unbounded, and jobs run strictly in the order they were added, so two tests
        /// never touch a form at the same time.
        /// </summary>
        static readonly BlockingCollection<Action> antrean = new BlockingCollection<Action>();

        static Jendela()
        {
            // GetConsumingEnumerable blocks while the queue is empty, and nothing completes it, so
            // the loop lives for the whole process. IsBackground lets the process exit anyway.
            var thread = new Thread(() => { foreach (Action kerja in antrean.GetConsumingEnumerable()) kerja(); }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Jalankan(Action<Form1> isi)
        {
            // ExceptionDispatchInfo keeps the original stack trace when the failure is rethrown on
            // the calling thread.
            ExceptionDispatchInfo galat = null;
            using (var selesai = new ManualResetEventSlim())
            {
                antrean.Add(() =>
                {
                    // DoEvents after Show processes the messages that showing the form queued
                    // before the test body inspects it.
                    try { using (var form = new Form1()) { form.Show(); Application.DoEvents(); isi(form); } }
                    catch (Exception ex) { galat = ExceptionDispatchInfo.Capture(ex); }
                    finally { selesai.Set(); }
                });
                // Wait has no timeout. finally sets the event, so the caller wakes whether the
                // body succeeded or threw.
                selesai.Wait();
            }
            galat?.Throw();
        }

        /// <summary>
        /// The search is recursive through child controls, and Single throws when no control or
        /// more than one control has that name.
        /// </summary>
        public static T Cari<T>(Control induk, string nama) where T : Control => (T)induk.Controls.Find(nama, true).Single();

        /// <summary>
        /// The deadline is checked only after the condition fails, so a condition that becomes true
        /// late still returns true. With detik 0.3 and a condition that is always false, it pumps
        /// messages for about 0.3 s and returns false.
        /// </summary>
        public static bool Tunggu(Func<bool> syarat, double detik = 30)
        {
            var batas = DateTime.Now.AddSeconds(detik);
            while (!syarat()) { if (DateTime.Now > batas) return false; Application.DoEvents(); Thread.Sleep(10); }
            return true;
        }

        // Menekan tombol menu, mengisi kotak input dengan jawaban (satu tiap permintaan), menunggu
        // SELESAI & TUTUP, menekannya, lalu mengembalikan isi terminal.
        public static string Tekan(Form1 form, string tombol, params string[] jawaban)
        {
            Cari<Button>(form, tombol).PerformClick();
            // Assumes the click opened exactly one owned window, the terminal.
            Form terminal = form.OwnedForms.Single();
            var konsol = terminal.Controls.OfType<TextBox>().Single();
            var input = terminal.Controls.OfType<Panel>().Single();
            var tutup = terminal.Controls.OfType<Button>().Single(b => b.Text == "SELESAI & TUTUP");
            int dijawab = 0;
            Assert.True(Tunggu(() =>
            {
                // At most one answer is typed per poll, and only while the input panel is visible.
                // Prompts beyond the supplied answers stay unanswered, and the later Assert.Equal
                // fails if fewer prompts appeared than answers.
                if (input.Visible && dijawab < jawaban.Length)
                {
                    input.Controls.OfType<TextBox>().Single().Text = jawaban[dijawab++];
                    input.Controls.OfType<Button>().Single().PerformClick();
                }
                return tutup.Visible;
            }, 120), "Terminal tidak selesai:\n" + konsol.Text);
            Assert.Equal(jawaban.Length, dijawab);
            string teks = konsol.Text;
            tutup.PerformClick();
            // The form is disabled while the terminal is open, so this waits for it to be
            // re-enabled with no owned windows left.
            Assert.True(Tunggu(() => form.Enabled && form.OwnedForms.Length == 0));
            Tunggu(() => false, 0.3); // CekStatusUI berjalan setelah terminal tertutup
            return teks;
        }
    }
}
