/*
 * Two test classes. MenuJobsTests plays menu features end to end through PlayerRun on seeded data
 * folders. MenuRulesTests calls the game's purchase code in the test process against StoreStandIn.
 * Data seeds a player who has seen the agreement and played once, and each test adds
 * TutorialPassed or other prefs as it needs. Screen picks the n-th screen printout, counting from
 * 1. Several tests read the saved prefs back from the folder to check what was persisted.
 */
using System.IO;
using System.Linq;
using Stores;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Skins, store, settings, user name and save progress, played through the player.</summary>
public class MenuJobsTests
{
    /// <summary>A data folder past the first launch (agreement shown, tutorial passed unless said).</summary>
    static string Data(params (string, object)[] more) =>
        PlayerRun.Seed(new (string, object)[] { ("ShownAgreement", 1), ("FirstPlayed", 1) }.Concat(more).ToArray());

    /// <summary>The printout of the n-th `screen` command.</summary>
    static string Screen(string output, int n) => PlayerRun.Screens(output)[n - 1];

    [Fact]
    public void SkinsBrowseAndUnlockByStarsAfterTheMenuIsShownAgain()
    {
        // 600 stars cover the Cat skin's price of 500 and leave 100.
        string data = Data(("TutorialPassed", 1), ("TotalMoney", 600));
        // nextSkinBtn moves to Cat, still locked. A left swipe shows Alien and a right swipe
        // returns to Cat. The settings round trip shows the menu again before UnlockByStars is
        // clicked. The fourth screen comes from the game started afterwards.
        string run = PlayerRun.Run(data, "click okBtn; click nextSkinBtn; wait 1; screen; swipe left; wait 1; screen; swipe right; wait 1;" +
                                         "click settingsBtn; wait 1; click backBtn; wait 1; click UnlockByStars; wait 1; screen; click playBtn; wait 2; screen");
        string cat = Screen(run, 1), alien = Screen(run, 2), bought = Screen(run, 3);
        Assert.Contains("text SkinName \"Cat\"", cat);
        Assert.Contains("button UnlockByStars", cat);
        Assert.Contains("text Price \"500\"", cat);
        // A locked skin shows its unlock button where playBtn would be.
        Assert.DoesNotContain("playBtn", cat);
        Assert.Contains("text SkinName \"Alien\"", alien);
        Assert.DoesNotContain("button UnlockByStars", alien);
        Assert.Contains("text moneyText \"100\"", bought);
        Assert.Contains("text SkinName \"Cat\"", bought);
        // Once bought, Cat is playable: playBtn is back, the unlock button is gone and the next
        // game flies CatShip.
        Assert.Contains("button playBtn\n", bought.Replace("\r", ""));
        Assert.DoesNotContain("UnlockByStars", bought);
        Assert.Contains("ship CatShip", Screen(run, 4));
    }

    [Fact]
    public void StoreAnswersUnpaidAndNothingUnlocks()
    {
        // No stars are seeded. Five nextSkinBtn clicks reach Guitar, whose unlock is a purchase.
        string data = Data(("TutorialPassed", 1));
        string run = PlayerRun.Run(data, "click okBtn; click nextSkinBtn; wait 1; click nextSkinBtn; wait 1; click nextSkinBtn; wait 1;" +
                                         "click nextSkinBtn; wait 1; click nextSkinBtn; wait 1; click UnlockByPurchase; wait 1; screen;" +
                                         "click settingsBtn; wait 1; click removeAdsBtn; wait 1; screen");
        string guitar = Screen(run, 1);
        Assert.Contains("text SkinName \"Guitar\"", guitar);
        Assert.Contains("button UnlockByPurchase", guitar);
        Assert.DoesNotContain("playBtn", guitar);
        // Neither the skin purchase nor the remove-ads purchase is paid, so removeAdsBtn stays.
        // Neither RemoveAds nor OpenShips is written to the prefs.
        Assert.Contains("button removeAdsBtn", Screen(run, 2));
        Assert.DoesNotContain("RemoveAds", PlayerRun.Prefs(data));
        Assert.DoesNotContain("OpenShips", PlayerRun.Prefs(data));
    }

    [Fact]
    public void SettingsKeepTogglesOpenNameAndClearProgress()
    {
        // One folder serves three runs. The first mutes both toggles. The second checks they were
        // kept, then clears progress and opens the name window. The third shows what the clear
        // left.
        string data = Data(("TutorialPassed", 1), ("TotalMoney", 600));
        string first = PlayerRun.Run(data, "click okBtn; click settingsBtn; wait 1; toggle soundTgl off; toggle musicTgl off; click backBtn; wait 1; screen");
        Assert.Contains("window ViewMainMenuWindow", Screen(first, 1));
        Assert.DoesNotContain("ViewSettingsWindow", Screen(first, 1));
        string second = PlayerRun.Run(data, "click okBtn; click settingsBtn; wait 1; screen; click clearProgress; click changeNameBtn; wait 1; screen");
        Assert.Contains("toggle soundTgl off", Screen(second, 1));
        Assert.Contains("toggle musicTgl off", Screen(second, 1));
        Assert.Contains("window ViewUserNameWindow", Screen(second, 2));
        // After clearProgress the next start looks like a first launch: no stars and the agreement
        // again.
        string third = PlayerRun.LastScreen(PlayerRun.Run(data, "screen"));
        Assert.Contains("text moneyText \"0\"", third);
        Assert.Contains("window ViewAgreementWindow", third);
    }

    [Fact]
    public void FirstUserNameSendsBestScoreAndOpensLeaderboard()
    {
        // The run is online against a local GameServer, so the daily bonus can be collected before
        // reaching the settings.
        var server = new GameServer.Server(PlayerRun.NewData(), TextWriter.Null);
        server.Start(0);
        try
        {
            string data = Data(("TutorialPassed", 1), ("BestScore", 7));
            // The typed name has extra spaces, and the input ends up as "Ann Lee" with them gone.
            string run = PlayerRun.Run(data, "wait 1; click collectBtn; wait 1; click settingsBtn; wait 1; click changeNameBtn; wait 1; screen;" +
                                             "type playerNameInput   Ann    Lee; click savePlayerNameBtn; wait 2; screen", server.Url);
            // Before any name is typed the save button is disabled.
            Assert.Contains("button savePlayerNameBtn (disabled)", Screen(run, 1));
            Assert.Contains("playerNameInput now \"Ann Lee\"", run);
            string board = Screen(run, 2);
            Assert.Contains("window ViewLeaderboardWindow", board);
            Assert.Contains("text userName \"Ann Lee\"", board);
            // BestScore 7 is shown as 70.
            Assert.Contains("text score \"70\"", board);
            Assert.DoesNotContain("ViewMainMenuWindow", board);
            Assert.DoesNotContain("ViewSettingsWindow", board);
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void SaveProgressAfterBeatingEarlierBestOpensUserName()
    {
        // Offline, the No Internet For Collect Bonus window is closed first (the prompt would queue behind it).
        // The tutorial game aims both flights; the ship then stays in orbit until it decays into the planet.
        string data = Data(("BestScore", 1));
        // BestScore 1 (shown as 10) is beaten by the tutorial game's 20 points. After the two
        // aimed taps and 60 s the run is over and the save prompt is up.
        string run = PlayerRun.Run(data, "click okBtn; click playBtn; wait 8; tap; wait 8; tap; wait 60; screen; click saveBtn; wait 1; screen");
        string prompt = Screen(run, 1);
        Assert.Contains("window ViewSaveProgressWindow", prompt);
        // The prompt prints the new score 20 inside a rich-text colour tag.
        Assert.Contains("F9D91CFF'>20<", prompt);
        Assert.Contains("window ViewUserNameWindow", Screen(run, 2));
        Assert.DoesNotContain("ViewSaveProgressWindow", Screen(run, 2));
    }
}

/// <summary>Rules the jobs rest on, in-process: purchase outcomes and the skins' look-ups.</summary>
[Collection("InProcess")]
public class MenuRulesTests
{
    [Fact]
    public void PurchaseUnlocksOnlyWhenPaid()
    {
        // Points the game's static state at a new folder and resets it and the store's pay flag,
        // so earlier in-process tests leave nothing behind. The InProcess collection keeps tests
        // that share this state from running in parallel.
        Host.DataFolder = PlayerRun.NewData();
        Host.Reset();
        StoreStandIn.Reset();
        Player.Scene.Set(new GameObject("Network").AddComponent<NetworkController>(), "_serverUrl", PlayerRun.Offline);
        var prefab = Resources.Load<OpenShipSkinRealMoney>("UnlockButtons/OpenShipSkinRealMoney");
        // Each button is an instance of the Resources prefab, set up with a ship, a price of 1.99
        // and the product to buy.
        OpenShipSkinRealMoney MakeButton(eShipName ship, eStoreProducts product)
        {
            var b = Object.Instantiate(prefab);
            b.Init(ship, 1.99f, product);
            return b;
        }
        var guitar = MakeButton(eShipName.Guitar, eStoreProducts.GuitarSkin);
        var results = new System.Collections.Generic.List<eStoreProducts>();

        // The press goes through, but with no payment queued Guitar stays out of OpenShips.
        Assert.True(guitar.GetComponentInChildren<Button>().Press());
        Assert.DoesNotContain(eShipName.Guitar, PlayerProfile.OpenShips);
        // An unpaid Buy reports None to its callback.
        Payments.Buy(eStoreProducts.RemoveAds, results.Add);

        // PayNextPurchase pays only the Buy that follows. MummySkin comes back as bought, and
        // WcSkin after it gets None, as the results list shows.
        StoreStandIn.PayNextPurchase();
        Payments.Buy(eStoreProducts.MummySkin, results.Add);
        Payments.Buy(eStoreProducts.WcSkin, results.Add);
        Assert.Equal(new[] { eStoreProducts.None, eStoreProducts.MummySkin, eStoreProducts.None }, results);

        StoreStandIn.PayNextPurchase();
        // The queued payment now goes to the button's purchase, so Guitar opens and OpenShips is
        // saved. RemoveAds, bought earlier unpaid, stays false.
        Assert.True(guitar.GetComponentInChildren<Button>().Press());
        Assert.Contains(eShipName.Guitar, PlayerProfile.OpenShips);
        Assert.Contains("\"OpenShips\"", PlayerRun.Prefs(Host.DataFolder));
        Assert.False(PlayerProfile.RemoveAds);
        // Resets again so the next in-process test starts without this test's payments or profile.
        StoreStandIn.Reset();
        Host.Reset();
    }
}
