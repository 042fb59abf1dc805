using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

public class LauncherTests
{
    internal static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs"));
    [Fact] public void LinkStartsWorkerAndConnectsWithTicket() {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), ticket = String.Concat(Enumerable.Repeat("0f", 32)), log = Path.Combine(folder, "guest-client.log");
        Directory.CreateDirectory(folder); File.Copy(typeof(PortalLocale).Assembly.Location, Path.Combine(folder, "SelteBex-UI.exe"));
        Process.Start("cp", "-r \"" + Stubs + "/runtime\" \"" + Stubs + "/apps\" \"" + folder + "\"").WaitForExit();
        using (var launcher = Process.Start(new ProcessStartInfo("mono", "SelteBex-UI.exe seltebex://connect/" + ticket) { WorkingDirectory = folder, UseShellExecute = false })) {
            try { for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("connect " + ticket)); i++) Thread.Sleep(200); Assert.Contains("connect " + ticket, File.Exists(log) ? File.ReadAllText(log) : ""); }
            finally { launcher.Kill(); }
        }
    }
    [Fact] public void TranslatorFollowsCatalogAndTranslatesEachLine() {
        var translator = new PortalTextTranslator(new Dictionary<string, string[]> { { "가", new[] { "甲", "", "A" } }, { "나", new[] { "乙", "b", "B" } } });
        Assert.Equal("가", translator.T("가", -1)); Assert.Null(translator.T(null, 2));
        Assert.Equal("A", translator.T("가", 2)); Assert.Equal("가", translator.T("가", 1)); Assert.Equal("다", translator.T("다", 2));
        Assert.Equal("A\nB", translator.T("가\n나", 2));
    }
}
