using Xunit;

public class StartUpTests
{
    [Fact]
    public void TheTitleShowsAfterStart()
    {
        string output = GameRun.Isolated(typeof(StartUpTests), nameof(TitleBody), GameRun.NewDataDir());
        Assert.Contains("state: Title", output);
    }

    public static void TitleBody()
    {
        Play.Boot();
        string screen = Play.Do("screen");
        Assert.Contains("textStartButton: START", screen);
        Play.NoExceptions();
    }
}
