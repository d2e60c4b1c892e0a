/*
 * Drives a shown LoginForm through its private controls, read by reflection. The subscriber-key
 * box keeps the real key in _actualApiKey and shows only the first four characters followed by
 * asterisks. Yaz types at the caret as keystrokes do. Baglan sets a key, clicks connect and pumps
 * messages until the error label shows. The tests cover masking, local rejection of empty and
 * short keys, and a key the server refuses, which must leave the saved settings empty.
 */
using System.Windows.Forms;
using ix_printer_dev.Properties;
using Xunit;

namespace ix_printer_dev.Tests
{
    public class LoginFormTests
    {
        /// <summary>Types at the caret, one character at a time, as the keyboard does.</summary>
        private static void Yaz(TextBox kutu, string metin)
        {
            foreach (char c in metin)
            {
                kutu.SelectionLength = 0;
                // With an empty selection, setting SelectedText inserts at the caret and moves the
                // caret past the new text instead of replacing the whole box.
                kutu.SelectedText = c.ToString();
            }
        }

        [Fact]
        public void MaskeliKutudaYazilanAnahtarTamKalirVeSilmeCalisir()
        {
            using (var form = new LoginForm())
            {
                form.Show();
                var kutu = Yardimci.Alan<TextBox>(form, "txtAboneKodu");
                kutu.Text = "";
                Yaz(kutu, "abcdefgh12");
                Assert.Equal("abcdefgh12", Yardimci.Alan<string>(form, "_actualApiKey"));
                // A 10-character key shows its first 4 characters followed by 6 asterisks.
                Assert.Equal("abcd******", kutu.Text);

                // A character typed inside the masked part lands at the caret.
                kutu.SelectionStart = 6;
                // Inserting at index 6 of "abcdefgh12" gives "abcdefXgh12", so the masked display
                // must map the caret back onto the real key.
                Yaz(kutu, "X");
                Assert.Equal("abcdefXgh12", Yardimci.Alan<string>(form, "_actualApiKey"));

                kutu.SelectionStart = 6;
                kutu.SelectionLength = 1;
                // Deleting the one selected character at index 6 removes the X again and restores
                // the 4-plus-6 display.
                kutu.SelectedText = "";
                Assert.Equal("abcdefgh12", Yardimci.Alan<string>(form, "_actualApiKey"));
                Assert.Equal("abcd******", kutu.Text);

                // A new key typed over the selected old one replaces it.
                kutu.SelectAll();
                // The first character replaces the whole old key; nine more typed after it give
                // the 10-character "zyxwvuts98".
                kutu.SelectedText = "z";
                Yaz(kutu, "yxwvuts98");
                Assert.Equal("zyxwvuts98", Yardimci.Alan<string>(form, "_actualApiKey"));
            }
        }

        private static string Baglan(LoginForm form, string anahtar)
        {
            var kutu = Yardimci.Alan<TextBox>(form, "txtAboneKodu");
            var buton = Yardimci.Alan<Button>(form, "btnBaglan");
            var hata = Yardimci.Alan<Label>(form, "lblHata");
            // Clears the box first, so the key is always set from an empty box.
            kutu.Text = "";
            kutu.Text = anahtar;
            buton.PerformClick();
            // Waits up to the default 20 s for the label to show and the button to be enabled
            // again. If that never happens, the test fails with the given message.
            Assert.True(Yardimci.Bekle(() => hata.Visible && buton.Enabled), "no answer on the form");
            return hata.Text;
        }

        [Fact]
        public void BosVeKisaAnahtarSunucuyaGitmedenReddedilir()
        {
            using (var form = new LoginForm())
            {
                form.Show();
                Assert.Equal("Lütfen API Key giriniz", Baglan(form, ""));
                // A 5-character key gets the length message, not the empty-key one, because the
                // minimum is 8.
                Assert.Equal("API Key en az 8 karakter olmalıdır", Baglan(form, "abcde"));
            }
        }

        [Fact]
        public void AboneligiReddedilenAnahtarKaydedilmez()
        {
            Settings.Default.ApiKey = Settings.Default.AboneNo = Settings.Default.ApiToken = "";
            // Saves empty values first so the end of the test can tell whether the login wrote
            // anything.
            Settings.Default.Save();
            // The server also points ApiUrl at itself for as long as it runs.
            using (new Sunucu())
            using (var form = new LoginForm())
            {
                form.Show();
                Assert.StartsWith("Abonelik doğrulanamadı", Baglan(form, "abcdefgh12"));
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
                Assert.Null(form.ApiKey);
            }
            // Reload rereads the saved values and drops any in-memory changes, so the check sees
            // only what was persisted. The concatenation is empty only if all three values are
            // empty.
            Settings.Default.Reload();
            Assert.Equal("", Settings.Default.ApiKey + Settings.Default.AboneNo + Settings.Default.ApiToken);
        }
    }
}
