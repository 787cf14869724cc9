using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the host program (example/) as its own process, with a clean data folder unless one is given.
public static class HostRun
{
    // No request leaves this machine: the game's fixed addresses go to a closed local port unless a test maps them.
    [ModuleInitializer]
    internal static void Offline()
    {
        // Set only when empty, so a map given from outside takes precedence.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TANKS_URL_MAP")))
            Environment.SetEnvironmentVariable("TANKS_URL_MAP", "https://docs.google.com/=http://127.0.0.1:9/;http://api.dordevel.org/=http://127.0.0.1:9/");
    }

    // A new start of the program in this process: the game's start does its one-time work again, the database ping too (for the player signed in now).
    public static void Start()
    {
        // Clears the static instances so Start repeats its one-time work; the live ping object is
        // destroyed before its field is cleared, so two pings never run at once.
        typeof(GameStart).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        var ping = typeof(DataBasePing).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
        if (ping.GetValue(null) is DataBasePing running) UnityEngine.Object.Destroy(running.gameObject);
        ping.SetValue(null, null);
        Host.Start();
    }

    public static string Run(string commands, string dataPath = null)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        // Each run gets a fresh data folder unless the caller passes one to reuse saved state.
        info.Environment["TANKS_DATA_PATH"] = dataPath ?? NewDataPath();
        using (var process = Process.Start(info))
        {
            // One command per line, ending with quit; closing input means the child never waits
            // for more.
            process.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
            process.StandardInput.Close();
            // Output is read to the end before WaitForExit, so a full pipe cannot stall the child.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    public static string NewDataPath()
    {
        var path = Path.Combine(Path.GetTempPath(), "tanks-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }
}
