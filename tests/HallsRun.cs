using System.Diagnostics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One working folder for a test: halls runs in it through stubs/halls as a user starts it, and
// /ctrl_relay_serial/ is set aside for the test and put back as it was found.
public sealed class HallsRun : IDisposable
{
    public static readonly string Repo = FindRepo();
    public const string Relay = "/ctrl_relay_serial/";
    static readonly string Aside = "/ctrl_relay_serial.aside";
    public readonly string Home = Directory.CreateTempSubdirectory("halls").FullName;
    public readonly List<string> Dialogs = new();

    public HallsRun()
    {
        if (Directory.Exists(Relay))
        {
            Directory.Move(Relay.TrimEnd('/'), Aside);
        }
    }

    public void Dispose()
    {
        if (Directory.Exists(Relay))
        {
            Directory.Delete(Relay, true);
        }
        if (Directory.Exists(Aside))
        {
            Directory.Move(Aside, Relay.TrimEnd('/'));
        }
        Directory.Delete(Home, true);
    }

    // Runs halls with the argument, pressing the keys on each dialog until it ends, and gives its
    // exit code; Dialogs gets each dialog's title. line: false starts halls.exe without the line.
    public int Run(string? arg, string keys = "Return", bool line = true)
    {
        var start = new ProcessStartInfo(line ? Path.Combine(Repo, "stubs/halls") : "mono");
        if (!line)
        {
            start.ArgumentList.Add(Path.Combine(Repo, "src/bin/Debug/net48/halls.exe"));
        }
        start.WorkingDirectory = Home;
        start.Environment["HALLS_HOME"] = Home;
        if (arg != null)
        {
            start.ArgumentList.Add(arg);
        }
        var before = Windows();
        var pressed = new Dictionary<string, DateTime>();
        var deadline = DateTime.Now.AddSeconds(90);
        using var halls = Process.Start(start)!;
        while (!halls.WaitForExit(200))
        {
            foreach (var window in Windows().Except(before))
            {
                if (!pressed.ContainsKey(window))
                {
                    Dialogs.Add(Xdotool("getwindowname", window).Trim());
                }
                else if (DateTime.Now - pressed[window] < TimeSpan.FromSeconds(2))
                {
                    continue;
                }
                pressed[window] = DateTime.Now;
                Xdotool(new[] { "key" }.Concat(keys.Split(' ')).ToArray());
            }
            if (DateTime.Now > deadline)
            {
                halls.Kill(true);
                Assert.Fail("halls did not end");
            }
        }
        return halls.ExitCode;
    }

    public string File(string name) => Path.Combine(Home, name);

    public string[] Lines(string name) => System.IO.File.Exists(File(name)) ? System.IO.File.ReadAllLines(File(name)) : new string[0];

    // What reached the line, one frame a line.
    public string[] Sent(string com = "COM1") => Lines(com + ".log");

    public static string Today => "Halls/" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";

    static string[] Windows() => Xdotool("search", "--maxdepth", "1", "--onlyvisible", "--name", ".*").Split('\n', StringSplitOptions.RemoveEmptyEntries);

    static string Xdotool(params string[] args)
    {
        var start = new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true, RedirectStandardError = true };
        using var xdotool = Process.Start(start)!;
        string output = xdotool.StandardOutput.ReadToEnd();
        xdotool.WaitForExit();
        return output;
    }

    static string FindRepo()
    {
        var folder = AppContext.BaseDirectory;
        while (!System.IO.File.Exists(Path.Combine(folder, "stubs/halls")))
        {
            folder = Path.GetDirectoryName(folder)!;
        }
        return folder;
    }
}
