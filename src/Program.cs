/*
 * Starts a bundled embedded Python runtime with a launcher script from the executable's folder,
 * waits for it to exit, and returns its exit code. Main picks the port from OLIVIA_PORT or falls
 * back to 8899, then calls Launch. Exceptions are turned into exit codes, and any code other than
 * 0 or -1 shows an error dialog. The dialog is in Chinese unless the UI language file asks for
 * English.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

internal static class Program
{
    internal static bool ShouldReport(int code)
    {
        // Both 0 and -1 count as no failure; every other code, including 2 for missing files,
        // shows the dialog.
        return code != 0 && code != -1;
    }

    internal static bool EnglishInterface(string root)
    {
        try {
            string preference = Path.Combine(root, "data", "config", "ui-language.json");
            // This is a plain substring match, so the file must contain exactly "language": "en"
            // with that spacing.
            return File.Exists(preference) && File.ReadAllText(preference).Contains("\"language\": \"en\"");
        }
        catch (Exception) {
            return false;
        }
    }

    internal static string Quote(string value)
    {
        // Only double quotes are escaped; backslashes pass through unchanged.
        return "\"" + value.Replace("\"", "\\\"") + "\"";
    }

    internal static int Launch(string root, string port)
    {
        // The runtime sits in a folder beside the install root, hence the ".." before normalising.
        string python = Path.GetFullPath(Path.Combine(root, "..\\runtime\\python-3.12.10-embed-amd64\\pythonw.exe"));
        string script = Path.Combine(root, "launcher\\version_launcher.py");
        if (!File.Exists(python)) {
            return 2;
        }
        if (!File.Exists(script)) {
            return 2;
        }
        ProcessStartInfo info = new ProcessStartInfo(python, Quote(script) + " --install-root " + Quote(root) + " start --port " + Quote(port));
        info.WorkingDirectory = root;
        info.UseShellExecute = false;
        info.CreateNoWindow = true;
        info.WindowStyle = ProcessWindowStyle.Hidden;
        info.EnvironmentVariables["OLIVIA_PORT"] = port;
        using (Process process = Process.Start(info)) {
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    [STAThread]
    private static int Main()
    {
        int code;
        string installRoot = null;
        try {
            installRoot = Path.GetDirectoryName(Application.ExecutablePath);
            string port = Environment.GetEnvironmentVariable("OLIVIA_PORT");
            if (string.IsNullOrEmpty(port)) port = "8899";
            code = Launch(installRoot, port);
        }
        catch (System.ComponentModel.Win32Exception error) {
            // If Process.Start fails, its Win32 error number becomes the exit code.
            code = error.NativeErrorCode;
        }
        catch (Exception) {
            code = 2;
        }
        if (ShouldReport(code)) {
            string message = "Olivia 启动失败（错误码 " + code + "）。\r\n请将安装目录 data\\logs 下的启动日志提供给维护者。";
            if (installRoot != null && EnglishInterface(installRoot)) {
                message = "Olivia failed to start (error code " + code + ").\r\nPlease send the startup logs in the data\\logs folder of the installation to the maintainer.";
            }
            MessageBox.Show(message, "Olivia", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        return code;
    }
}
