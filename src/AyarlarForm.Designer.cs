using System.Drawing;
using System.Windows.Forms;

namespace ix_printer_dev
{
    partial class AyarlarForm
    {
        private System.ComponentModel.IContainer components = null;

        // UI Controls
        private Label lblBaslik;
        private Panel pnlKart;
        private Label lblAboneKodu;
        private TextBox txtAboneKodu;
        private Label lblDurum;
        private Button btnKoduSil;
        private Panel pnlYaziciKart;
        private ComboBox cmbYazdirmaModu;
        private Label lblYazdirmaModu;
        private Button btnKapat;
        private Button btnTestYazdir;
        private Panel pnlAltCizgi;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AyarlarForm));
            lblBaslik = new Label();
            pnlKart = new Panel();
            btnKoduSil = new Button();
            lblDurum = new Label();
            txtAboneKodu = new TextBox();
            lblAboneKodu = new Label();
            pnlYaziciKart = new Panel();
            cmbYazdirmaModu = new ComboBox();
            lblYazdirmaModu = new Label();
            btnKapat = new Button();
            btnTestYazdir = new Button();
            pnlAltCizgi = new Panel();
            pnlKart.SuspendLayout();
            pnlYaziciKart.SuspendLayout();
            SuspendLayout();

            // lblBaslik
            lblBaslik.Font = new Font("Segoe UI", 20F, FontStyle.Bold);
            lblBaslik.ForeColor = Color.FromArgb(15, 23, 42); // MetinKoyu
            lblBaslik.Location = new Point(0, 35);
            lblBaslik.Name = "lblBaslik";
            lblBaslik.Size = new Size(510, 40);
            lblBaslik.TabIndex = 0;
            lblBaslik.Text = "Ayarlar";
            lblBaslik.TextAlign = ContentAlignment.MiddleCenter;

            // pnlKart
            pnlKart.BackColor = Color.White;
            pnlKart.Controls.Add(btnKoduSil);
            pnlKart.Controls.Add(lblDurum);
            pnlKart.Controls.Add(txtAboneKodu);
            pnlKart.Controls.Add(lblAboneKodu);
            pnlKart.Location = new Point(35, 95);
            pnlKart.Name = "pnlKart";
            pnlKart.Padding = new Padding(30, 25, 30, 25);
            pnlKart.Size = new Size(440, 170);
            pnlKart.TabIndex = 1;

            // btnKoduSil
            btnKoduSil.BackColor = Color.Transparent;
            btnKoduSil.Cursor = Cursors.Hand;
            btnKoduSil.FlatAppearance.BorderSize = 0;
            btnKoduSil.FlatStyle = FlatStyle.Flat;
            btnKoduSil.Font = new Font("Segoe UI", 9F);
            btnKoduSil.ForeColor = Color.FromArgb(239, 68, 68); // KirmiziHata
            btnKoduSil.Location = new Point(170, 120);
            btnKoduSil.Name = "btnKoduSil";
            btnKoduSil.Size = new Size(100, 30);
            btnKoduSil.TabIndex = 3;
            btnKoduSil.Text = "Kodu Sil";
            btnKoduSil.UseVisualStyleBackColor = false;
            btnKoduSil.Visible = false;
            btnKoduSil.Click += btnKoduSil_Click;

            // lblDurum
            lblDurum.Font = new Font("Segoe UI", 9F);
            lblDurum.ForeColor = Color.FromArgb(148, 163, 184);
            lblDurum.Location = new Point(30, 90);
            lblDurum.Name = "lblDurum";
            lblDurum.Size = new Size(380, 20);
            lblDurum.TabIndex = 2;
            lblDurum.TextAlign = ContentAlignment.MiddleCenter;

            // txtAboneKodu
            txtAboneKodu.BackColor = Color.FromArgb(248, 250, 252);
            txtAboneKodu.BorderStyle = BorderStyle.None;
            txtAboneKodu.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            txtAboneKodu.ForeColor = Color.FromArgb(15, 23, 42);
            txtAboneKodu.Location = new Point(30, 50);
            txtAboneKodu.MaxLength = 36;
            txtAboneKodu.Name = "txtAboneKodu";
            txtAboneKodu.ReadOnly = true;
            txtAboneKodu.Size = new Size(380, 32);
            txtAboneKodu.TabIndex = 1;
            txtAboneKodu.TextAlign = HorizontalAlignment.Center;

            // lblAboneKodu
            lblAboneKodu.AutoSize = true;
            lblAboneKodu.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblAboneKodu.ForeColor = Color.FromArgb(148, 163, 184);
            lblAboneKodu.Location = new Point(30, 25);
            lblAboneKodu.Name = "lblAboneKodu";
            lblAboneKodu.Size = new Size(85, 15);
            lblAboneKodu.TabIndex = 0;
            lblAboneKodu.Text = "API KEY";

            // pnlYaziciKart
            pnlYaziciKart.BackColor = Color.White;
            pnlYaziciKart.Controls.Add(cmbYazdirmaModu);
            pnlYaziciKart.Controls.Add(lblYazdirmaModu);
            pnlYaziciKart.Location = new Point(35, 280);
            pnlYaziciKart.Name = "pnlYaziciKart";
            pnlYaziciKart.Padding = new Padding(30, 20, 30, 20);
            pnlYaziciKart.Size = new Size(440, 90);
            pnlYaziciKart.TabIndex = 4;

            // cmbYazdirmaModu
            cmbYazdirmaModu.BackColor = Color.FromArgb(248, 250, 252);
            cmbYazdirmaModu.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbYazdirmaModu.Font = new Font("Segoe UI", 11F);
            cmbYazdirmaModu.ForeColor = Color.FromArgb(15, 23, 42);
            cmbYazdirmaModu.FormattingEnabled = true;
            cmbYazdirmaModu.Location = new Point(30, 45);
            cmbYazdirmaModu.Name = "cmbYazdirmaModu";
            cmbYazdirmaModu.Size = new Size(380, 33);
            cmbYazdirmaModu.TabIndex = 1;
            cmbYazdirmaModu.SelectedIndexChanged += cmbYazdirmaModu_SelectedIndexChanged;

            // lblYazdirmaModu
            lblYazdirmaModu.AutoSize = true;
            lblYazdirmaModu.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblYazdirmaModu.ForeColor = Color.FromArgb(148, 163, 184);
            lblYazdirmaModu.Location = new Point(30, 20);
            lblYazdirmaModu.Name = "lblYazdirmaModu";
            lblYazdirmaModu.Size = new Size(118, 20);
            lblYazdirmaModu.TabIndex = 0;
            lblYazdirmaModu.Text = "YAZDIRMA MODU";

            // btnTestYazdir - Kapat butonunun ÜSTÜNDE - Mavi renk
            btnTestYazdir.BackColor = Color.FromArgb(59, 130, 246); // Mavi
            btnTestYazdir.Cursor = Cursors.Hand;
            btnTestYazdir.FlatAppearance.BorderSize = 0;
            btnTestYazdir.FlatStyle = FlatStyle.Flat;
            btnTestYazdir.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            btnTestYazdir.ForeColor = Color.White;
            btnTestYazdir.Location = new Point(35, 385);
            btnTestYazdir.Name = "btnTestYazdir";
            btnTestYazdir.Size = new Size(440, 40);
            btnTestYazdir.TabIndex = 3;
            btnTestYazdir.Text = "Test Fişi Önizle";
            btnTestYazdir.UseVisualStyleBackColor = false;
            btnTestYazdir.Click += btnTestYazdir_Click;

            // btnKapat - ALTTA
            btnKapat.BackColor = Color.FromArgb(249, 115, 22); // TuruncuAna
            btnKapat.Cursor = Cursors.Hand;
            btnKapat.FlatAppearance.BorderSize = 0;
            btnKapat.FlatStyle = FlatStyle.Flat;
            btnKapat.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            btnKapat.ForeColor = Color.White;
            btnKapat.Location = new Point(35, 435);
            btnKapat.Name = "btnKapat";
            btnKapat.Size = new Size(440, 48);
            btnKapat.TabIndex = 2;
            btnKapat.Text = "Kapat";
            btnKapat.UseVisualStyleBackColor = false;
            btnKapat.Click += btnKapat_Click;

            // pnlAltCizgi
            pnlAltCizgi.BackColor = Color.FromArgb(249, 115, 22);
            pnlAltCizgi.Dock = DockStyle.Bottom;
            pnlAltCizgi.Location = new Point(0, 517);
            pnlAltCizgi.Name = "pnlAltCizgi";
            pnlAltCizgi.Size = new Size(510, 3);
            pnlAltCizgi.TabIndex = 3;

            // AyarlarForm
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(245, 247, 250); // ArkaPlan
            ClientSize = new Size(510, 520);
            Controls.Add(btnKapat);
            Controls.Add(btnTestYazdir);
            Controls.Add(pnlYaziciKart);
            Controls.Add(pnlKart);
            Controls.Add(lblBaslik);
            Controls.Add(pnlAltCizgi);
            Font = new Font("Segoe UI", 9F);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AyarlarForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Ayarlar";
            Load += AyarlarForm_Load;
            pnlKart.ResumeLayout(false);
            pnlKart.PerformLayout();
            pnlYaziciKart.ResumeLayout(false);
            pnlYaziciKart.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
