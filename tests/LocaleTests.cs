using System.Windows.Forms;
using Xunit;

// PortalLocale is static: the tests that change its language run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LocaleTests
{
    [Fact] public void SetTranslatesCatalogTextsAndLauncherErrorMessage() {
        string before = PortalLocale.Language;
        try {
            // The unknown code "xx" must leave "en" in place.
            PortalLocale.Set("en"); PortalLocale.Set("xx");
            Assert.Equal("en", PortalLocale.Language); Assert.Equal("quavito Quick Connect", PortalLocale.T("quavito 빠른 접속"));
            // Each line of a multi-line text is looked up on its own.
            Assert.Equal("Please reinstall the quick connect app and connect from the homepage.\nPlease reconnect from the homepage.", PortalLocale.T("빠른 접속 앱을 다시 설치한 뒤 홈페이지에서 연결해 주세요.\n홈페이지에서 다시 연결해 주세요."));
        } finally { PortalLocale.Set(before); }
    }
    [Fact] public void AttachRetranslatesLabelsButNotInputs() {
        string before = PortalLocale.Language, text = "홈페이지에서 다시 연결해 주세요.";
        using (var panel = new Panel()) {
            // Inputs and combo boxes keep their text, and the "no-translate" tag opts a label out.
            var label = new Label { Text = text }; var input = new TextBox { Text = text }; var combo = new ComboBox { Text = text }; var kept = new Label { Text = text, Tag = "no-translate" };
            panel.Controls.AddRange(new Control[] { label, input, combo, kept }); PortalLocale.Attach(panel);
            try {
                PortalLocale.Set("en"); Assert.Equal("Please reconnect from the homepage.", label.Text); Assert.Equal(new[] { text, text, text }, new[] { input.Text, combo.Text, kept.Text });
                // Switching back to ko restores the source text, so the original is kept.
                PortalLocale.Set("ko"); Assert.Equal(text, label.Text);
            } finally { PortalLocale.Set(before); }
        }
    }
    [Fact] public void WebScriptHoldsLanguageDataAndRuntime() {
        string script = PortalLocale.WebScript();
        // The language assignment must come first, before the data object.
        Assert.StartsWith("window.portalNativeLanguage='" + PortalLocale.Language + "';window.PortalLocaleData={", script);
        Assert.Contains("\"quavito 빠른 접속\": [", script); Assert.Contains("MutationObserver", script);
    }
}
