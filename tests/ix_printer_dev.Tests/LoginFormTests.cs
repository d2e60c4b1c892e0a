using System.Windows.Forms;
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
                Assert.Equal("abcd******", kutu.Text);

                // A character typed inside the masked part lands at the caret.
                kutu.SelectionStart = 6;
                Yaz(kutu, "X");
                Assert.Equal("abcdefXgh12", Yardimci.Alan<string>(form, "_actualApiKey"));

                kutu.SelectionStart = 6;
                kutu.SelectionLength = 1;
                kutu.SelectedText = "";
                Assert.Equal("abcdefgh12", Yardimci.Alan<string>(form, "_actualApiKey"));
                Assert.Equal("abcd******", kutu.Text);
            }
        }
    }
}
