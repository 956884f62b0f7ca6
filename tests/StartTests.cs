using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SettingKeys;
using Xunit;

namespace talleza.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTitlePortsSettingsAndAppliesPendingUpdater()
        {
            // The form reads its config and updater files from the current directory, so each run
            // gets a fresh empty one.
            string dir = Path.Combine(Path.GetTempPath(), "talleza-start-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            File.WriteAllText(KeyLookup.Get(224), "{\"board\": \"B-262\", \"unit\": \"\"}");
            File.WriteAllText(KeyLookup.Get(1238), "new updater");
            try
            {
                // Settings are reloaded and set before the form is built, since it reads them
                // while starting.
                Properties.Settings.Default.Reload();
                Properties.Settings.Default.Baud = 33;
                Properties.Settings.Default.Parity = 2;
                Properties.Settings.Default.Addr = 7;
                var form = new FormMain();
                form.Show();
                try
                {
                    Assert.Equal(SoftInfo.softtitle + KeyLookup.Get(402) + SoftInfo.vername + KeyLookup.Get(428) + "B-262", form.Text);
                    Assert.Contains(Ui.CardPort, Ui.Get<ComboBox>(form, "comboBoxPort").Items.Cast<object>());
                    Assert.Equal("33", Ui.Get<ComboBox>(form, "comboBoxBaud").SelectedItem);
                    Assert.Equal(2, Ui.Get<ComboBox>(form, "comboBoxParity").SelectedIndex);
                    Assert.Equal("7", Ui.Get<TextBox>(form, "textBoxAddr").Text);
                    // On start the pending updater file replaces the one in use and is removed.
                    Assert.Equal("new updater", File.ReadAllText(KeyLookup.Get(1270)));
                    Assert.False(File.Exists(KeyLookup.Get(1238)));
                }
                finally
                {
                    Ui.Close(form);
                }
            }
            finally
            {
                // The working directory is restored before deleting, because the current directory
                // cannot be removed.
                Environment.CurrentDirectory = cwd;
                Directory.Delete(dir, true);
            }
        }
    }
}
