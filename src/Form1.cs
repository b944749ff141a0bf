/*
 * Runs an administrator-only window for bringing a PC online through a cloudflared tunnel and
 * keeping its e-Rapor setup up to date. Each menu button hands an async job to
 * JalankanProsesTerminal, which opens a modal-style console window and gives the job three
 * callbacks: one to log, one to set progress and one to wait for typed input. Jobs that touch the
 * service build command lines and run them one by one through EksekusiCmd, which runs hidden
 * cmd.exe instances and forwards their filtered output to the log. State is shared through the
 * running cloudflared processes and the domain.txt file; CekStatusUI reads both to refresh the
 * status labels after every job.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing.Text;
using System.Net.Http;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Security.Principal;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Configuration;

namespace EraporTunnel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Win32 imports used only by the title-bar drag handler in the constructor: ReleaseCapture
        /// runs first, then SendMessage posts a fixed message to this form's handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// The constructor rebuilds the designer layout into a borderless window with its own title
        /// bar, wires every button, then shows the current tunnel state through CekStatusUI.
        /// </summary>
        public Form1()
        {
            // --- PROTEKSI MUTLAK ---
            if (!IsUserAnAdmin())
            {
                // Whether or not the elevated copy started, this non-admin process exits here, so
                // no later code ever runs without administrator rights; on a refused prompt the
                // user only sees ElevateToAdmin's message box.
                ElevateToAdmin(); Environment.Exit(0);
            }

            // InitializeComponent must run first, because the lines below move, relabel and hook
            // the controls it creates.
            InitializeComponent();
            
            // The title is set before lblJudul is built, since lblJudul copies this.Text once at
            // creation and does not follow later changes.
            this.Text = "Online e-Rapor - dibuat oleh solvano";
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.BackColor = Color.FromArgb(11, 17, 32);
            // Every designer control moves down 40 pixels to leave room for the 40-pixel title
            // panel docked at the top; for example btnUpdateApp moves from Top 198 to 238. The
            // panel is added afterwards, so it is not shifted by this loop.
            foreach (Control c in this.Controls) { c.Top += 40; }
            this.Height += 40;

            // 🔥 FITUR CUSTOM TITLE BAR EKSEKUTIF 🔥
            Panel pnlTitleBar = new Panel { Height = 40, Dock = DockStyle.Top, BackColor = Color.FromArgb(15, 23, 42) };
            Label lblJudul = new Label { Text = this.Text, ForeColor = Color.White, Font = new Font("Segoe UI", 10, FontStyle.Bold), AutoSize = true, Top = 10, Left = 15 };

            // The close button ends the whole process through Environment.Exit rather than closing
            // the form, so no FormClosing logic runs for this window.
            Button btnClose = new Button { Text = "X", Width = 45, Height = 40, Dock = DockStyle.Right, FlatStyle = FlatStyle.Flat, ForeColor = Color.White, Cursor = Cursors.Hand, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Click += (s, e) => Environment.Exit(0);
            btnClose.MouseEnter += (s, e) => { btnClose.BackColor = Color.FromArgb(220, 38, 38); };
            btnClose.MouseLeave += (s, e) => { btnClose.BackColor = Color.Transparent; };

            Button btnMinimize = new Button { Text = "—", Width = 45, Height = 40, Dock = DockStyle.Right, FlatStyle = FlatStyle.Flat, ForeColor = Color.White, Cursor = Cursors.Hand, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            btnMinimize.FlatAppearance.BorderSize = 0;
            btnMinimize.Click += (s, e) => { this.WindowState = FormWindowState.Minimized; };
            btnMinimize.MouseEnter += (s, e) => { btnMinimize.BackColor = Color.FromArgb(51, 65, 85); };
            btnMinimize.MouseLeave += (s, e) => { btnMinimize.BackColor = Color.Transparent; };

            pnlTitleBar.Controls.Add(lblJudul);
            pnlTitleBar.Controls.Add(btnMinimize);
            pnlTitleBar.Controls.Add(btnClose);
            this.Controls.Add(pnlTitleBar);

            // Only a left-button press on the bar or its label starts the drag; mouse capture is
            // released before SendMessage is sent to this form's handle.
            MouseEventHandler dragWindow = (s, e) => {
                if (e.Button == MouseButtons.Left) { ReleaseCapture(); SendMessage(this.Handle, 0x112, 0xf012, 0); }
            };
            pnlTitleBar.MouseDown += dragWindow;
            lblJudul.MouseDown += dragWindow;
            // ---------------------------------------------

            btnInstal64.Text = "[2] Instal Aplikasi Penghubung (64-bit)";
            btnInstal32.Text = "[3] Instal Aplikasi Penghubung (32-bit)";

            // Click handlers are attached here in code rather than in the designer file, so
            // removing these lines leaves the buttons inert.
            btnUpdateApp.Click += btnUpdateApp_Click;
            btnInstal64.Click += btnInstal64_Click;
            btnInstal32.Click += btnInstal32_Click;
            btnConfigAuto.Click += btnConfigAuto_Click;
            btnConfigManual.Click += btnConfigManual_Click;
            btnHapusTunnel.Click += btnHapusTunnel_Click;
            btnDiagnosa.Click += btnDiagnosa_Click;
            lbdomain.Click += lbdomain_Click;

            // The first status check runs in the constructor, so the labels reflect any tunnel
            // that is already running at startup.
            CekStatusUI();
        }

        // --- FUNGSI DETEKSI FOLDER APLIKASI CERDAS ---
        private string DapatkanPathAplikasi()
        {
            // The 64-bit install folder is tried first, then the 32-bit one; if neither file
            // exists, the bare file name is returned and cmd resolves it through the working
            // directory and PATH.
            string path64 = @"C:\Program Files\cloudflared\cloudflared.exe";
            string path32 = @"C:\Program Files (x86)\cloudflared\cloudflared.exe";
            if (File.Exists(path64)) return path64;
            if (File.Exists(path32)) return path32;
            return "cloudflared.exe";
        }

        // --- VALIDASI TOKEN SEBELUM DITERUSKAN KE CMD ---
        private static bool TokenValid(string token)
        {
            // Every service-install path checks the token here before it goes into a cmd line.
            // Only letters, digits and + / = _ - . are allowed, so "abc+/=" passes while "a b" or
            // "x&y" fails, and null or empty input always fails.
            return !string.IsNullOrEmpty(token) && Regex.IsMatch(token, @"^[A-Za-z0-9+/=_\-\.]+$");
        }

        /// <summary>
        /// Decides ONLINE purely by whether any process named cloudflared exists. The literal texts
        /// set here ("ONLINE", "Domain Tidak Diketahui") are compared by lbdomain_Click, so they
        /// must stay in sync.
        /// </summary>
        private void CekStatusUI()
        {
            Process[] p = Process.GetProcessesByName("cloudflared");
            if (p.Length > 0)
            {
                lbstatus.Text = "ONLINE";
                lbstatus.ForeColor = Color.LimeGreen;
                
                // Only btnConfigAuto_Click writes this file and btnHapusTunnel_Click deletes it,
                // so after a manual setup the label falls to the "Domain Tidak Diketahui" branch.
                string domainFile = @"C:\newappraporsd2025\domain.txt";
                if (File.Exists(domainFile))
                {
                    lbdomain.Text = File.ReadAllText(domainFile).Trim();
                    lbdomain.ForeColor = Color.DeepSkyBlue; 
                    lbdomain.Cursor = Cursors.Hand; 
                    // Underlining and the hand cursor mark the label as clickable only in the
                    // branch where lbdomain_Click will open it.
                    lbdomain.Font = new Font(lbdomain.Font.FontFamily, lbdomain.Font.Size, FontStyle.Bold | FontStyle.Underline);
                }
                else 
                { 
                    lbdomain.Text = "Domain Tidak Diketahui"; 
                    lbdomain.ForeColor = Color.Gray; 
                    lbdomain.Cursor = Cursors.Default;
                    lbdomain.Font = new Font(lbdomain.Font.FontFamily, lbdomain.Font.Size, FontStyle.Bold);
                }
            }
            else
            {
                lbstatus.Text = "OFFLINE";
                lbstatus.ForeColor = Color.Red;
                // When offline the domain label shows the machine name, the same value sent as
                // nama_pc to the server API.
                lbdomain.Text = Environment.MachineName;
                lbdomain.ForeColor = Color.Gray;
                lbdomain.Cursor = Cursors.Default;
                lbdomain.Font = new Font(lbdomain.Font.FontFamily, lbdomain.Font.Size, FontStyle.Bold);
            }
        }

        // FUNGSI CLICK DOMAIN 
        private void lbdomain_Click(object sender, EventArgs e)
        {
            // Opens the browser only when the status is online and a real domain was read,
            // matching the exact texts CekStatusUI writes; launch errors are swallowed.
            if (lbstatus.Text == "ONLINE" && lbdomain.Text != "Domain Tidak Diketahui")
            {
                try { Process.Start(new ProcessStartInfo($"https://{lbdomain.Text}") { UseShellExecute = true }); } catch { }
            }
        }

        private bool IsUserAnAdmin()
        {
            // Any failure while querying the Windows identity counts as not admin, which sends the
            // constructor down the elevation path.
            try { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
            catch { return false; }
        }

        private void ElevateToAdmin()
        {
            // Relaunches this same executable with the runas verb through the shell, which brings
            // up the elevation prompt; declining it makes Process.Start throw, and the catch turns
            // that into a message box.
            var psi = new ProcessStartInfo { FileName = Application.ExecutablePath, UseShellExecute = true, Verb = "runas" };
            try { Process.Start(psi); }
            catch { MessageBox.Show("Aplikasi wajib dijalankan sebagai Administrator!", "Akses Ditolak", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        // --- MESIN MODAL TERMINAL ---
        private async Task JalankanProsesTerminal(string judul, Func<Action<string>, Action<int>, Func<Task<string>>, Task> operasi)
        {
            // The main form stays disabled for the whole job and is re-enabled only by the
            // terminal's FormClosing handler, so one job runs at a time.
            this.Enabled = false;
            // The terminal has no control box, so the code closes it only through btnTutup, which
            // becomes visible once the job has finished.
            Form terminal = new Form { Width = 650, Height = 535, FormBorderStyle = FormBorderStyle.FixedDialog, Text = judul, StartPosition = FormStartPosition.CenterScreen, BackColor = Color.FromArgb(11, 17, 32), ControlBox = false, MaximizeBox = false, ShowIcon = false, ShowInTaskbar = false };
            
            TextBox txtConsole = new TextBox { Left = 20, Top = 20, Width = 590, Height = 325, Multiline = true, ReadOnly = true, BackColor = Color.FromArgb(5, 10, 20), ForeColor = Color.LimeGreen, Font = new Font("Consolas", 10, FontStyle.Regular), ScrollBars = ScrollBars.Vertical, BorderStyle = BorderStyle.None };
            
            Panel pnlInput = new Panel { Left = 20, Top = 355, Width = 590, Height = 40, Visible = false };
            TextBox txtInput = new TextBox { Left = 0, Top = 4, Width = 470, Font = new Font("Consolas", 12) };
            Button btnSubmit = new Button { Text = "KIRIM", Left = 480, Top = 2, Width = 110, Height = 32, BackColor = Color.FromArgb(79, 70, 229), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9, FontStyle.Bold) };
            pnlInput.Controls.Add(txtInput); pnlInput.Controls.Add(btnSubmit);

            ProgressBar pBar = new ProgressBar { Left = 20, Top = 405, Width = 590, Height = 10, Style = ProgressBarStyle.Marquee, MarqueeAnimationSpeed = 15 };
            Button btnTutup = new Button { Text = "SELESAI & TUTUP", Left = 250, Top = 430, Width = 150, Height = 40, Visible = false, BackColor = Color.FromArgb(79, 70, 229), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Cursor = Cursors.Hand, Font = new Font("Segoe UI", 9, FontStyle.Bold) };
            
            btnTutup.Click += (s, e) => terminal.Close();
            
            terminal.Controls.Add(txtConsole); terminal.Controls.Add(pnlInput); terminal.Controls.Add(pBar); terminal.Controls.Add(btnTutup);
            terminal.FormClosing += (s, e) => { this.Enabled = true; this.BringToFront(); this.Activate(); };
            terminal.Show(this);

            // The log callback may be called from worker threads, such as the job's Task.Run
            // thread or process output events, so it marshals onto the terminal's UI thread with
            // BeginInvoke. Messages are dropped once the terminal handle is gone.
            Action<string> log = (teks) => {
                if (terminal.IsHandleCreated) terminal.BeginInvoke(new MethodInvoker(() => {
                    txtConsole.AppendText(teks + Environment.NewLine);
                    txtConsole.SelectionStart = txtConsole.Text.Length;
                    txtConsole.ScrollToCaret();
                }));
            };

            // A negative value switches the bar back to marquee, as in prog(-1) after a download;
            // zero and above switch it to continuous and set that value.
            Action<int> setProgress = (val) => {
                if (terminal.IsHandleCreated) terminal.BeginInvoke(new MethodInvoker(() => {
                    if (val < 0) { pBar.Style = ProgressBarStyle.Marquee; } 
                    else { pBar.Style = ProgressBarStyle.Continuous; pBar.Value = val; }
                }));
            };

            // Shows the input row and returns a task that completes with the typed text when KIRIM
            // is clicked or Enter is pressed. The job awaits this from its worker thread while the
            // UI stays responsive.
            Func<Task<string>> askInput = () => {
                var tcs = new TaskCompletionSource<string>();
                terminal.BeginInvoke(new MethodInvoker(() => {
                    pBar.Style = ProgressBarStyle.Continuous; pBar.Value = 0;
                    pnlInput.Visible = true; txtInput.Text = ""; txtInput.Focus();
                    // Both handlers are declared before assignment so submit can detach them;
                    // without that, a later ask() would leave old handlers that call SetResult on
                    // an already completed source, which throws.
                    EventHandler clickHandler = null; KeyEventHandler keyHandler = null;
                    Action submit = () => {
                        string val = txtInput.Text;
                        pnlInput.Visible = false; pBar.Style = ProgressBarStyle.Marquee;
                        btnSubmit.Click -= clickHandler; txtInput.KeyDown -= keyHandler;
                        tcs.SetResult(val);
                    };
                    clickHandler = (s, e) => submit(); 
                    // SuppressKeyPress stops the Enter key from also being processed as a
                    // keystroke by the textbox.
                    keyHandler = (s, e) => { if(e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; submit(); } };
                    btnSubmit.Click += clickHandler; txtInput.KeyDown += keyHandler;
                }));
                return tcs.Task;
            };

            // The job runs on a thread-pool thread, so it must touch UI only through the three
            // callbacks. An exception that escapes it is logged rather than crashing the form.
            try { await Task.Run(async () => { await operasi(log, setProgress, askInput); }); }
            catch (Exception ex) { log("\n[ERROR SISTEM] " + ex.Message); }

            // Whatever the outcome, the bar is shown full and the close button appears, since the
            // job's own messages already state success or failure.
            if (terminal.IsHandleCreated) terminal.BeginInvoke(new MethodInvoker(() => { pBar.Style = ProgressBarStyle.Continuous; pBar.Value = 100; btnTutup.Visible = true; }));
            // This polling loop keeps the caller waiting until the user closes the terminal, so
            // CekStatusUI runs only after the user has read the output.
            while (terminal.Visible) { await Task.Delay(100); }
            
            CekStatusUI();
        }

        // --- FUNGSI CMD STEALTH ---
        private async Task<int> EksekusiCmd(string perintah, Action<string> log)
        {
            // cmd.exe is taken from the System folder by full path instead of being resolved
            // through PATH.
            string sysPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "cmd.exe");
            Process process = new Process();
            process.StartInfo.FileName = sysPath;
            // The whole command is wrapped in one extra pair of quotes; cmd removes that outer
            // pair, so inner quoted paths such as "C:\Program Files\..." reach it intact.
            process.StartInfo.Arguments = $"/c \"{perintah}\"";
            process.StartInfo.CreateNoWindow = true; process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true; process.StartInfo.RedirectStandardError = true;

            // Blank lines and lines containing any of the listed phrases are dropped. These
            // phrases typically come from taskkill or service uninstall when nothing is running or
            // installed. Everything else is logged with a two-space indent.
            Action<string, string> filterLog = (prefix, data) => {
                if (string.IsNullOrWhiteSpace(data)) return;
                string lower = data.ToLower();
                if (lower.Contains("failed 1060") || lower.Contains("failed 1056") || lower.Contains("does not exist") || lower.Contains("not found") || lower.Contains("unable to find") || lower.Contains("already running") || lower.Contains("cannot remove") || lower.Contains("no instances")) return;
                log(prefix + data);
            };

            // stdout and stderr are read asynchronously through events, so neither redirected pipe
            // can fill up and block the child while WaitForExit waits.
            process.OutputDataReceived += (s, ev) => filterLog("  ", ev.Data);
            process.ErrorDataReceived += (s, ev) => filterLog("  ", ev.Data);
            using (process)
            {
                process.Start(); process.BeginOutputReadLine(); process.BeginErrorReadLine();
                // WaitForExit blocks, so it runs on a pool thread. The exit code is read inside
                // the using block, before the process is disposed.
                await Task.Run(() => process.WaitForExit());
                return process.ExitCode;
            }
        }

        // --- LOGIKA UPDATE APP ---
        private async void btnUpdateApp_Click(object sender, EventArgs e)
        {
            // The default App.php location is tried first; if it is missing, the user picks the
            // file, and cancelling the dialog returns before any terminal opens.
            string filePath = @"C:\newappraporsd2025\wwwroot\app\Config\App.php";
            string urlUpdate = ConfigurationManager.AppSettings["ServerApi"] + "/update_app.txt"; 

            if (!File.Exists(filePath))
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = "PHP Files (*.php)|*.php", Title = "Cari App.php" })
                {
                    if (dialog.ShowDialog() == DialogResult.OK) filePath = dialog.FileName; else return;
                }
            }

            await JalankanProsesTerminal("Update Konfigurasi Erapor", async (log, prog, ask) => {
                log("> Memulai Pembaruan Konfigurasi Erapor...");
                log($"> File target: {filePath}");
                try {
                    // The backup sits next to the original and is named App.php_backup_ plus a
                    // 14-digit local timestamp and .php. Overwrite is true, so a rerun within the
                    // same second replaces that backup.
                    string backupPath = filePath + "_backup_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".php";
                    File.Copy(filePath, backupPath, true);
                    log("> Backup file lama berhasil diamankan.");
                    log("> Mengunduh data terbaru dari Server ixretor.example...");
                    using (HttpClient client = new HttpClient()) {
                        // The new content is fully downloaded before WriteAllBytes runs, so a
                        // failed download leaves the original App.php untouched, with the backup
                        // already taken.
                        byte[] apData = await client.GetByteArrayAsync(urlUpdate);
                        File.WriteAllBytes(filePath, apData);
                    }
                    log("\n[SUKSES] Pembaruan konfigurasi berhasil diterapkan pada file Erapor Anda!");
                } catch (Exception ex) { log("\n[GAGAL] " + ex.Message); }
            });
        }

        /// <summary>
        /// Both buttons share one install routine and differ only in the MSI file name appended to
        /// the ServerUnduhan setting and in the label shown in the title.
        /// </summary>
        private async void btnInstal64_Click(object sender, EventArgs e) => await ProsesInstalAplikasi(ConfigurationManager.AppSettings["ServerUnduhan"] + "/cloudflared-windows-amd64.msi", "64-bit");
        private async void btnInstal32_Click(object sender, EventArgs e) => await ProsesInstalAplikasi(ConfigurationManager.AppSettings["ServerUnduhan"] + "/cloudflared-windows-386.msi", "32-bit");

        private async Task ProsesInstalAplikasi(string url, string arsitektur)
        {
            await JalankanProsesTerminal($"Mengunduh & Instalasi Sistem ({arsitektur})", async (log, prog, ask) => {
                try {
                    log("> Mematikan sisa proses lama (jika ada) agar tidak memblokir instalasi...");
                    // Running cloudflared processes are killed and awaited first so they cannot
                    // block the installer; a process that cannot be killed is skipped silently.
                    foreach (var proc in Process.GetProcessesByName("cloudflared")) { try { proc.Kill(); proc.WaitForExit(); } catch { } }

                    log("> Mengontak server penyimpanan aman GitHub (TLS 1.2)...");
                    // ServicePointManager.SecurityProtocol is a process-wide setting, so this also
                    // affects every later HTTP call in the app.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "aplikasi_penghubung.msi");
                    
                    // Any earlier download is deleted so that a leftover file cannot be installed
                    // in place of the new one.
                    if (File.Exists(tempPath)) File.Delete(tempPath);

                    using (HttpClient client = new HttpClient())
                    using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();
                        // ResponseHeadersRead lets the body be streamed in 8192-byte chunks
                        // instead of buffered in memory; Content-Length may be absent, and then no
                        // percentage is shown.
                        long? totalBytes = response.Content.Headers.ContentLength;

                        using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                        using (FileStream fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            bool isMoreToRead = true;
                            long totalRead = 0;
                            int lastPercentage = -1;

                            // prog(0) switches the bar from marquee to continuous before the first
                            // chunk arrives.
                            prog(0);

                            while (isMoreToRead)
                            {
                                int read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                                if (read == 0) { isMoreToRead = false; } 
                                else {
                                    await fileStream.WriteAsync(buffer, 0, read);
                                    totalRead += read;
                                    if (totalBytes.HasValue) {
                                        // Integer percent of bytes read, logged only when it is a
                                        // new multiple of 5. For example, 4,000,000 of 16,000,000
                                        // bytes gives 25 and is logged, while 4,200,000 gives 26
                                        // and is skipped.
                                        int percentage = (int)((totalRead * 100) / totalBytes.Value);
                                        if (percentage != lastPercentage && percentage % 5 == 0) {
                                            lastPercentage = percentage;
                                            log($"> Mengunduh data biner... {percentage}%");
                                            prog(percentage);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The bar goes back to marquee because msiexec reports no progress to this
                    // window.
                    prog(-1); 
                    log("> Mengeksekusi instalasi mode Semi-Terbuka...\n");
                    
                    string sysPathMsi = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msiexec.exe");
                    // The MSI is installed for all users with a passive UI and without a reboot,
                    // through the same hidden cmd path as the service commands.
                    int kodeMsi = await EksekusiCmd($"\"{sysPathMsi}\" /i \"{tempPath}\" /passive /norestart ALLUSERS=1", log);
                    // 3010: terpasang, hanya menunggu restart (/norestart)
                    if (kodeMsi != 0 && kodeMsi != 3010) { log($"\n[GAGAL INSTALASI] Installer berhenti dengan kode {kodeMsi}."); return; }

                    log("\n[SUKSES] Aplikasi Penghubung berhasil diunduh dan dipasang secara permanen ke dalam sistem!");
                }
                catch (Exception ex) { log("\n[GAGAL INSTALASI] " + ex.Message); }
            });
        }

        private async void btnConfigAuto_Click(object sender, EventArgs e)
        {
            // Setup is refused while any cloudflared process runs, which directs the user to
            // remove the tunnel first with menu [6].
            if (Process.GetProcessesByName("cloudflared").Length > 0)
            {
                MessageBox.Show("AKSES DITOLAK: Aplikasi sedang AKTIF dan TERHUBUNG!\n\nSilakan Hapus Tunnel melalui Menu [6] terlebih dahulu sebelum menimpa konfigurasi baru.", "Peringatan Sistem", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            await JalankanProsesTerminal("Konfigurasi Token (Otomatis)", async (log, prog, ask) => {
                log("> Menghubungi Server API (ixretor.example)...");
                try {
                    string urlApi = ConfigurationManager.AppSettings["ServerApi"] + "/tunel/index.php";
                    using (HttpClient client = new HttpClient()) {
                        // The Ticks value gives every request a distinct URL. "EMPTY" is checked
                        // before "TK-", so a full server is reported even if the reply also lists
                        // IDs.
                        string batListHtml = await client.GetStringAsync($"{urlApi}?action=bat_list&t={DateTime.Now.Ticks}");
                        
                        if (batListHtml.Contains("EMPTY")) { log("\n[GAGAL] Semua token di server sudah terpakai / penuh!"); return; }
                        if (!batListHtml.Contains("TK-")) { log("\n[GAGAL] Respons server salah. Cek koneksi internet Anda."); return; }

                        log("\nDAFTAR TOKEN TERSEDIA:");
                        log("----------------------------------------");
                        // The server list may be separated by HTML breaks, commas, semicolons or
                        // any newline style; each non-empty piece is printed on its own line.
                        string[] lines = batListHtml.Split(new[] { "<br>", "<br/>", "<br />", ",", ";", "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var l in lines) { if (!string.IsNullOrWhiteSpace(l)) log($"   > {l.Trim()}"); }
                        log("----------------------------------------");
                        
                        log("\n> Ketik ID TOKEN yang ingin dipakai (contoh: TK-1234) di kotak bawah, lalu klik KIRIM:");
                        string inputId = await ask();
                        // Quotes are stripped and whitespace trimmed, so typing "TK-1234" with
                        // quotes sends TK-1234; an empty result cancels the flow.
                        inputId = inputId.Replace("\"", "").Trim();

                        if (!string.IsNullOrEmpty(inputId))
                        {
                            log($"\n> Memverifikasi Token {inputId} ke server...");
                            string result = await client.GetStringAsync($"{urlApi}?action=get_specific&id={inputId}&t={DateTime.Now.Ticks}");
                            
                            if (result.Contains("SUCCESS"))
                            {
                                // A successful reply is expected as SUCCESS|token|domain, so
                                // "SUCCESS|abc|host" gives realToken abc and domainApi host. A
                                // reply with fewer parts throws an IndexOutOfRangeException, which
                                // the outer catch logs as a connection failure.
                                string[] parts = result.Split('|');
                                string realToken = parts[1].Trim();
                                string domainApi = parts[2].Trim();

                                if (!TokenValid(realToken)) { log("\n[GAGAL] Token dari server tidak valid."); return; }

                                // PENERAPAN SISTEM LAYANAN APLIKASI (SERVICE Mode)
                                log("> Membangun Jalur Layanan Aplikasi (Service Injection)...");
                                
                                string appExePath = DapatkanPathAplikasi();
                                // The executable path is quoted only when it contains a space; the
                                // bare fallback name is used unquoted.
                                string quotedPath = appExePath.Contains(" ") ? $"\"{appExePath}\"" : appExePath;
                                string taskKillPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "taskkill.exe");

                                // The commands run in order: kill, remove any old service, then
                                // install with the new token. The first two may fail when nothing
                                // exists yet, and filterLog hides their usual messages.
                                List<string> cmds = new List<string> {
                                    $"\"{taskKillPath}\" /F /IM cloudflared.exe", 
                                    $"{quotedPath} service uninstall",
                                    $"{quotedPath} service install {realToken}"
                                };

                                int kode = 0;
                                // kode is overwritten on every pass, so only the exit code of the
                                // final service install decides success.
                                foreach (string c in cmds) { kode = await EksekusiCmd(c, log); }
                                if (kode != 0) { log($"\n[GAGAL] Layanan Aplikasi gagal dipasang (kode {kode})."); return; }

                                log("> Mengunci Token di Server API...");
                                // The token is locked on the server only after the local service
                                // is installed. A failed lock throws and is logged, and the
                                // service stays installed.
                                var fcLock = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("id", inputId), new KeyValuePair<string, string>("nama_pc", Environment.MachineName) });
                                (await client.PostAsync($"{urlApi}?action=lock_token", fcLock)).EnsureSuccessStatusCode();

                                // domain.txt is written only on this automatic path; CekStatusUI
                                // and the diagnosis job read it to show the public address.
                                string dirPath = @"C:\newappraporsd2025"; if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
                                // Menyimpan domain yang didapat dari API
                                File.WriteAllText(dirPath + @"\domain.txt", domainApi);

                                log("\n[SUKSES MUTLAK] PC ini berhasil di-online-kan.");
                                log("Silakan akses Erapor Anda melalui tautan: https://" + domainApi);
                            }
                            else { log("\n[GAGAL] Token tidak ditemukan atau sudah dipakai oleh PC lain."); }
                        }
                        else { log("\n[DIBATALKAN] Anda tidak memasukkan ID Token."); }
                    }
                } catch (Exception ex) { log("\n[KONEKSI GAGAL] " + ex.Message); }
            });
        }

        private async void btnConfigManual_Click(object sender, EventArgs e)
        {
            // Same running-process guard as the automatic setup.
            if (Process.GetProcessesByName("cloudflared").Length > 0)
            {
                MessageBox.Show("AKSES DITOLAK: Aplikasi sedang AKTIF dan TERHUBUNG!\n\nSilakan Hapus Tunnel melalui Menu [6] terlebih dahulu sebelum menimpa konfigurasi baru.", "Peringatan Sistem", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            await JalankanProsesTerminal("Konfigurasi Manual", async (log, prog, ask) => {
                log("> Silakan Paste seluruh perintah instalasi dari Dasbor Utama di kotak bawah, lalu klik KIRIM!");
                log("  (Contoh: cloudflared.exe service install eyJh...)\n");
                string rawPaste = await ask();
                // Quotes are removed before splitting, so a pasted command with a quoted
                // executable path still yields the bare token as its last word.
                rawPaste = rawPaste.Replace("\"", "").Trim();

                if (string.IsNullOrEmpty(rawPaste)) { log("\n[DIBATALKAN] Anda tidak memasukkan perintah apapun."); return; }

                log("\n> Memproses perintah instalasi...");
                // The token is taken as the last space-separated word, so "cloudflared.exe service
                // install abc123" gives abc123. A paste of only the token also works, since its
                // single word is the last one.
                string[] parts = rawPaste.Split(' ');
                string extractedToken = parts[parts.Length - 1]; 

                // TokenValid keeps anything other than the allowed characters out of the cmd line
                // built below.
                if (!TokenValid(extractedToken)) { log("\n[GAGAL] Token pada perintah tidak valid."); return; }

                string appExePath = DapatkanPathAplikasi();
                string quotedPath = appExePath.Contains(" ") ? $"\"{appExePath}\"" : appExePath;
                string taskKillPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "taskkill.exe");

                log("> Menanamkan Token Aplikasi ke Jantung Windows...");
                
                List<string> cmds = new List<string> {
                    $"\"{taskKillPath}\" /F /IM cloudflared.exe", 
                    $"{quotedPath} service uninstall",
                    $"{quotedPath} service install {extractedToken}"
                };

                int kode = 0;
                // As in the automatic setup, only the last command's exit code is checked; this
                // path writes no domain.txt.
                foreach (string c in cmds) { kode = await EksekusiCmd(c, log); }
                if (kode != 0) { log($"\n[GAGAL] Layanan Aplikasi gagal dipasang (kode {kode})."); return; }

                log("\n[SUKSES] Konfigurasi Manual berhasil!\nLayanan Aplikasi sekarang sudah berjalan.");
            });
        }

        private async void btnHapusTunnel_Click(object sender, EventArgs e)
        {
            // Cleanup runs even while cloudflared is running, unlike the two setup buttons.
            await JalankanProsesTerminal("Pembersihan Lapis Baja", async (log, prog, ask) => {
                log("> Melepaskan kaitan dari Server API...");
                try {
                    using (HttpClient client = new HttpClient()) {
                        // The server releases the token by machine name, matching the nama_pc sent
                        // when locking. Any failure here is caught so that local cleanup still
                        // runs.
                        var fc = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("nama_pc", Environment.MachineName) });
                        (await client.PostAsync(ConfigurationManager.AppSettings["ServerApi"] + "/tunel/index.php?action=release_token", fc)).EnsureSuccessStatusCode();
                    }
                    log("  Kaitan berhasil dilepaskan.");
                } catch { log("  [WARNING] Gagal menghubungi API, melanjutkan pembersihan lokal..."); }

                string appPath = DapatkanPathAplikasi();
                string quotedPath = appPath.Contains(" ") ? $"\"{appPath}\"" : appPath;
                string taskKillPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "taskkill.exe");

                log("\n> Mengeksekusi penghentian layanan secara paksa...");

                List<string> cmds = new List<string> {
                    $"\"{taskKillPath}\" /F /IM cloudflared.exe", 
                    $"{quotedPath} service uninstall"
                };
                // Exit codes are ignored here because either step may find nothing to stop or
                // uninstall.
                foreach (string c in cmds) { await EksekusiCmd(c, log); }

                log("\n> Membersihkan sisa memori aktif (RAM)...");
                // A second kill pass catches cloudflared processes that survived taskkill or the
                // service uninstall.
                foreach (var p in Process.GetProcessesByName("cloudflared")) { try { p.Kill(); p.WaitForExit(); } catch { } }
                
                string domainFile = @"C:\newappraporsd2025\domain.txt";
                // Deleting domain.txt makes CekStatusUI stop showing the old address once the
                // terminal closes.
                if (File.Exists(domainFile)) File.Delete(domainFile);

                log("\n[SUKSES MUTLAK] Layanan Aplikasi BERHASIL DIHANCURKAN dan dicabut total!");
            });
        }

        private async void btnDiagnosa_Click(object sender, EventArgs e)
        {
            await JalankanProsesTerminal("Diagnosa Sistem Jaringan", async (log, prog, ask) => {
                log("> Memindai aktivitas memori RAM Sistem Operasi...");
                // The 1.5-second delay is only a pause before the check; the result depends solely
                // on the process lookup below.
                await Task.Delay(1500); 
                
                Process[] p = Process.GetProcessesByName("cloudflared");
                if (p.Length > 0) {
                    log("> Ditemukan detak jantung Aplikasi di memori latar belakang!");
                    string domainFile = @"C:\newappraporsd2025\domain.txt"; 
                    // "KOSONG" is shown when the tunnel runs but no domain.txt exists, as after a
                    // manual setup.
                    string savedDomain = File.Exists(domainFile) ? File.ReadAllText(domainFile).Trim() : "KOSONG";
                    log($"\n[STATUS: AMAN (AKTIF)]\nDomain Anda: https://{savedDomain}");
                }
                else {
                    log("\n[STATUS: BERHENTI / TIDAK TERDETEKSI]");
                    log("Tidak ada mesin Aplikasi yang sedang berjalan di komputer ini.");
                    log("Pastikan Anda sudah mengaktifkan Token melalui Menu [4] atau [5].");
                }
            });
        }
    }
}
