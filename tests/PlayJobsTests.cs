using System.Linq;
using Xunit;

/// <summary>
/// Pickups, Continue and Galaxies, played through the player. The first game's tutorial pauses the
/// ship exactly where a tap reaches the next body (and, on step two, flies through the energy), so
/// taps after those pauses are certain; continues need no tap: an unflown ship spirals into its
/// planet about 21 s after it is placed.
/// </summary>
public class PlayJobsTests
{
    const string TutorialGame = "click playBtn; wait 8; tap; wait 8; screen; tap; wait 4; screen";

    /// <summary>A data folder past the agreement, with these PlayerPrefs too.</summary>
    static string Seeded(params (string, object)[] more) =>
        PlayerRun.Seed(new (string, object)[] { ("ShownAgreement", 1), ("ApplyAgreement", 1) }.Concat(more).ToArray());

    [Fact]
    public void PickupsGiveMoneyFuelAndTheLastShipPartOpensTheShip()
    {
        // Four of the Robot's five parts are collected already; the planet after the tutorial's
        // second jump drops stars and one part, and that jump crosses the energy.
        string data = Seeded(("CollectedShipItems", "{\"ShipItems\":[{\"Ship\":3,\"Count\":4}]}"));
        var s = PlayerRun.Screens(PlayerRun.Run(data, TutorialGame));

        Assert.Contains("fuel 5/6", s[0]);
        Assert.Contains("planets passed 2", s[1]);
        Assert.Contains("fuel 6/6", s[1]);
        Assert.Contains("text shipItemsCountText \"5/5\"", s[1]);
        string prefs = PlayerRun.Prefs(data);
        Assert.Contains("\\\"OpenShips\\\":[0,3]", prefs);
        int money = int.Parse(prefs.Split("\"TotalMoney\":")[1].Split(',', '}')[0]);
        Assert.InRange(money, 4, 6); // 5 to 7 stars, one of them replaced by the part
        Assert.Contains($"text moneyText \"{money}\"", s[1]);
    }

    [Fact]
    public void ContinueByStarsDoublesThePriceThenByAnAdOnce()
    {
        string data = Seeded(("FirstPlayed", 1), ("TutorialPassed", 1), ("TotalMoney", 700));
        var s = PlayerRun.Screens(PlayerRun.Run(data,
            "click okBtn; click playBtn; wait 26; screen; click continueBtn; screen; click continueBtn; wait 1; screen;" +
            "wait 26; screen; click continueBtn; click continueBtn; wait 26; screen;" +
            "click continueBtn; click watchAdBtn; wait 1; screen; click continueBtn; wait 1; screen; wait 26; screen"));

        Assert.Contains("window ViewLoseWindow", s[0]);
        Assert.Contains("text continuePriceText \"200\"", s[0]);
        Assert.Contains("button continueBtn\n", s[0]);
        Assert.Contains("window ViewContinueGameWindow", s[1]);
        Assert.DoesNotContain("window ViewLoseWindow", s[1]);
        Assert.Contains("window ViewGameWindow", s[2]);
        Assert.Contains("text moneyText \"500\"", s[2]);
        Assert.Contains("InOrbitWithGravity", s[2]);
        Assert.Contains("text continuePriceText \"400\"", s[3]);
        // 100 stars left: 800 is refused, the ad still offers a continue.
        Assert.Contains("text continuePriceText \"800\"", s[4]);
        Assert.Contains("button continueBtn (disabled)", s[4]);
        Assert.Contains("text moneyText \"100\"", s[4]);
        Assert.Contains("window ViewContinueGameWindow", s[5]);
        Assert.Contains("window ViewGameWindow", s[6]);
        Assert.Contains("InOrbitWithGravity", s[6]);
        // The ad was used in this run and money is short: no continue panel any more.
        Assert.Contains("window ViewLoseWindow", s[7]);
        Assert.DoesNotContain("watchAdBtn", s[7]);
        Assert.DoesNotContain("continueBtn", s[7]);
        Assert.Contains("\"TotalMoney\":100", PlayerRun.Prefs(data));
        Assert.Contains("\"TotalContinueLevelCount\":3", PlayerRun.Prefs(data)); // two by stars, one by the ad
    }

    [Fact]
    public void GalaxyQueuesPlanetsWithFillersAndAFirstPassOpensTheCap()
    {
        string data = Seeded();
        var s = PlayerRun.Screens(PlayerRun.Run(data, TutorialGame));

        // Planet #0, a filler asteroid, then planet #1.
        Assert.Contains("asteroid GalaxyAsteroid", s[0]);
        Assert.Contains("(ship's)", s[0].Split('\n').First(l => l.StartsWith("asteroid GalaxyAsteroid")));
        Assert.Contains("planet #1 GalaxyPlanet", s[0]);
        Assert.Contains("planets passed 2", s[1]);
        Assert.Contains("(ship's)", s[1].Split('\n').First(l => l.StartsWith("planet #1 ")));
        Assert.Contains("\"PassedPlanetsCount\":1", PlayerRun.Prefs(data));
        Assert.DoesNotContain("PassedGalaxiesCount", PlayerRun.Prefs(data));
    }
}
