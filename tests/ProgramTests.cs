/*
 * Checks which settings files a first run makes, and what the start command does with a network
 * and without one.
 */
using Xunit;

public class ProgramTests : ProgramRun
{
    [Fact]
    public void FirstStartMakesSettingsWithoutPinging()
    {
        // Offline, a run with no arguments prints nothing, not even the connection error, and
        // writes default settings. The second run shows that existing values are kept.
        Assert.Equal("", Run("", offline: true));
        Assert.Equal("100", Read("volume.txt"));
        Assert.Equal("", Read("currentsongid.txt"));

        File.WriteAllText(Config("volume.txt"), "35");
        Run("", offline: true);
        Assert.Equal("35", Read("volume.txt"));
    }

    [Fact]
    public void StartClearsCurrentSongAndStartsPlayer()
    {
        File.WriteAllText(Config("currentsongid.txt"), "42");
        Assert.Contains(Player, Run("start"));
        Assert.Equal("", Read("currentsongid.txt"));
    }

    [Fact]
    public void UnreachableServerChangesNothing()
    {
        File.WriteAllText(Config("currentsongid.txt"), "42");
        // Without a network, start reports the error, skips the player and leaves the current song
        // as it was.
        string output = Run("start", offline: true);
        Assert.Contains("惊了,没连上服务器，去找作者吧", output);
        Assert.DoesNotContain(Player, output);
        Assert.Equal("42", Read("currentsongid.txt"));
    }
}
