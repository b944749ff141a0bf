using System.Drawing;
using System.Windows.Forms;

namespace EraporTunnel
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnUpdateApp;
        private System.Windows.Forms.Button btnInstal64;
        private System.Windows.Forms.Button btnInstal32;
        private System.Windows.Forms.Button btnConfigAuto;
        private System.Windows.Forms.Button btnConfigManual;
        private System.Windows.Forms.Button btnHapusTunnel;
        private System.Windows.Forms.Button btnDiagnosa;
        private System.Windows.Forms.Label lbdomain;
        private System.Windows.Forms.Label lbstatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) { this.components.Dispose(); }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label1 = new System.Windows.Forms.Label();
            this.btnUpdateApp = new System.Windows.Forms.Button();
            this.btnInstal64 = new System.Windows.Forms.Button();
            this.btnInstal32 = new System.Windows.Forms.Button();
            this.btnConfigAuto = new System.Windows.Forms.Button();
            this.btnConfigManual = new System.Windows.Forms.Button();
            this.btnHapusTunnel = new System.Windows.Forms.Button();
            this.btnDiagnosa = new System.Windows.Forms.Button();
            this.lbdomain = new System.Windows.Forms.Label();
            this.lbstatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            
            // 1. Label1
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Roboto", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Snow;
            this.label1.Location = new System.Drawing.Point(174, 2); 
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 29);
            this.label1.TabIndex = 0;

            // 2. Tombol Update Erapor
            this.btnUpdateApp.BackColor = System.Drawing.Color.FromArgb(79, 70, 229);
            this.btnUpdateApp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnUpdateApp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnUpdateApp.Font = new System.Drawing.Font("Roboto", 11F, System.Drawing.FontStyle.Bold);
            this.btnUpdateApp.ForeColor = System.Drawing.Color.White;
            this.btnUpdateApp.Location = new System.Drawing.Point(24, 198); 
            this.btnUpdateApp.Name = "btnUpdateApp";
            this.btnUpdateApp.Size = new System.Drawing.Size(562, 53);
            this.btnUpdateApp.TabIndex = 1;
            this.btnUpdateApp.Text = "[1] Update Konfigurasi App Erapor";
            this.btnUpdateApp.UseVisualStyleBackColor = false;

            // 3. Tombol Instal 64-bit
            this.btnInstal64.BackColor = System.Drawing.Color.FromArgb(79, 70, 229);
            this.btnInstal64.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnInstal64.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnInstal64.Font = new System.Drawing.Font("Roboto", 11F, System.Drawing.FontStyle.Bold);
            this.btnInstal64.ForeColor = System.Drawing.Color.White;
            this.btnInstal64.Location = new System.Drawing.Point(24, 262); 
            this.btnInstal64.Name = "btnInstal64";
            this.btnInstal64.Size = new System.Drawing.Size(562, 53);
            this.btnInstal64.TabIndex = 2;
            this.btnInstal64.Text = "[2] Instal Aplikasi Cloudflare (64-bit)";
            this.btnInstal64.UseVisualStyleBackColor = false;

            // 4. Tombol Instal 32-bit
            this.btnInstal32.BackColor = System.Drawing.Color.FromArgb(79, 70, 229);
            this.btnInstal32.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnInstal32.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnInstal32.Font = new System.Drawing.Font("Roboto", 11F, System.Drawing.FontStyle.Bold);
            this.btnInstal32.ForeColor = System.Drawing.Color.White;
            this.btnInstal32.Location = new System.Drawing.Point(24, 326); 
            this.btnInstal32.Name = "btnInstal32";
            this.btnInstal32.Size = new System.Drawing.Size(562, 53);
            this.btnInstal32.TabIndex = 3;
            this.btnInstal32.Text = "[3] Instal Aplikasi Cloudflare (32-bit)";
            this.btnInstal32.UseVisualStyleBackColor = false;

            // 5. Tombol Konfig Otomatis
            this.btnConfigAuto.BackColor = System.Drawing.Color.FromArgb(79, 70, 229);
            this.btnConfigAuto.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnConfigAuto.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConfigAuto.Font = new System.Drawing.Font("Roboto", 11F, System.Drawing.FontStyle.Bold);
            this.btnConfigAuto.ForeColor = System.Drawing.Color.White;
            this.btnConfigAuto.Location = new System.Drawing.Point(24, 390); 
            this.btnConfigAuto.Name = "btnConfigAuto";
            this.btnConfigAuto.Size = new System.Drawing.Size(562, 53);
            this.btnConfigAuto.TabIndex = 4;
            this.btnConfigAuto.Text = "[4] Konfigurasi Token (Otomatis dari Server API)";
            this.btnConfigAuto.UseVisualStyleBackColor = false;

            // 6. Tombol Konfig Manual
            this.btnConfigManual.BackColor = System.Drawing.Color.FromArgb(79, 70, 229);
            this.btnConfigManual.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnConfigManual.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConfigManual.Font = new System.Drawing.Font("Roboto", 11F, System.Drawing.FontStyle.Bold);
            this.btnConfigManual.ForeColor = System.Drawing.Color.White;
            this.btnConfigManual.Location = new System.Drawing.Point(24, 454); 
            this.btnConfigManual.Name = "btnConfigManual";
            this.btnConfigManual.Size = new System.Drawing.Size(562, 53);
            this.btnConfigManual.TabIndex = 5;
            this.btnConfigManual.Text = "[5] Konfigurasi Token (Manual Paste Perintah)";
            this.btnConfigManual.UseVisualStyleBackColor = false;

            // 7. Tombol Uninstall
            this.btnHapusTunnel.BackColor = System.Drawing.Color.FromArgb(79, 70, 229);
            this.btnHapusTunnel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHapusTunnel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHapusTunnel.Font = new System.Drawing.Font("Roboto", 11F, System.Drawing.FontStyle.Bold);
            this.btnHapusTunnel.ForeColor = System.Drawing.Color.White;
            this.btnHapusTunnel.Location = new System.Drawing.Point(24, 518); 
            this.btnHapusTunnel.Name = "btnHapusTunnel";
            this.btnHapusTunnel.Size = new System.Drawing.Size(562, 53);
            this.btnHapusTunnel.TabIndex = 6;
            this.btnHapusTunnel.Text = "[6] Hapus / Uninstal Tunnel Lama";
            this.btnHapusTunnel.UseVisualStyleBackColor = false;

            // 8. Tombol Diagnosa
            this.btnDiagnosa.BackColor = System.Drawing.Color.FromArgb(79, 70, 229);
            this.btnDiagnosa.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDiagnosa.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDiagnosa.Font = new System.Drawing.Font("Roboto", 11F, System.Drawing.FontStyle.Bold);
            this.btnDiagnosa.ForeColor = System.Drawing.Color.White;
            this.btnDiagnosa.Location = new System.Drawing.Point(24, 582); 
            this.btnDiagnosa.Name = "btnDiagnosa";
            this.btnDiagnosa.Size = new System.Drawing.Size(562, 53);
            this.btnDiagnosa.TabIndex = 7;
            this.btnDiagnosa.Text = "[7] Cek Status Koneksi ";
            this.btnDiagnosa.UseVisualStyleBackColor = false;

            // 9. Label Domain
            this.lbdomain.AutoSize = true;
            this.lbdomain.Font = new System.Drawing.Font("Roboto", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbdomain.ForeColor = System.Drawing.Color.Snow;
            this.lbdomain.Location = new System.Drawing.Point(24, 69); 
            this.lbdomain.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lbdomain.Name = "lbdomain";
            this.lbdomain.Size = new System.Drawing.Size(71, 24);
            this.lbdomain.TabIndex = 0;
            this.lbdomain.Text = "MY PC";

            // 10. Label Status
            this.lbstatus.AutoSize = true;
            this.lbstatus.Font = new System.Drawing.Font("Roboto", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbstatus.ForeColor = System.Drawing.Color.Red;
            this.lbstatus.Location = new System.Drawing.Point(24, 111); 
            this.lbstatus.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lbstatus.Name = "lbstatus";
            this.lbstatus.Size = new System.Drawing.Size(88, 24);
            this.lbstatus.TabIndex = 0;
            this.lbstatus.Text = "OFFLINE";

            // Form Setup
            this.AutoScaleDimensions = new System.Drawing.SizeF(16F, 34F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(11, 17, 32);
            this.ClientSize = new System.Drawing.Size(609, 694);
            this.Controls.Add(this.btnDiagnosa);
            this.Controls.Add(this.btnHapusTunnel);
            this.Controls.Add(this.btnConfigManual);
            this.Controls.Add(this.btnConfigAuto);
            this.Controls.Add(this.btnInstal32);
            this.Controls.Add(this.btnInstal64);
            this.Controls.Add(this.btnUpdateApp);
            this.Controls.Add(this.lbstatus);
            this.Controls.Add(this.lbdomain);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Roboto", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.MaximumSize = new System.Drawing.Size(631, 750);
            this.MinimumSize = new System.Drawing.Size(631, 750);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Manajemen Online Erapor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
