using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Drives the player as a user would: a command script on standard input, its output read back.</summary>
public static class PlayerRun
{
    /// <summary>A fresh working folder: a phone with no saved PlayerPrefs and a new player on the server.</summary>
    public static string NewPhone()
    {
        string dir = Path.Combine(Path.GetTempPath(), "orchard-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Runs the player in dir on the script; env holds "NAME=value" settings of the stand-ins.
    /// Returns standard output, then what the engine printed to standard error.</summary>
    public static string Run(string dir, string script, params string[] env)
    {
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
        {
            WorkingDirectory = dir,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (string e in env)
        {
            int eq = e.IndexOf('=');
            psi.Environment[e.Substring(0, eq)] = e.Substring(eq + 1);
        }
        using var p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        p.StandardInput.Write(script.Replace("\r", ""));
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output + err.Result;
    }

    /// <summary>Asserts each part appears in the output, each after the one before.</summary>
    public static void InOrder(string output, params string[] parts)
    {
        int at = 0;
        foreach (string p in parts)
        {
            int i = output.IndexOf(p, at, StringComparison.Ordinal);
            Assert.True(i >= 0, "missing, or out of order: " + p + "\n--- output ---\n" + output);
            at = i + p.Length;
        }
    }

    /// <summary>Sets the server stand-in's saved player in the phone's folder, as hours of play would have left it.</summary>
    public static void EditServer(string dir, Action<JObject> edit)
    {
        string file = Path.Combine(dir, "GameServerState.json");
        JObject p = JObject.Parse(File.ReadAllText(file));
        edit(p);
        File.WriteAllText(file, p.ToString());
    }

    /// <summary>A first start on a new phone: agree to the guidelines and play the tutorial to its end.</summary>
    public static string NewPhoneAfterTutorial()
    {
        string dir = NewPhone();
        Run(dir, TutorialScript);
        return dir;
    }

    /// <summary>Agree to the guidelines, then each tutorial step: taps on the help panel or, through the guide
    /// mask, on the target it highlights (drop, heap, accelerate button, apple, sell), to game/tutorial/finish.</summary>
    public const string TutorialScript = @"tap MainCanvas/ProtectionGuidelinesUI/okBtn
tap MainCanvas/HelpUI/helpInfoGroup/helpInfoGroupBgBtn
tap MainCanvas/GuideMask
wait 2
tap MainCanvas/GuideMask
wait 2
tap MainCanvas/GuideMask
wait 3
tap MainCanvas/GuideMask
wait 2
tap MainCanvas/GuideMask
wait 3
tap MainCanvas/GuideMask
wait 5
tap MainCanvas/HelpUI/helpInfoGroup/helpInfoGroupBgBtn
wait 2
";
}
