/*
 * Runs Player.dll under dotnet as a child process, writes the given commands to its standard input
 * and returns everything it printed. Play, PlayWith and PlayArgs all go through Run, which points
 * GAME_DATA_DIR at the test's folder, fixes GAME_RANDOM_SEED at 1 and then applies any caller
 * variables. Run appends a final quit and saves the child's standard error as stderr.log in that
 * same folder, where tests read it after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

// Runs the player program as a player would: a data folder, commands on standard input, the screen text back.
public static class GameRun
{
    public static string Read(string dir, string file)
    {
        var p = Path.Combine(dir, file);
        // A missing file reads as an empty string instead of throwing.
        return File.Exists(p) ? File.ReadAllText(p) : "";
    }

    public static Newtonsoft.Json.Linq.JObject User(string dir) { return (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.Linq.JObject.Parse(Read(dir, "save.json"))["user"]; }

    public static string NewDataDir()
    {
        // The "N" format gives 32 hex digits with no hyphens, so each call gets its own fresh
        // folder under the temp path.
        var dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Play(string dataDir, params string[] commands) { return PlayWith(null, dataDir, commands); }

    public static string PlayWith(IDictionary<string, string> env, string dataDir, params string[] commands) { return Run("", env, dataDir, commands); }

    /// <summary>
    /// The leading space keeps the extra arguments apart from the dll path, since both go into one
    /// argument string.
    /// </summary>
    public static string PlayArgs(string args, string dataDir, params string[] commands) { return Run(" " + args, null, dataDir, commands); }

    public static string Run(string args, IDictionary<string, string> env, string dataDir, string[] commands)
    {
        var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll") + args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        psi.Environment["GAME_DATA_DIR"] = dataDir;
        psi.Environment["GAME_RANDOM_SEED"] = "1";
        // Caller variables are applied after the defaults, so they can replace the data folder or
        // the seed.
        if (env != null) foreach (var kv in env) psi.Environment[kv.Key] = kv.Value;
        using (var p = Process.Start(psi))
        {
            // Standard error is drained in the background before any input is written, so the
            // child cannot stall on a full error pipe while standard output is read synchronously
            // below.
            var err = p.StandardError.ReadToEndAsync();
            foreach (var c in commands) p.StandardInput.WriteLine(c);
            // Without this quit the child would keep waiting for input, and ReadToEnd would never
            // see standard output close.
            p.StandardInput.WriteLine("quit");
            var output = p.StandardOutput.ReadToEnd();
            // Waits at most 120000 ms, which is two minutes.
            p.WaitForExit(120000);
            // Each run overwrites stderr.log, so it holds only the latest run's error output.
            File.WriteAllText(Path.Combine(dataDir, "stderr.log"), err.Result);
            return output;
        }
    }
}
