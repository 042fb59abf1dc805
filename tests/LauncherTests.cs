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
    /// <summary>
    /// 32 repeats of "0f" give a 64-character ticket.
    /// </summary>
    static readonly string ticket = String.Concat(Enumerable.Repeat("0f", 32));
    /// <summary>Puts the launcher and the stand-ins in a new folder, with the given client script if any, and starts it with a link.</summary>
    static Process Launch(string folder, string client = null) {
        Directory.CreateDirectory(folder); File.Copy(typeof(PortalLocale).Assembly.Location, Path.Combine(folder, "SelteBex-UI.exe"));
        // Needs a Unix cp on PATH to copy the runtime and apps folders.
        Process.Start("cp", "-r \"" + Stubs + "/runtime\" \"" + Stubs + "/apps\" \"" + folder + "\"").WaitForExit();
        if (client != null) File.WriteAllText(Path.Combine(folder, "apps", "guest", "client.cjs"), client);
        // Runs under mono from the new folder, with the link as its only argument.
        return Process.Start(new ProcessStartInfo("mono", "SelteBex-UI.exe seltebex://connect/" + ticket) { WorkingDirectory = folder, UseShellExecute = false });
    }
    [Fact] public void LinkStartsWorkerAndConnectsWithTicket() {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), log = Path.Combine(folder, "guest-client.log");
        using (var launcher = Launch(folder)) {
            // Polls up to 100 × 200 ms, about 20 seconds, and the launcher is killed either way.
            try { for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).Contains("connect " + ticket)); i++) Thread.Sleep(200); Assert.Contains("connect " + ticket, File.Exists(log) ? File.ReadAllText(log) : ""); }
            finally { launcher.Kill(); }
        }
    }
    /// <summary>
    /// A launcher still running after 8 seconds counts as showing the box, and exit 0 must end it
    /// within the same time.
    /// </summary>
    [Fact] public void WorkerErrorKeepsLauncherOnItsBoxAndPlainExitEndsIt() {
        // Blank lines before the error keep the launcher reading after the worker has exited: the box must still come.
        using (var launcher = Launch(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), "const fs = require('fs'); fs.writeSync(1, '\\n'.repeat(200000) + JSON.stringify({ type: 'error', message: '오류' }) + '\\n'); process.exit(1);"))
            try { Assert.False(launcher.WaitForExit(8000)); } finally { launcher.Kill(); }
        using (var launcher = Launch(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), "process.exit(0);")) Assert.True(launcher.WaitForExit(8000));
    }
    [Fact] public void TranslatorFollowsCatalogAndTranslatesEachLine() {
        var translator = new PortalTextTranslator(new Dictionary<string, string[]> { { "가", new[] { "甲", "", "A" } }, { "나", new[] { "乙", "b", "B" } } });
        // Index -1 and null text pass through unchanged.
        Assert.Equal("가", translator.T("가", -1)); Assert.Null(translator.T(null, 2));
        // An empty entry and an unknown text both fall back to the source text.
        Assert.Equal("A", translator.T("가", 2)); Assert.Equal("가", translator.T("가", 1)); Assert.Equal("다", translator.T("다", 2));
        Assert.Equal("A\nB", translator.T("가\n나", 2));
    }
}
