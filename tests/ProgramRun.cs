using System.Diagnostics;

// Each test gets a fresh copy of the built program, its server setting pointing at this machine.
public abstract class ProgramRun : IDisposable
{
    protected const string Player = "music player started (stand-in)";
    static readonly string Built = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/bin/Debug/net48"));
    protected readonly string dir = Directory.CreateTempSubdirectory("json").FullName;

    protected ProgramRun()
    {
        foreach (string file in Directory.GetFiles(Built, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(Built, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to)!);
            File.Copy(file, to);
        }
        File.WriteAllText(Config("server.txt"), "127.0.0.1");
    }

    protected string Config(string file) => Path.Combine(dir, "musicplayer", "config", file);

    protected string Read(string file) => File.ReadAllText(Config(file));

    // Runs the program as a user does, under mono; offline runs it in a new network namespace.
    protected string Run(string args, bool offline = false)
    {
        var start = new ProcessStartInfo(offline ? "unshare" : "mono")
        {
            Arguments = (offline ? "-n mono " : "") + Path.Combine(dir, "json接收和解析.exe") + " " + args,
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
        };
        start.Environment["MONO_IOMAP"] = "all";
        start.Environment["LANG"] = "C.UTF-8";
        using var process = Process.Start(start)!;
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    public void Dispose() => Directory.Delete(dir, true);
}
