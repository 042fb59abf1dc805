/*
 * Runs a hidden launcher that takes a 64-hex-digit ticket from a protocol link, keeps one instance
 * per session, and passes the ticket to a script worker as JSON lines on its stdin. Later launches
 * send their ticket through a named pipe to the running instance instead. PortalBrand supplies the
 * dark theme, clipboard copy, logo and autostart through a scheduled task or the Run key.
 * PortalLocale picks the UI language from a text file and loads a translation catalog from
 * embedded resources. It retranslates each attached control whenever the control's text or the
 * language changes, and its Show overloads translate message-box text the same way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

internal class SelteBexGuest : Form
{
    private const string Pipe = "SelteBex.Quick.Home.v2";
    [STAThread] static void Main(string[] args) {
        Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false);
        // A ticket is taken only when there is exactly one argument and it matches the link
        // pattern in full; the trailing slash is optional. Any other command line leaves ticket
        // null.
        string ticket = null; if (args.Length == 1) { var m = Regex.Match(args[0], "^seltebex://connect/([a-f0-9]{64})/?$"); if (m.Success) ticket = m.Groups[1].Value; }
        // Without a ticket, the homepage opens in the shell's browser and the process exits
        // without creating the mutex.
        if (ticket == null) { Process.Start(new ProcessStartInfo("https://seltebex.example/#guest-connect") { UseShellExecute = true }); return; }
        // The Local mutex is per session, and the using block holds ownership for the whole
        // Application.Run. If created is false, another instance already owns it.
        bool created; using (new Mutex(true, @"Local\SelteBex.Guest", out created)) {
            // A second instance only forwards its ticket as one line and exits. If no server
            // answers within 3000 ms, or writing fails, the user is told to close the app and
            // reconnect.
            if (!created) { try { using (var p = new NamedPipeClientStream(".", Pipe, PipeDirection.Out)) { p.Connect(3000); using (var w = new StreamWriter(p)) { w.WriteLine(ticket); w.Flush(); } } } catch { PortalLocale.Show("빠른 접속 앱을 닫은 뒤 홈페이지에서 다시 연결해 주세요.", "quavito"); } return; }
            Application.Run(new SelteBexGuest(ticket));
        }
    }
    private readonly string ticket; private Process worker; private string failure; private bool ending;
    /// <summary>
    /// The form is 1×1, fully transparent and placed off screen, and Shown hides it, so it only
    /// exists to run the message loop. On close, ending stops the pipe loop, and the worker gets a
    /// close action before its stdin is closed. Errors are ignored there because the worker may
    /// never have started.
    /// </summary>
    private SelteBexGuest(string value) { ticket = value; Text = "quavito 빠른 접속"; ShowInTaskbar = false; Opacity = 0; Size = new Size(1, 1); StartPosition = FormStartPosition.Manual; Location = new Point(-10000, -10000); Shown += (s, e) => { Hide(); StartWorker(); Listen(); }; FormClosed += (s, e) => { ending = true; try { worker.StandardInput.WriteLine("{\"action\":\"close\"}"); worker.StandardInput.Close(); } catch { } }; }
    private void Listen() {
        // The loop checks ending only between connections, because WaitForConnection blocks until
        // a client arrives.
        Task.Run(() => { while (!ending) try {
            var security = new PipeSecurity();
            // The pipe's access rule grants full control only to the current user's SID, and a new
            // server is built for each connection with at most one instance.
            security.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));
            // Only the first line of each connection is read. A line of exactly 64 lowercase hex
            // digits makes the worker receive an open action, and anything else is dropped.
            using (var server = new NamedPipeServerStream(Pipe, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0, security)) { server.WaitForConnection(); using (var reader = new StreamReader(server)) { var value = reader.ReadLine(); if (value != null && Regex.IsMatch(value, "^[a-f0-9]{64}$")) try { worker.StandardInput.WriteLine("{\"action\":\"open\"}"); } catch { } } }
        } catch { if (!ending) Thread.Sleep(250); } });
    }
    private void StartWorker() {
        try {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The script path is wrapped in quotes so that an install folder containing spaces
            // stays one argument. All three streams are redirected so that stdin can carry
            // commands and both outputs can be read.
            worker = new Process { StartInfo = new ProcessStartInfo(Path.Combine(root, "runtime", "SelteBex-Runtime.exe"), '"' + Path.Combine(root, "apps", "guest", "client.cjs") + '"') { WorkingDirectory = root, UseShellExecute = false, CreateNoWindow = true, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8 }, EnableRaisingEvents = true };
            // Each stdout line is parsed as a flat JSON object of strings. A line with type
            // "error" stores its message for the exit handler. Lines that are not JSON, or that
            // lack a type or message key, throw and are skipped.
            worker.OutputDataReceived += (s, e) => { if (e.Data != null) try { var item = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(e.Data); if (item["type"] == "error") failure = item["message"]; } catch { } };
            // The empty handler still drains stderr once BeginErrorReadLine starts, so a full
            // stderr pipe cannot stall the worker.
            worker.ErrorDataReceived += (s, e) => { };
            // Exited runs on a pool thread, so the error box and Close are marshalled to the UI
            // thread. When the worker exits, the launcher exits too. Exited can come before the
            // last stdout lines are read; WaitForExit() waits for the end of the output first.
            worker.Exited += (s, e) => { worker.WaitForExit(); if (!IsDisposed) BeginInvoke(new Action(() => { if (failure != null) PortalLocale.Show(failure + "\n홈페이지에서 다시 연결해 주세요.", "quavito 빠른 접속"); Close(); })); };
            // Asynchronous reads start right after Start so that no early output is left unread.
            worker.Start(); worker.BeginOutputReadLine(); worker.BeginErrorReadLine();
            // The connect command is the first stdin line, and it carries the ticket serialized as
            // JSON.
            worker.StandardInput.WriteLine(new JavaScriptSerializer().Serialize(new Dictionary<string, string> { { "action", "connect" }, { "ticket", ticket } }));
        } catch { PortalLocale.Show("빠른 접속 앱을 다시 설치한 뒤 홈페이지에서 연결해 주세요.", "quavito"); Close(); }
    }
}
internal static class PortalBrand {
    /// <summary>
    /// Background is used for forms and most controls, and Surface for text boxes and combo boxes.
    /// </summary>
    public static readonly Color Background = Color.FromArgb(30, 32, 39), Surface = Color.FromArgb(39, 42, 51), Text = Color.FromArgb(232, 231, 239), Accent = Color.FromArgb(197, 178, 237);
    [DllImport("dwmapi.dll")] private static extern int DwmSetWindowAttribute(IntPtr window, int attribute, ref int value, int size);
    /// <summary>
    /// SetDataObject with copy set to true keeps the text after exit and retries 5 times, 100 ms
    /// apart. ExternalException means the clipboard stayed busy, and ThreadStateException means the
    /// caller is not on an STA thread. Null or empty text is ignored.
    /// </summary>
    public static void CopyText(string text) { if (String.IsNullOrEmpty(text)) return; try { Clipboard.SetDataObject(text, true, 5, 100); } catch (ExternalException) { PortalLocale.Show("다른 프로그램이 클립보드를 사용 중입니다. 잠시 후 다시 복사해 주세요.", "quavito", MessageBoxButtons.OK, MessageBoxIcon.Information); } catch (ThreadStateException) { PortalLocale.Show("복사하지 못했습니다. 창을 다시 열고 시도해 주세요.", "quavito"); } }
    public static void Theme(Control control) {
        // Theme walks the whole control tree depth-first. Controls added later are not themed.
        control.BackColor = control is TextBoxBase || control is ComboBox ? Surface : Background; control.ForeColor = Text;
        var button = control as Button; if (button != null) { button.UseVisualStyleBackColor = false; button.BackColor = Color.FromArgb(70, 59, 91); button.ForeColor = Text; button.FlatStyle = FlatStyle.Flat; button.FlatAppearance.BorderColor = Color.FromArgb(99, 83, 127); button.FlatAppearance.MouseOverBackColor = Color.FromArgb(89, 73, 116); }
        var combo = control as ComboBox; if (combo != null) combo.FlatStyle = FlatStyle.Flat;
        foreach (Control child in control.Controls) Theme(child);
    }
    /// <summary>
    /// Dark attaches translation before theming. A missing icon is ignored.
    /// </summary>
    public static void Dark(Form form) {
        PortalLocale.Attach(form); Theme(form);
        try { form.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
        Action title = () => { try { int on = 1; DwmSetWindowAttribute(form.Handle, 20, ref on, 4); } catch { } };
        // The window attribute needs a handle. If the form has none yet, the call waits for
        // HandleCreated.
        if (form.IsHandleCreated) title(); else form.HandleCreated += (s, e) => title();
    }
    /// <summary>
    /// Logo returns null when the resource is absent, and Apply then adds no logo.
    /// </summary>
    public static Image Logo() { var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("SelteBex.Logo"); return s == null ? null : Image.FromStream(s); }
    /// <summary>
    /// The logo is placed 105 px from the right edge and anchored top-right so that it follows
    /// resizes. BringToFront draws it above controls in the same area.
    /// </summary>
    public static void Apply(Form f) { Dark(f); var logo = Logo(); if (logo != null) { var p = new PictureBox { Image = logo, SizeMode = PictureBoxSizeMode.Zoom, Location = new Point(f.ClientSize.Width - 105, 8), Size = new Size(88, 100), Anchor = AnchorStyles.Top | AnchorStyles.Right }; f.Controls.Add(p); p.BringToFront(); } }
    private static int TaskCommand(string args) {
        // Both outputs are read to the end before WaitForExit so that a full redirected pipe
        // cannot block schtasks while it is being waited on.
        using (var process = Process.Start(new ProcessStartInfo("schtasks.exe", args) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true })) { process.StandardOutput.ReadToEnd(); process.StandardError.ReadToEnd(); process.WaitForExit(); return process.ExitCode; }
    }
    /// <summary>
    /// The "SelteBexClientUI" name uses a scheduled task; a query exit code of 0 means the task
    /// exists. Any other name uses the per-user Run key.
    /// </summary>
    public static bool AutoStart(string name) { if (name == "SelteBexClientUI") return TaskCommand("/Query /TN SelteBexClientUI") == 0; using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run")) return key != null && key.GetValue(name) != null; }
    public static void AutoStart(string name, bool enabled) {
        // The task runs at logon, interactively, with the highest run level, and /F replaces an
        // existing task. The escaped quotes make the /TR value a quoted exe path, so spaces
        // survive. A nonzero exit code from create or delete shows a message.
        if (name == "SelteBexClientUI") { string command = enabled ? "/Create /TN SelteBexClientUI /SC ONLOGON /IT /RL HIGHEST /F /TR \"\\\"" + Application.ExecutablePath + "\\\"\"" : "/Delete /TN SelteBexClientUI /F"; if (TaskCommand(command) != 0) PortalLocale.Show("자동 실행 설정을 적용하지 못했습니다.", "quavito"); return; }
        // The Run value holds the quoted exe path. Deleting with throwOnMissingValue false makes
        // turning off an absent entry a no-op.
        using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run")) if (enabled) key.SetValue(name, "\"" + Application.ExecutablePath + "\""); else key.DeleteValue(name, false);
    }
}
internal static class PortalLocale {
    private static string Read() {
        // The install folder is checked first and then ProgramData\SelteBex. The first file holding
        // a known code wins, and a BOM, spaces or newlines are trimmed off. Otherwise the language
        // is Korean.
        foreach (var root in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SelteBex") }) try { string value = File.ReadAllText(Path.Combine(root, "seltebex-language.txt")).Trim('\uFEFF', ' ', '\r', '\n'); if (Codes.Contains(value)) return value; } catch { }
        return "ko";
    }
    /// <summary>
    /// Field initializers run in textual order, so Codes must come before current (Read uses it),
    /// and catalog before translator.
    /// </summary>
    public static readonly string[] Codes = { "ko", "zh-CN", "vi", "en" };
    private static string current = Read();
    private static Dictionary<string, string[]> catalog = Load();
    private static readonly PortalTextTranslator translator = new PortalTextTranslator(catalog);
    /// <summary>
    /// source maps a control to [original text, text last set by translation]. attached keeps
    /// Attach from subscribing the same control twice.
    /// </summary>
    private static readonly Dictionary<Control, string[]> source = new Dictionary<Control, string[]>();
    private static readonly HashSet<Control> attached = new HashSet<Control>();
    public static string Language { get { return current; } }
    /// <summary>
    /// Each resource line has four tab-separated Base64 fields decoded as UTF-8. The first field is
    /// the key and the other three are its values. Lines with another field count, bad Base64 or an
    /// empty key are skipped, and a later duplicate key overwrites an earlier one. A missing
    /// resource gives an empty catalog.
    /// </summary>
    private static Dictionary<string, string[]> Load() {
        var result = new Dictionary<string, string[]>();
        using (var stream = typeof(PortalLocale).Assembly.GetManifestResourceStream("SelteBex.UiLocales")) {
            if (stream == null) return result;
            using (var reader = new StreamReader(stream)) {
                string line;
                while ((line = reader.ReadLine()) != null) { string[] parts = line.Split('\t'); if (parts.Length != 4) continue;
                    try { string[] values = parts.Select(x => Encoding.UTF8.GetString(Convert.FromBase64String(x))).ToArray(); if (values[0].Length > 0) result[values[0]] = values.Skip(1).ToArray(); } catch (FormatException) { }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// The index is the language's position minus one, so ko gives -1, zh-CN 0, vi 1 and en 2,
    /// matching the three values stored after each key.
    /// </summary>
    public static string T(string text) { return translator.T(text, Array.IndexOf(Codes, current) - 1); }
    /// <summary>
    /// Unknown codes are ignored. Saving the choice can fail silently, and the language then
    /// changes only for this run. Every live attached control is retranslated.
    /// </summary>
    public static void Set(string code) { if (!Codes.Contains(code)) return; current = code; try { File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seltebex-language.txt"), code, Encoding.UTF8); } catch { } foreach (Control control in attached.ToArray()) if (!control.IsDisposed) Translate(control); }
    private static void Translate(Control control) {
        // Combo boxes, editable text boxes and controls tagged no-translate keep their text.
        if (control is ComboBox || (control is TextBoxBase && !((TextBoxBase)control).ReadOnly) || Object.Equals(control.Tag, "no-translate")) return;
        // If the current text differs from the last translation, the app set new text, so that
        // text becomes the new original. Example: source holds ["A","B"], and the app sets "C", so
        // values become ["C","C"] before translating.
        string[] values; if (!source.TryGetValue(control, out values) || control.Text != values[1]) values = new[] { control.Text, control.Text };
        // Setting Text raises TextChanged and re-enters Translate. That pass finds Text equal to
        // values[1], recomputes the same translation and sets nothing, which ends the recursion.
        values[1] = T(values[0]); source[control] = values; if (control.Text != values[1]) control.Text = values[1];
    }
    public static void Attach(Control control) {
        if (!attached.Add(control)) return;
        // ControlAdded attaches controls created later, and Disposed drops the control from both
        // tables.
        Translate(control); control.TextChanged += (s, e) => Translate(control); control.ControlAdded += (s, e) => Attach(e.Control);
        control.Disposed += (s, e) => { attached.Remove(control); source.Remove(control); }; foreach (Control child in control.Controls) Attach(child);
    }
    public static void Picker(Form form) {
        int height = form.ClientSize.Height;
        // Bounds are saved before the resize and restored after it, so that bottom-anchored
        // controls are not moved down by the extra 42 px.
        var before = form.Controls.Cast<Control>().ToDictionary(c => c, c => c.Bounds);
        form.ClientSize = new Size(form.ClientSize.Width, height + 42);
        foreach (var item in before) item.Key.Bounds = item.Value;
        // The picker sits in the new strip at the old client height. Its left edge is at least 120
        // px, so it does not cover the label on narrow forms.
        var choice = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150, Left = Math.Max(120, form.ClientSize.Width - 175), Top = height + 7,
            Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        // The display names follow the order of Codes, so SelectedIndex maps straight to a code.
        choice.Items.AddRange(new object[] { "한국어", "简体中文", "Tiếng Việt", "English" }); choice.SelectedIndex = Array.IndexOf(Codes, current);
        choice.SelectedIndexChanged += (s, e) => Set(Codes[choice.SelectedIndex]);
        form.Controls.Add(new Label { Text = "Language", AutoSize = true, Left = 25, Top = height + 10, Anchor = AnchorStyles.Bottom | AnchorStyles.Left }); form.Controls.Add(choice);
    }
    public static string WebScript() {
        var assembly = typeof(PortalLocale).Assembly;
        using (var dataStream = assembly.GetManifestResourceStream("SelteBex.UiJson"))
        using (var runtimeStream = assembly.GetManifestResourceStream("SelteBex.UiRuntime")) {
            // If either resource is missing, an empty script is returned.
            if (dataStream == null || runtimeStream == null) return "";
            // The script sets the current language and the catalog data before appending the
            // runtime code, so that code runs with both already defined.
            return "window.portalNativeLanguage='" + current + "';window.PortalLocaleData=" + new StreamReader(dataStream).ReadToEnd() + ";" + new StreamReader(runtimeStream).ReadToEnd();
        }
    }
    /// <summary>
    /// Each Show overload translates the message and title with T before passing them to MessageBox
    /// unchanged.
    /// </summary>
    public static DialogResult Show(string message) { return MessageBox.Show(T(message)); }
    public static DialogResult Show(string message, string title) { return MessageBox.Show(T(message), T(title)); }
    public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(T(message), T(title), buttons, icon); }
    public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton button) { return MessageBox.Show(T(message), T(title), buttons, icon, button); }
    public static DialogResult Show(IWin32Window owner, string message) { return MessageBox.Show(owner, T(message)); }
    public static DialogResult Show(IWin32Window owner, string message, string title) { return MessageBox.Show(owner, T(message), T(title)); }
    public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(owner, T(message), T(title), buttons, icon); }
    public static DialogResult Show(IWin32Window owner, string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton button) { return MessageBox.Show(owner, T(message), T(title), buttons, icon, button); }
}
