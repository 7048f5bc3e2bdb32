/*
 * End-to-end tests that drive the game through PlayerRun. Each test either creates a data folder
 * or seeds one. It then runs a semicolon-separated command script (click, tap, wait, toggle,
 * screen) and checks the printed screens and the PlayerPrefs saved in that folder. Seeded() gives
 * a player past the agreement and the tutorial, and LoseRun is a shared prefix that brings such a
 * player to the lose window. Tests that reuse one folder across runs rely on the first run's saved
 * prefs to shape the next start.
 */
using System.Linq;
using Xunit;

/// <summary>Start, agreement, play, fly, the lose window, try again / main menu and the tutorial.</summary>
public class CoreJobsTests
{
    /// <summary>Offline, OK closes the No Internet For Collect Bonus window over the menu first. Released a quarter orbit after the start, the ship leaves the screen sideways; the run ends in the asteroid field.</summary>
    const string LoseRun = "click okBtn; click playBtn; wait 1.2; tap; wait 6";

    /// <summary>A player past the agreement and the tutorial: 7 stars, best score 3, the Cat skin open and chosen.</summary>
    static string Seeded() => PlayerRun.Seed(("ApplyAgreement", 1), ("ShownAgreement", 1), ("FirstPlayed", 1), ("TutorialPassed", 1),
        ("TotalMoney", 7), ("BestScore", 3), ("ShipName", 1), ("OpenShips", "{\"OpenShips\":[0,1]}"));

    /// <summary>The printout of each `screen` command, in order.</summary>

    [Fact]
    public void StartShowsMenuAndFirstLaunchAgreement()
    {
        // A new folder opens the agreement over the menu, so clicking playBtn fails. The run keeps
        // going and prints that failure into its output. first is the last screen, taken 2 s
        // later.
        string run = PlayerRun.Run(PlayerRun.NewData(), "click playBtn; wait 2; screen"), first = PlayerRun.LastScreen(run);
        Assert.Contains("no button 'playBtn' in the window on top, ViewAgreementWindow", run); // the agreement covers the menu
        Assert.Contains("in menu", first);
        Assert.Contains("window ViewMainMenuWindow", first);
        // A new folder starts with no stars.
        Assert.Contains("text moneyText \"0\"", first);
        Assert.Contains("window ViewAgreementWindow", first);

        // Seeded prefs show on the menu. TotalMoney 7 appears as moneyText 7, and BestScore 3 is
        // printed as 30 (shown scores are ten times the stored value, as BestScore 7 shows as 70
        // elsewhere). ShipName 1 is Cat.
        string later = PlayerRun.LastScreen(PlayerRun.Run(Seeded(), "screen"));
        Assert.Contains("text moneyText \"7\"", later);
        Assert.Contains("text bestScoreText \"30\"", later);
        Assert.Contains("text SkinName \"Cat\"", later);
        // ShownAgreement and ApplyAgreement are both set, so the agreement does not open on this
        // start.
        Assert.DoesNotContain("ViewAgreementWindow", later);
    }

    [Fact]
    public void AgreementRejectedStillStartsTheFirstGame()
    {
        string data = PlayerRun.NewData();
        // Turning agreeTgl off disables confirmBtn, leaving closeBtn to leave the window. Closing
        // still leads into a game, since the screen after the close reads in game.
        var s = PlayerRun.Screens(PlayerRun.Run(data, "toggle agreeTgl off; screen; click closeBtn; wait 1; screen"));
        Assert.Contains("button closeBtn", s[0]);
        Assert.Contains("button confirmBtn (disabled)", s[0]);
        Assert.Contains("in game", s[1]);
        Assert.DoesNotContain("ViewAgreementWindow", s[1]);
        // Rejecting is saved as ApplyAgreement 0 beside ShownAgreement 1, so the agreement counts
        // as shown but not accepted.
        Assert.Contains("\"ApplyAgreement\":0", PlayerRun.Prefs(data));
        Assert.Contains("\"ShownAgreement\":1", PlayerRun.Prefs(data));
    }

    [Fact]
    public void PlayBeginsAfterLaunchWithChosenSkin()
    {
        // okBtn first closes the offline No Internet For Collect Bonus window. At 0.9 s after
        // playBtn the launch is still in the menu; by 1.1 s the game window is up.
        var s = PlayerRun.Screens(PlayerRun.Run(Seeded(), "click okBtn; click playBtn; wait 0.9; screen; wait 0.2; screen"));
        Assert.Contains("in menu", s[0]);
        Assert.Contains("window ViewGameWindow", s[1]);
        Assert.Contains("text scoreText \"0\"", s[1]);
        // The chosen Cat skin flies, held in orbit with a full tank of 6.
        Assert.Matches(@"ship CatShip .* InOrbitWithGravity .* fuel 6/6", s[1]);
        Assert.Contains("(ship's)", s[1]);
        // Exactly two bodies print a gravity radius at the start, one of them marked as the
        // ship's.
        Assert.Equal(2, s[1].Split('\n').Count(l => l.Contains("gravity radius")));
    }

    [Fact]
    public void FlightOffScreenEndsInAsteroidField()
    {
        // The tap releases the ship, spending one unit of fuel (6 to 5). 6 s later the lose window
        // mentions the asteroid field and the pilot.
        var s = PlayerRun.Screens(PlayerRun.Run(Seeded(), "click okBtn; click playBtn; wait 1.2; tap; screen; wait 6; screen"));
        Assert.Matches(@"ship CatShip .* OutOrbit .* fuel 5/6", s[0]);
        Assert.Contains("window ViewLoseWindow", s[1]);
        Assert.Contains("asteroid field", s[1]);
        Assert.Contains("pilot", s[1]);
    }

    [Fact]
    public void LoseWindowShowsRunAndCountsDownToMenu()
    {
        string data = Seeded();
        // Seeded has 7 stars against a continue price of 200, and the screen shows continueBtn
        // disabled.
        var s = PlayerRun.Screens(PlayerRun.Run(data, LoseRun + "; screen; wait 11; screen"));
        foreach (var t in new[] { "lastScoreText \"0\"", "bestScoreText \"30\"", "moneyText \"7\"", "progressText \"0%\"", "continuePriceText \"200\"" })
            Assert.Contains("text " + t, s[0]);
        // The newline right after the name checks that watchAdBtn is printed without a disabled
        // mark.
        Assert.Contains("button watchAdBtn\n", s[0]);
        Assert.Contains("button continueBtn (disabled)", s[0]);
        // After 11 more seconds the countdown has ended in the menu. The run scored 0, so
        // BestScore stays 3 and is still shown as 30.
        Assert.Contains("in menu", s[1]);
        Assert.Contains("text bestScoreText \"30\"", s[1]);
        Assert.Contains("\"BestScore\":3", PlayerRun.Prefs(data));
    }

    [Fact]
    public void TryAgainNearCountdownEndAndMainMenu()
    {
        // Trace: 5 s into the lose window the timer reads 1, 2 or 3. tryAgainBtn restarts the run
        // and the tap launches the ship, so 0.5 s later the game window is up with one fuel spent.
        // After 2.5 s more the game is still running. A further 3 s later mainMenuBtn is clicked,
        // and 0.5 s after that the menu is shown.
        var s = PlayerRun.Screens(PlayerRun.Run(Seeded(), LoseRun + "; wait 5; screen; click tryAgainBtn; tap; wait 0.5; screen; wait 2.5; screen; wait 3; click mainMenuBtn; wait 0.5; screen"));
        Assert.Matches("text timerText \"[123]\"", s[0]);
        Assert.Contains("window ViewGameWindow", s[1]);
        Assert.DoesNotContain("ViewLoseWindow", s[1]);
        Assert.Matches(@"ship CatShip .* OutOrbit .* fuel 5/6", s[1]);
        Assert.Contains("in game", s[2]);
        Assert.Contains("in menu", s[3]);
        Assert.Contains("window ViewMainMenuWindow", s[3]);
    }

    [Fact]
    public void TutorialPausesTwiceThenIsPassed()
    {
        string data = PlayerRun.NewData();
        // confirmBtn accepts the agreement and starts the first game, which is the tutorial.
        // Before each of the first two planets time freezes at timeScale 0 with a hint. Each tap
        // lets play go on: the second screen has passed one planet.
        var s = PlayerRun.Screens(PlayerRun.Run(data, "click confirmBtn; wait 8; screen; tap; wait 8; screen; tap; wait 3; screen"));
        Assert.Contains("timeScale 0 in game, planets passed 0", s[0]);
        Assert.Contains("hint Tutorial_0", s[0]);
        Assert.Contains("timeScale 0 in game, planets passed 1", s[1]);
        Assert.Contains("hint Tutorial_1", s[1]);
        // After the second planet time runs at 1 and the score is 20, ten per planet passed.
        Assert.Contains("timeScale 1 in game, planets passed 2", s[2]);
        Assert.Contains("text scoreText \"20\"", s[2]);
        Assert.Contains("\"TutorialPassed\":1", PlayerRun.Prefs(data));

        // Same folder again: TutorialPassed is now saved, so after 8 s the game runs at timeScale
        // 1 with no hint.
        string again = PlayerRun.LastScreen(PlayerRun.Run(data, "click okBtn; click playBtn; wait 8; screen"));
        Assert.Contains("timeScale 1 in game", again);
        Assert.DoesNotContain("hint Tutorial", again);
    }
}
