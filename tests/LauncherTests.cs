/*
 * Tests for Program. They check which exit codes get reported, when data/config/ui-language.json
 * selects English, and that Launch returns 2 when the runtime or the script is missing. An
 * end-to-end run copies the launcher assembly into a laid-out root, starts it under mono with and
 * without OLIVIA_PORT, and checks the startup log. Each test builds its own temporary root with
 * Layout.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class LauncherTests
{
    /// <summary>
    /// Four directories above the test binaries; Layout copies each part from here using the same
    /// relative path.
    /// </summary>
    static readonly string Stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
    const string Runtime = "runtime/python-3.12.10-embed-amd64/pythonw.exe";
    const string Script = "app/launcher/version_launcher.py";

    // A fresh install root, TEMP/app, with the chosen stand-ins laid out beside it as the launcher expects.
    static string Layout(params string[] parts)
    {
        // A fresh GUID gives every call its own directory, so tests never see each other's files.
        string top = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(top, "app"));
        foreach (string part in parts) {
            // A part such as runtime/python-3.12.10-embed-amd64/pythonw.exe needs its parent
            // directories before File.Copy can write it.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(top, part)));
            File.Copy(Path.Combine(Stubs, part), Path.Combine(top, part));
        }
        // Parts are relative to top, so runtime ends up beside app rather than inside it.
        return Path.Combine(top, "app");
    }

    [Fact]
    public void ReportsEveryCodeButZeroAndMinusOne()
    {
        Assert.False(Program.ShouldReport(0));
        Assert.False(Program.ShouldReport(-1));
        Assert.True(Program.ShouldReport(2));
        Assert.True(Program.ShouldReport(5));
    }

    [Fact]
    public void SpeaksEnglishOnlyWhereThePreferenceSaysSo()
    {
        string root = Layout();
        Assert.False(Program.EnglishInterface(root));
        string preference = Path.Combine(root, "data", "config", "ui-language.json");
        Directory.CreateDirectory(Path.GetDirectoryName(preference));
        File.WriteAllText(preference, "{\"language\": \"zh\"}");
        Assert.False(Program.EnglishInterface(root));
        File.WriteAllText(preference, "{\"language\": \"en\"}");
        Assert.True(Program.EnglishInterface(root));
    }

    [Fact]
    public void LaunchReturnsTwoWhereTheRuntimeOrTheScriptIsMissing()
    {
        Assert.Equal(2, Program.Launch(Layout(Script), "8899"));
        Assert.Equal(2, Program.Launch(Layout(Runtime), "8899"));
    }

    [Fact]
    public void StartsTheAppOnThePortFromOliviaPort()
    {
        string root = Layout(Runtime, Script);
        File.Copy(typeof(Program).Assembly.Location, Path.Combine(root, "Launcher.exe"));
        // With null, OLIVIA_PORT is absent, and the first log line expects the default 8899.
        foreach (string port in new[] { null, "9100" }) {
            ProcessStartInfo info = new ProcessStartInfo("mono", Program.Quote(Path.Combine(root, "Launcher.exe")));
            info.UseShellExecute = false;
            // This drops any inherited value, so the null case really runs without the variable.
            info.EnvironmentVariables.Remove("OLIVIA_PORT");
            if (port != null) info.EnvironmentVariables["OLIVIA_PORT"] = port;
            using (Process process = Process.Start(info)) {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
        // One line per run, in run order; the cwd shows the process ran in the app folder.
        Assert.Equal(new[] { "port=8899 OLIVIA_PORT=8899 cwd=" + root, "port=9100 OLIVIA_PORT=9100 cwd=" + root },
            File.ReadAllLines(Path.Combine(root, "data", "logs", "startup.log")));
        // A non-numeric port still yields 2, even though both files are present.
        Assert.Equal(2, Program.Launch(root, "abc"));
    }
}
