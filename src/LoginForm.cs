/*
 * Lets the user enter an API key, shows it in the text box masked after the first four characters,
 * and checks it against a remote subscription service before accepting it. The constructor builds
 * the controls, creates the service, restyles the controls and wires the input handlers. Load
 * restores a saved key into the _actualApiKey field and puts its masked form in the box. Each edit
 * to the box goes through the TextChanged handler, which rebuilds _actualApiKey and re-masks the
 * text. Pressing Enter or the connect button validates the key, calls the service, and on success
 * saves the results to settings and closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ix_printer_dev.Services;

namespace ix_printer_dev
{
    /// <summary>
    /// A modal dialog: the caller reads DialogResult, and reads ApiKey only after an OK result.
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>
        /// Created in the constructor, used only by btnBaglan_Click, and disposed in OnFormClosed.
        /// </summary>
        private ApiService _apiService;
        /// <summary>
        /// Re-entrancy guard: the TextChanged handler writes txtAboneKodu.Text itself, which raises
        /// TextChanged again, and this flag makes that nested call return at once.
        /// </summary>
        private bool _isUpdatingText = false;
        /// <summary>
        /// The real key behind the masked box; validation and saving use this value, never the box
        /// text. It starts empty rather than null so the first edit and the click handler can call
        /// string methods on it.
        /// </summary>
        private string _actualApiKey = string.Empty;

        private IContainer components = null;
        private Label lblAltBaslik;
        private Panel pnlGiris;
        private Label lblAboneKodu;
        private TextBox txtAboneKodu;
        private Button btnBaglan;
        private Label lblHata;
        private Button btnIptal;
        private Label lblVersiyon;
        private Panel pnlAltCizgi;
        private PictureBox pictureBox1;

        /// <summary>
        /// Set only on a successful check, just before DialogResult becomes OK.
        /// </summary>
        public string ApiKey { get; private set; }

        // Modern Gündüz Teması
        private readonly Color ArkaPlan = Color.FromArgb(245, 247, 250);
        private readonly Color KartBeyaz = Color.White;
        private readonly Color BorderRenk = Color.FromArgb(226, 232, 240);
        private readonly Color TuruncuAna = Color.FromArgb(249, 115, 22);
        private readonly Color TuruncuAcik = Color.FromArgb(251, 146, 60);
        private readonly Color KirmiziHata = Color.FromArgb(239, 68, 68);
        private readonly Color MetinKoyu = Color.FromArgb(15, 23, 42);
        private readonly Color MetinOrta = Color.FromArgb(71, 85, 105);
        private readonly Color MetinAcik = Color.FromArgb(148, 163, 184);
        private readonly Color InputBorder = Color.FromArgb(203, 213, 225);
        private readonly Color InputFocusBorder = Color.FromArgb(249, 115, 22);

        /// <summary>
        /// InitializeComponent must run first because ApplyModernTheme and SetupEventHandlers
        /// dereference the controls it creates.
        /// </summary>
        public LoginForm()
        {
            InitializeComponent();
            _apiService = new ApiService();
            ApplyModernTheme();
            SetupEventHandlers();
        }

        /// <summary>
        /// The service is disposed here because Dispose(bool) below releases only the components
        /// container.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _apiService?.Dispose();
            base.OnFormClosed(e);
        }

        private void ApplyModernTheme()
        {
            // Form
            this.BackColor = Color.White;
            this.Font = new Font("Segoe UI", 9F);

            // Alt Başlık
            lblAltBaslik.ForeColor = MetinAcik;
            lblAltBaslik.Font = new Font("Segoe UI", 11F);

            // Giriş Paneli
            pnlGiris.BackColor = KartBeyaz;
            // The rounded card outline is redrawn on every repaint of the panel.
            pnlGiris.Paint += DrawCardBorder;

            // Etiket
            lblAboneKodu.ForeColor = MetinAcik;
            lblAboneKodu.Font = new Font("Segoe UI", 9F, FontStyle.Bold);

            // TextBox
            txtAboneKodu.BackColor = KartBeyaz;
            txtAboneKodu.ForeColor = MetinKoyu;
            txtAboneKodu.Font = new Font("Segoe UI", 18F);
            txtAboneKodu.BorderStyle = BorderStyle.FixedSingle;

            // Buton
            btnBaglan.BackColor = TuruncuAna;
            btnBaglan.ForeColor = Color.White;
            btnBaglan.FlatStyle = FlatStyle.Flat;
            btnBaglan.FlatAppearance.BorderSize = 0;
            btnBaglan.Cursor = Cursors.Hand;
            btnBaglan.Font = new Font("Segoe UI", 12F, FontStyle.Bold);

            // İptal Butonu
            btnIptal.BackColor = Color.Transparent;
            btnIptal.ForeColor = MetinAcik;
            btnIptal.FlatStyle = FlatStyle.Flat;
            btnIptal.FlatAppearance.BorderSize = 0;
            btnIptal.Cursor = Cursors.Hand;
            btnIptal.Font = new Font("Segoe UI", 10F);

            // Hata Label
            lblHata.ForeColor = KirmiziHata;
            lblHata.Font = new Font("Segoe UI", 9F);

            // Versiyon
            lblVersiyon.ForeColor = MetinAcik;
            lblVersiyon.Font = new Font("Segoe UI", 8F);
            // Replaces the designer's placeholder text with the running application's version.
            lblVersiyon.Text = "v" + AppInfo.Version;
        }

        /// <summary>
        /// Draws a rounded outline with 16-pixel corner arcs. Width-1 and Height-1 keep the right
        /// and bottom strokes inside the panel; for the 470x220 panel the rectangle is 0,0 to
        /// 469,219, so the top-right arc starts at x=453.
        /// </summary>
        private void DrawCardBorder(object sender, PaintEventArgs e)
        {
            if (!(sender is Panel panel)) return;

            using (Pen pen = new Pen(BorderRenk, 1))
            {
                Rectangle rect = new Rectangle(0, 0, panel.Width - 1, panel.Height - 1);
                int radius = 16;
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
                // Arcs are added clockwise from the top-left corner at 180 degrees; GraphicsPath
                // joins consecutive arcs with straight lines, and CloseFigure adds the left edge.
                path.AddArc(rect.X, rect.Y, radius, radius, 180, 90);
                path.AddArc(rect.Right - radius, rect.Y, radius, radius, 270, 90);
                path.AddArc(rect.Right - radius, rect.Bottom - radius, radius, radius, 0, 90);
                path.AddArc(rect.X, rect.Bottom - radius, radius, radius, 90, 90);
                path.CloseFigure();
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                e.Graphics.DrawPath(pen, path);
                path.Dispose();
            }
        }

        private void SetupEventHandlers()
        {
            // Buton hover efektleri
            btnBaglan.MouseEnter += (s, e) => { if (btnBaglan.Enabled) btnBaglan.BackColor = TuruncuAcik; };
            btnBaglan.MouseLeave += (s, e) => { if (btnBaglan.Enabled) btnBaglan.BackColor = TuruncuAna; };
            btnIptal.MouseEnter += (s, e) => btnIptal.ForeColor = MetinOrta;
            btnIptal.MouseLeave += (s, e) => btnIptal.ForeColor = MetinAcik;

            // TextBox focus efektleri
            txtAboneKodu.Enter += (s, e) =>
            {
                txtAboneKodu.BackColor = Color.White;
            };

            txtAboneKodu.Leave += (s, e) =>
            {
                txtAboneKodu.BackColor = KartBeyaz;
            };

            txtAboneKodu.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    // SuppressKeyPress keeps the Enter key from reaching the text box, and the
                    // connect logic is run directly.
                    e.SuppressKeyPress = true;
                    btnBaglan_Click(btnBaglan, EventArgs.Empty);
                }
            };

            txtAboneKodu.TextChanged += TxtAboneKodu_TextChanged;
        }

        private void TxtAboneKodu_TextChanged(object sender, EventArgs e)
        {
            if (_isUpdatingText) return;
            _isUpdatingText = true;
            try
            {
                // The handler sees only the text and caret after the edit, so it works out what
                // changed by comparing them with the previous key and its masked form.
                string text = txtAboneKodu.Text;
                int cursor = txtAboneKodu.SelectionStart;
                
                // A selection replaced by typing or paste: before the edit the box showed the
                // masked key. Text that still matches it before the caret, and all text after
                // the caret, was kept; the key's characters in between give way to the new text.
                string shown = GetMaskedApiKey(_actualApiKey);
                // Counts the leading characters that still match the old display before the caret.
                // kept counts the characters after the caret, which are taken as the unchanged
                // tail. Example: key ABCDEFGH shows ABCD****; selecting CD** and typing x gives
                // text ABx** with the caret at 3, so start=2 and kept=2, and the key becomes AB +
                // x + GH = ABxGH.
                int start = 0;
                while (start < cursor && start < shown.Length && shown[start] == text[start]) start++;
                int kept = text.Length - cursor;
                if (start < cursor && start + kept < shown.Length)
                {
                    _actualApiKey = _actualApiKey.Substring(0, start) + text.Substring(start, cursor - start) + _actualApiKey.Substring(_actualApiKey.Length - kept);
                }
                // A '*' in the box means it held the masked form before the edit. The change is
                // worked out from how much shorter or longer the text got than the backing key.
                else if (text.Contains("*"))
                {
                    // Deletion or insertion occurred in the masked string
                    int unmaskedCount = 4;
                    // Example of deletion: key ABCDEFGH, display ABCD****, and a backspace at the
                    // end gives ABCD*** with the caret at 7, so deleteCount=1 and Remove(7,1)
                    // leaves ABCDEFG. Typing Z at the end gives ABCD****Z with the caret at 9, so
                    // deleteCount=-1 and Z is inserted at index 8.
                    int deleteCount = _actualApiKey.Length - text.Length;
                    if (deleteCount > 0)
                    {
                        if (cursor < unmaskedCount)
                        {
                            _actualApiKey = _actualApiKey.Remove(cursor, deleteCount);
                        }
                        else
                        {
                            if (cursor <= _actualApiKey.Length)
                                _actualApiKey = _actualApiKey.Remove(cursor, deleteCount);
                        }
                    }
                    else if (deleteCount < 0)
                    {
                        // Typing or paste: the new characters end at the caret, as in the
                        // unmasked branch below.
                        int insertIndex = Math.Max(0, cursor + deleteCount);
                        _actualApiKey = _actualApiKey.Insert(insertIndex, text.Substring(insertIndex, -deleteCount));
                    }
                }
                else
                {
                    // Unmasked string
                    if (text.Length > _actualApiKey.Length)
                    {
                        // Paste or typing
                        if (cursor <= text.Length)
                        {
                            // Reached when the box shows no '*', for example when the key is four
                            // characters or fewer, or when a paste replaces everything. The new
                            // characters are taken to end at the caret. Example: pasting ABCDEFGH
                            // into an empty box leaves the caret at 8, so insertIndex=0 and the
                            // whole text is inserted.
                            int insertIndex = cursor - (text.Length - _actualApiKey.Length);
                            if (insertIndex < 0) insertIndex = 0;
                            if (insertIndex > _actualApiKey.Length) insertIndex = _actualApiKey.Length;
                            string inserted = text.Substring(insertIndex, text.Length - _actualApiKey.Length);
                            _actualApiKey = _actualApiKey.Insert(insertIndex, inserted);
                        }
                        else
                        {
                            _actualApiKey = text;
                        }
                    }
                    else if (text.Length < _actualApiKey.Length)
                    {
                        // Deleted
                        int deleted = _actualApiKey.Length - text.Length;
                        // A deletion is removed starting at the caret, which matches a backspace
                        // at the end. Example: key ABC, text AB, caret 2 gives Remove(2,1),
                        // leaving AB.
                        if (cursor < _actualApiKey.Length)
                        {
                            _actualApiKey = _actualApiKey.Remove(cursor, deleted);
                        }
                    }
                    else
                    {
                        // Same length and no '*': the visible text is the whole key, so it
                        // replaces the key.
                        _actualApiKey = text;
                    }
                }

                // The text is written back only when it differs from the re-masked key. Writing
                // Text moves the caret, so the caret is restored, capped at the new length. The
                // TextChanged raised by the write is swallowed by the guard.
                string newMasked = GetMaskedApiKey(_actualApiKey);
                if (txtAboneKodu.Text != newMasked)
                {
                    txtAboneKodu.Text = newMasked;
                    txtAboneKodu.SelectionStart = Math.Min(cursor, newMasked.Length);
                }
            }
            finally
            {
                // Clearing the guard in finally keeps later edits working even if a string
                // operation above throws.
                _isUpdatingText = false;
            }
        }

        /// <summary>
        /// Shows the first four characters and replaces the rest with '*', for example ABCDEFGH
        /// becomes ABCD****. Keys of four characters or fewer are shown as they are. The result
        /// always has the key's length, which the text handler relies on when it compares lengths.
        /// </summary>
        private string GetMaskedApiKey(string apiKey)
        {
            if (string.IsNullOrEmpty(apiKey)) return string.Empty;
            if (apiKey.Length <= 4) return apiKey;
            return apiKey.Substring(0, 4) + new string('*', apiKey.Length - 4);
        }

        private void LoginForm_Load(object sender, EventArgs e)
        {
            // Kaydedilmiş ApiKey varsa masking ile göster
            string savedKey = Properties.Settings.Default.ApiKey;
            // The backing key is set before Text, so the TextChanged this raises sees a display of
            // the same length as the key and leaves the key unchanged.
            if (!string.IsNullOrWhiteSpace(savedKey))
            {
                _actualApiKey = savedKey;
                txtAboneKodu.Text = GetMaskedApiKey(savedKey);
            }
            txtAboneKodu.Focus();
        }

        private async void btnBaglan_Click(object sender, EventArgs e)
        {
            lblHata.Visible = false;

            // Validation uses the trimmed backing key, so spaces that count in the display don't
            // count toward the 8-character minimum.
            string kod = _actualApiKey.Trim();

            if (string.IsNullOrWhiteSpace(kod))
            {
                lblHata.Text = "Lütfen API Key giriniz";
                lblHata.Visible = true;
                txtAboneKodu.Focus();
                return;
            }

            // API Key formatı: minimum 8 karakter
            if (kod.Length < 8)
            {
                lblHata.Text = "API Key en az 8 karakter olmalıdır";
                lblHata.Visible = true;
                txtAboneKodu.Focus();
                return;
            }

            // Disables the input and both buttons for the duration of the request.
            SetLoadingState(true);

            try
            {
                var response = await _apiService.AboneKontrol(kod);

                // Success needs Status to be true and ModulWelronex to equal 1; a null Data fails
                // through the ?. operator.
                if (response.Status && response.Data?.ModulWelronex == 1)
                {
                    Properties.Settings.Default.ApiKey = kod;

                    if (!string.IsNullOrEmpty(response.Data.AboneNo))
                    {
                        // AboneNo and ApiToken are overwritten only when the response carries
                        // non-empty values, so earlier saved values survive. All three settings
                        // are persisted by the single Save call.
                        Properties.Settings.Default.AboneNo = response.Data.AboneNo;
                    }

                    if (!string.IsNullOrEmpty(response.Token))
                    {
                        Properties.Settings.Default.ApiToken = response.Token;
                    }

                    Properties.Settings.Default.Save();

                    if (response.FisAyarlari != null)
                    {
                        Config.CurrentFisAyarlari = response.FisAyarlari;
                    }
                    else
                    {
                        // When the response has no receipt settings, defaults are used: a bottom
                        // spacing of 3 and a fixed footer text.
                        Config.CurrentFisAyarlari = new Models.FisAyarlari
                        {
                            FisAltBosluk = 3,
                            FisAltAciklama = "Teşekkür ederiz"
                        };
                    }

                    ApiKey = kod;
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    // The fallback message is used when the service sends none. Error messages
                    // longer than 100 characters go to a message box, and the label then points
                    // the user to it.
                    string mesaj = !string.IsNullOrEmpty(response.Msg) ? response.Msg : "API Key geçersiz veya Adisyonix modülü aktif değil";
                    
                    if (response.Error && mesaj.Length > 100) // Sadece özel hatalarda detayları göster
                    {
                        MessageBox.Show(mesaj, "Bağlantı Hatası", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        lblHata.Text = "Bağlantı hatası oluştu. Detaylar için yukarıdaki mesaja bakın.";
                    }
                    else
                    {
                        lblHata.Text = mesaj;
                    }
                    lblHata.Visible = true;
                    txtAboneKodu.Focus();
                }
            }
            catch (Exception ex)
            {
                // Shows the exception message and, when there is one, the inner exception's
                // message.
                MessageBox.Show("Bağlantı hatası:\n" + ex.Message + "\n\n" + ex.InnerException?.Message, "Hata", MessageBoxButtons.OK, MessageBoxIcon.Error);
                lblHata.Text = "Bağlantı hatası oluştu";
                lblHata.Visible = true;
            }
            finally
            {
                // Runs after both success and failure, so the controls are always re-enabled and
                // the button text restored.
                SetLoadingState(false);
            }
        }

        /// <summary>
        /// Switches the connect button between grey "checking" text and its normal orange state,
        /// and enables or disables the input controls with it.
        /// </summary>
        private void SetLoadingState(bool isLoading)
        {
            btnBaglan.Enabled = !isLoading;
            btnIptal.Enabled = !isLoading;
            txtAboneKodu.Enabled = !isLoading;

            if (isLoading)
            {
                btnBaglan.Text = "Kontrol ediliyor...";
                btnBaglan.BackColor = MetinAcik;
            }
            else
            {
                btnBaglan.Text = "Bağlan";
                btnBaglan.BackColor = TuruncuAna;
            }

            // Processes pending window messages so the new button text and colour are painted
            // before the request starts.
            Application.DoEvents();
        }

        private void btnIptal_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. MaxLength 36 limits the displayed text, and because the display has the
        /// key's length, this also caps the key at 36 characters. AcceptButton also ties Enter to
        /// the connect button.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoginForm));
            this.lblAltBaslik = new Label();
            this.pnlGiris = new Panel();
            this.lblHata = new Label();
            this.btnBaglan = new Button();
            this.txtAboneKodu = new TextBox();
            this.lblAboneKodu = new Label();
            this.lblVersiyon = new Label();
            this.btnIptal = new Button();
            this.pnlAltCizgi = new Panel();
            this.pictureBox1 = new PictureBox();
            this.pnlGiris.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();

            // lblAltBaslik
            this.lblAltBaslik.Font = new Font("Segoe UI", 11F);
            this.lblAltBaslik.ForeColor = Color.FromArgb(148, 163, 184);
            this.lblAltBaslik.Location = new Point(0, 115);
            this.lblAltBaslik.Name = "lblAltBaslik";
            this.lblAltBaslik.Size = new Size(570, 25);
            this.lblAltBaslik.TabIndex = 1;
            this.lblAltBaslik.Text = "Yazıcı Bağlantı Servisi";
            this.lblAltBaslik.TextAlign = ContentAlignment.MiddleCenter;

            // pnlGiris
            this.pnlGiris.BackColor = Color.White;
            this.pnlGiris.Controls.Add(this.lblHata);
            this.pnlGiris.Controls.Add(this.btnBaglan);
            this.pnlGiris.Controls.Add(this.txtAboneKodu);
            this.pnlGiris.Controls.Add(this.lblAboneKodu);
            this.pnlGiris.Location = new Point(50, 170);
            this.pnlGiris.Name = "pnlGiris";
            this.pnlGiris.Padding = new Padding(35);
            this.pnlGiris.Size = new Size(470, 220);
            this.pnlGiris.TabIndex = 2;

            // lblHata
            this.lblHata.Font = new Font("Segoe UI", 9F);
            this.lblHata.ForeColor = Color.FromArgb(239, 68, 68);
            this.lblHata.Location = new Point(35, 175);
            this.lblHata.Name = "lblHata";
            this.lblHata.Size = new Size(400, 25);
            this.lblHata.TabIndex = 3;
            this.lblHata.TextAlign = ContentAlignment.MiddleCenter;
            this.lblHata.Visible = false;

            // btnBaglan
            this.btnBaglan.BackColor = Color.FromArgb(249, 115, 22);
            this.btnBaglan.Cursor = Cursors.Hand;
            this.btnBaglan.FlatAppearance.BorderSize = 0;
            this.btnBaglan.FlatStyle = FlatStyle.Flat;
            this.btnBaglan.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            this.btnBaglan.ForeColor = Color.White;
            this.btnBaglan.Location = new Point(35, 115);
            this.btnBaglan.Name = "btnBaglan";
            this.btnBaglan.Size = new Size(400, 50);
            this.btnBaglan.TabIndex = 2;
            this.btnBaglan.Text = "Bağlan";
            this.btnBaglan.UseVisualStyleBackColor = false;
            this.btnBaglan.Click += new EventHandler(this.btnBaglan_Click);

            // txtAboneKodu
            this.txtAboneKodu.BackColor = Color.White;
            this.txtAboneKodu.BorderStyle = BorderStyle.FixedSingle;
            this.txtAboneKodu.Font = new Font("Segoe UI", 18F);
            this.txtAboneKodu.ForeColor = Color.FromArgb(15, 23, 42);
            this.txtAboneKodu.Location = new Point(35, 58);
            this.txtAboneKodu.MaxLength = 36;
            this.txtAboneKodu.Name = "txtAboneKodu";
            this.txtAboneKodu.Size = new Size(400, 45);
            this.txtAboneKodu.TabIndex = 1;
            this.txtAboneKodu.TextAlign = HorizontalAlignment.Center;

            // lblAboneKodu
            this.lblAboneKodu.AutoSize = true;
            this.lblAboneKodu.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.lblAboneKodu.ForeColor = Color.FromArgb(148, 163, 184);
            this.lblAboneKodu.Location = new Point(35, 35);
            this.lblAboneKodu.Name = "lblAboneKodu";
            this.lblAboneKodu.Size = new Size(85, 15);
            this.lblAboneKodu.TabIndex = 0;
            this.lblAboneKodu.Text = "API KEY";

            // lblVersiyon
            this.lblVersiyon.Dock = DockStyle.Bottom;
            this.lblVersiyon.Font = new Font("Segoe UI", 8F);
            this.lblVersiyon.ForeColor = Color.FromArgb(148, 163, 184);
            this.lblVersiyon.Location = new Point(0, 472);
            this.lblVersiyon.Name = "lblVersiyon";
            this.lblVersiyon.Size = new Size(570, 25);
            this.lblVersiyon.TabIndex = 4;
            this.lblVersiyon.Text = "v1.0.0";
            this.lblVersiyon.TextAlign = ContentAlignment.MiddleCenter;

            // btnIptal
            this.btnIptal.BackColor = Color.Transparent;
            this.btnIptal.Cursor = Cursors.Hand;
            this.btnIptal.FlatAppearance.BorderSize = 0;
            this.btnIptal.FlatStyle = FlatStyle.Flat;
            this.btnIptal.Font = new Font("Segoe UI", 10F);
            this.btnIptal.ForeColor = Color.FromArgb(148, 163, 184);
            this.btnIptal.Location = new Point(225, 410);
            this.btnIptal.Name = "btnIptal";
            this.btnIptal.Size = new Size(120, 35);
            this.btnIptal.TabIndex = 3;
            this.btnIptal.Text = "İptal";
            this.btnIptal.UseVisualStyleBackColor = false;
            this.btnIptal.Click += new EventHandler(this.btnIptal_Click);

            // pnlAltCizgi
            this.pnlAltCizgi.BackColor = Color.FromArgb(249, 115, 22);
            this.pnlAltCizgi.Dock = DockStyle.Bottom;
            this.pnlAltCizgi.Location = new Point(0, 497);
            this.pnlAltCizgi.Name = "pnlAltCizgi";
            this.pnlAltCizgi.Size = new Size(480, 3);
            this.pnlAltCizgi.TabIndex = 5;

            // pictureBox1
            this.pictureBox1.Image = Properties.Resources.Ekran_Resmi_2026_02_12_12_04_28;
            this.pictureBox1.Location = new Point(128, 50);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(313, 62);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;

            // LoginForm
            this.AcceptButton = this.btnBaglan;
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(245, 247, 250);
            this.ClientSize = new Size(570, 500);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblVersiyon);
            this.Controls.Add(this.btnIptal);
            this.Controls.Add(this.pnlGiris);
            this.Controls.Add(this.lblAltBaslik);
            this.Controls.Add(this.pnlAltCizgi);
            this.Font = new Font("Segoe UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "AdisyonIX Yazıcı Server - Giriş";
            this.Load += new EventHandler(this.LoginForm_Load);
            this.pnlGiris.ResumeLayout(false);
            this.pnlGiris.PerformLayout();
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
