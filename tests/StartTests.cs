using Xunit;

public class StartTests
{
    [Fact]
    public void FirstLaunchShowsMenuWithAgreement()
    {
        string screen = PlayerRun.LastScreen(PlayerRun.Run(PlayerRun.NewData(), "screen"));
        Assert.Contains("window ViewMainMenuWindow", screen);
        Assert.Contains("text moneyText \"0\"", screen);
        Assert.Contains("window ViewAgreementWindow", screen);
    }
}
