/*
 * Runs the built program against the music API server from stubs/music-api, which starts once for
 * this class, and checks how the playlist and song commands rewrite the list files. Each test
 * seeds playlistname.txt and playlistid.txt, which hold matching names and ids one per line, runs
 * one command, then reads both files back.
 */
using System.Diagnostics;
using Xunit;

// Starts the music API stand-in on 127.0.0.1:3000 before the tests that ask it, and stops it after them.
public class MusicApi : IDisposable
{
    readonly Process server = Process.Start("dotnet", Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/music-api/bin/Debug/net10.0/music-api.dll")));

    public MusicApi()
    {
        using var client = new HttpClient();
        // Polls until a request gets any answer. A failed connection comes out of Wait as
        // AggregateException, so after 100 retries 100 ms apart, about ten seconds, the next
        // failure escapes and the fixture fails.
        for (int tries = 0; ; tries++)
        {
            try { client.GetAsync("http://127.0.0.1:3000/song/detail?ids=0").Wait(); return; }
            catch (AggregateException) when (tries < 100) { Thread.Sleep(100); }
        }
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
    }
}

/// <summary>
/// IClassFixture makes xUnit create one MusicApi for all tests here and dispose it after the last
/// one.
/// </summary>
public class MusicApiTests : ProgramRun, IClassFixture<MusicApi>
{
    void WriteList(string names, string ids)
    {
        File.WriteAllText(Config("playlistname.txt"), names);
        File.WriteAllText(Config("playlistid.txt"), ids);
    }

    [Fact]
    public void PlaylistBecomesTheList()
    {
        WriteList("Morning Tide", "1002");
        string output = Run("playlist 501");
        Assert.Equal("夜空中的灯\n雨后\n风吹麦浪", Read("playlistname.txt"));
        Assert.Equal("1001\n1005\n1003", Read("playlistid.txt"));
        Assert.True(File.Exists(Path.Combine(dir, "musicplayer", "renovate.txt")));
        Assert.Equal("0", File.ReadAllText(Path.Combine(dir, "musicplayer", "start.txt")));
        Assert.Contains(Player, output);
    }

    [Fact]
    public void UnknownPlaylistKeepsTheList()
    {
        WriteList("雨后", "1005");
        // The server answers an unknown id with 404, and the program prints that status and leaves
        // both files as they were.
        Assert.Contains("(404) Not Found", Run("playlist 999"));
        Assert.Equal("雨后", Read("playlistname.txt"));
        Assert.Equal("1005", Read("playlistid.txt"));
    }

    [Fact]
    public void SongIsAddedToTheList()
    {
        WriteList("雨后\nPaper Planes at Dusk", "1005\n1004");
        Run("song 1002");
        Assert.Equal("雨后\nPaper Planes at Dusk\nMorning Tide", Read("playlistname.txt"));
        Assert.Equal("1005\n1004\n1002", Read("playlistid.txt"));
        Assert.True(File.Exists(Path.Combine(dir, "musicplayer", "renovate.txt")));
    }

    [Fact]
    public void SongStartsAFreshList()
    {
        Run("song 1003");
        Assert.Equal("风吹麦浪", Read("playlistname.txt"));
        Assert.Equal("1003", Read("playlistid.txt"));
    }
}
