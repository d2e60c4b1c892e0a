/*
 * Drives AyarlarForm through its controls, found by field name with Yardimci.Alan. It checks what
 * the form saves into Settings.Default by reloading the saved settings afterwards. The form is
 * shown before any control is changed.
 */
using System.Windows.Forms;
using ix_printer_dev.Printing;
using ix_printer_dev.Properties;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class AyarlarFormTests
    {
        [Fact]
        public void SecilenYazdirmaModuKaydedilirVeLoadModeIleOkunur()
        {
            PrintServiceFactory.SetMode(PrintMode.GdiPlus);
            using (var form = new AyarlarForm())
            {
                form.Show();
                // Index 1 stands for EscPos and index 0 for GdiPlus, as the assertions below show;
                // the choice is saved as soon as the index changes.
                Yardimci.Alan<ComboBox>(form, "cmbYazdirmaModu").SelectedIndex = 1;
            }

            // Only the saved setting can bring the mode back after this in-memory change.
            PrintServiceFactory.CurrentMode = PrintMode.GdiPlus;
            Settings.Default.Reload();
            PrintServiceFactory.LoadMode();
            Assert.Equal(PrintMode.EscPos, PrintServiceFactory.CurrentMode);

            using (var form = new AyarlarForm())
            {
                form.Show();
                Assert.Equal(1, Yardimci.Alan<ComboBox>(form, "cmbYazdirmaModu").SelectedIndex);
                Yardimci.Alan<ComboBox>(form, "cmbYazdirmaModu").SelectedIndex = 0;
            }
            Settings.Default.Reload();
            Assert.Equal((int)PrintMode.GdiPlus, Settings.Default.PrintMode);
        }

        [Fact]
        public void KoduSilOnaylanincaAnahtarSilinir()
        {
            Settings.Default.ApiKey = "abcdefgh12";
            Settings.Default.Save();
            using (var form = new AyarlarForm())
            {
                form.Show();
                var durum = Yardimci.Alan<Label>(form, "lblDurum");
                Assert.Equal("API Key kayıtlı", durum.Text);
                // A ten-character key is shown as its first four characters followed by six
                // asterisks.
                Assert.Equal("abcd******", Yardimci.Alan<TextBox>(form, "txtAboneKodu").Text);

                // Yardimci.Yanitla answers the confirmation dialog with Yes, so the delete goes
                // ahead: it clears the saved key and hides the button.
                Yardimci.Yanitla(() => Yardimci.Alan<Button>(form, "btnKoduSil").PerformClick(),
                    onay => onay.DialogResult = DialogResult.Yes);

                Assert.Equal("Henüz API Key girilmedi", durum.Text);
                Assert.False(Yardimci.Alan<Button>(form, "btnKoduSil").Visible);
            }
            Settings.Default.Reload();
            Assert.Equal("", Settings.Default.ApiKey);
        }
    }
}
