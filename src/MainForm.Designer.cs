using System.Drawing;
using System.Windows.Forms;

namespace ix_printer_dev
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        // UI Controls
        private Label lblBaslik;
        private ListBox lstIslemler;
        private ProgressBar prgGuncelleme;
        private Timer tmrKuyruk;
        private Button btnAyarlar;
        private Button btnOnizleme;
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
            components = new System.ComponentModel.Container();
            lblBaslik = new Label();
            lstIslemler = new ListBox();
            prgGuncelleme = new ProgressBar();
            tmrKuyruk = new Timer(components);
            btnAyarlar = new Button();
            btnOnizleme = new Button();
            pnlAltCizgi = new Panel();
            SuspendLayout();

            // lblBaslik
            lblBaslik.Font = new Font("Segoe UI", 20F, FontStyle.Bold);
            lblBaslik.ForeColor = Color.FromArgb(15, 23, 42); // MetinKoyu
            lblBaslik.Location = new Point(0, 25);
            lblBaslik.Name = "lblBaslik";
            lblBaslik.Size = new Size(510, 40);
            lblBaslik.TabIndex = 0;
            lblBaslik.Text = "Yazıcı Servisi";
            lblBaslik.TextAlign = ContentAlignment.MiddleCenter;

            // lstIslemler
            lstIslemler.BackColor = Color.White;
            lstIslemler.BorderStyle = BorderStyle.FixedSingle;
            lstIslemler.Font = new Font("Segoe UI", 9F);
            lstIslemler.ForeColor = Color.FromArgb(71, 85, 105); // MetinOrta
            lstIslemler.HorizontalScrollbar = true;
            lstIslemler.IntegralHeight = false;
            lstIslemler.Location = new Point(35, 80);
            lstIslemler.Name = "lstIslemler";
            lstIslemler.Size = new Size(440, 285);
            lstIslemler.TabIndex = 1;

            // prgGuncelleme - yalnızca güncelleme indirilirken görünür
            prgGuncelleme.Location = new Point(35, 372);
            prgGuncelleme.Name = "prgGuncelleme";
            prgGuncelleme.Size = new Size(440, 18);
            prgGuncelleme.TabIndex = 5;
            prgGuncelleme.Visible = false;

            // tmrKuyruk - kuyruk her 5 saniyede bir yoklanır
            tmrKuyruk.Interval = 5000;
            tmrKuyruk.Tick += tmrKuyruk_Tick;

            // btnOnizleme
            btnOnizleme.BackColor = Color.FromArgb(59, 130, 246); // Mavi
            btnOnizleme.Cursor = Cursors.Hand;
            btnOnizleme.FlatAppearance.BorderSize = 0;
            btnOnizleme.FlatStyle = FlatStyle.Flat;
            btnOnizleme.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            btnOnizleme.ForeColor = Color.White;
            btnOnizleme.Location = new Point(35, 400);
            btnOnizleme.Name = "btnOnizleme";
            btnOnizleme.Size = new Size(440, 40);
            btnOnizleme.TabIndex = 2;
            btnOnizleme.Text = "Fiş Önizleme";
            btnOnizleme.UseVisualStyleBackColor = false;
            btnOnizleme.Click += btnOnizleme_Click;

            // btnAyarlar
            btnAyarlar.BackColor = Color.FromArgb(249, 115, 22); // TuruncuAna
            btnAyarlar.Cursor = Cursors.Hand;
            btnAyarlar.FlatAppearance.BorderSize = 0;
            btnAyarlar.FlatStyle = FlatStyle.Flat;
            btnAyarlar.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            btnAyarlar.ForeColor = Color.White;
            btnAyarlar.Location = new Point(35, 450);
            btnAyarlar.Name = "btnAyarlar";
            btnAyarlar.Size = new Size(440, 48);
            btnAyarlar.TabIndex = 3;
            btnAyarlar.Text = "Ayarlar";
            btnAyarlar.UseVisualStyleBackColor = false;
            btnAyarlar.Click += btnAyarlar_Click;

            // pnlAltCizgi
            pnlAltCizgi.BackColor = Color.FromArgb(249, 115, 22);
            pnlAltCizgi.Dock = DockStyle.Bottom;
            pnlAltCizgi.Location = new Point(0, 517);
            pnlAltCizgi.Name = "pnlAltCizgi";
            pnlAltCizgi.Size = new Size(510, 3);
            pnlAltCizgi.TabIndex = 4;

            // MainForm
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(245, 247, 250); // ArkaPlan
            ClientSize = new Size(510, 520);
            Controls.Add(btnAyarlar);
            Controls.Add(btnOnizleme);
            Controls.Add(lstIslemler);
            Controls.Add(prgGuncelleme);
            Controls.Add(lblBaslik);
            Controls.Add(pnlAltCizgi);
            Font = new Font("Segoe UI", 9F);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Yazıcı Servisi";
            Load += MainForm_Load;
            ResumeLayout(false);
        }

        #endregion
    }
}
