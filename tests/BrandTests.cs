using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class BrandTests
{
    [Fact] public void ApplyThemesFormAndPutsLogoTopRight() {
        using (var form = new Form { ClientSize = new Size(560, 330) }) {
            var button = new Button(); var box = new TextBox(); form.Controls.AddRange(new Control[] { button, box });
            PortalBrand.Apply(form);
            Assert.Equal(new[] { PortalBrand.Background, Color.FromArgb(70, 59, 91), PortalBrand.Surface }, new[] { form.BackColor, button.BackColor, box.BackColor }); Assert.Equal(PortalBrand.Text, box.ForeColor);
            // The logo ends at 455 + 88 = 543, 17 pixels inside the 560-pixel client width.
            var logo = form.Controls.OfType<PictureBox>().Single(); Assert.NotNull(logo.Image); Assert.Equal(new Rectangle(455, 8, 88, 100), logo.Bounds);
        }
    }
    [Fact] public void PickerAddsStripAndSavesChoice() {
        string before = PortalLocale.Language, file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seltebex-language.txt");
        using (var form = new Form { ClientSize = new Size(560, 330) }) {
            var copy = new Button { Location = new Point(12, 288), Anchor = AnchorStyles.Bottom | AnchorStyles.Left }; form.Controls.Add(copy);
            PortalLocale.Picker(form);
            // Height grows from 330 to 372 for the strip, while the bottom-anchored button stays
            // at 288.
            var choice = form.Controls.OfType<ComboBox>().Single(); Assert.Equal(372, form.ClientSize.Height); Assert.Equal(288, copy.Top); Assert.True(choice.Top > 330);
            // Index 3 must be English, and a leading BOM is trimmed before comparing the saved
            // file.
            try { choice.SelectedIndex = 3; Assert.Equal("en", PortalLocale.Language); Assert.Equal("en", File.ReadAllText(file).Trim('\uFEFF')); }
            finally { PortalLocale.Set(before); }
        }
    }
    [Fact] public void AutoStartSetsReportsAndClearsBothWays() {
        // Stubs lead PATH so they are found before system commands of the same name.
        Environment.SetEnvironmentVariable("PATH", LauncherTests.Stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        foreach (var name in new[] { "SelteBexClientUI", "SelteBexTest" }) {
            PortalBrand.AutoStart(name, true); Assert.True(PortalBrand.AutoStart(name));
            PortalBrand.AutoStart(name, false); Assert.False(PortalBrand.AutoStart(name));
        }
    }
    [Fact] public void CopyTextPutsTextOnClipboardButNotEmptyText() {
        // The empty copy must leave the earlier text on the clipboard.
        PortalBrand.CopyText("quavito"); PortalBrand.CopyText(""); Assert.Equal("quavito", Clipboard.GetText());
    }
}
