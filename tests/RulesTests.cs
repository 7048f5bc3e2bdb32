/*
 * Runs the game's rules in this process against the Game assembly instead of through the player.
 * RulesFixture and Launch point Host.DataFolder at a folder and rerun PlayerProfile's static
 * constructor, so a second Launch on the same folder acts as a relaunch that reloads whatever the
 * profile saved. Tests build small scenes with Player.Scene, set private fields by name, advance
 * Unity with Host.Frame and count logged errors through Host.ErrorCount. Tests in the "InProcess"
 * collection do not run in parallel, which matters because the profile and the window controller
 * keep static state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>A fresh data folder before anything touches PlayerPrefs; the game offline.</summary>
public class RulesFixture
{
    /// <summary>
    /// xUnit builds this once, before the first test of the class, so no test reads PlayerProfile
    /// values loaded from an earlier folder.
    /// </summary>
    public RulesFixture()
    {
        RulesTests.Launch(PlayerRun.NewData());
    }
}

/// <summary>
/// Rules the game's flow rests on, run in this process against the Game assembly: the state machine,
/// the profile's clamps, wraps and one-way values, the window queue, the no-repeat picks and the skin look-ups.
/// </summary>
[Collection("InProcess")]
public class RulesTests : IClassFixture<RulesFixture>
{
    /// <summary>
    /// Minimal keys for the state machine: three states and two events, with no meaning beyond the
    /// test.
    /// </summary>
    enum S { A, B, C }
    enum E { Go, Back }

    /// <summary>
    /// A launch on that data folder: PlayerProfile's static constructor loads it again (called through IL,
    /// as reflection runs a type initializer only once).
    /// </summary>
    internal static void Launch(string data)
    {
        // The folder is set first because the static constructor loads from Host.DataFolder when
        // it runs.
        Host.DataFolder = data;
        // The method belongs to PlayerProfile's module and skips visibility checks, so its IL may
        // call the private static constructor.
        var load = new DynamicMethod("launch", null, null, typeof(PlayerProfile).Module, true);
        var il = load.GetILGenerator();
        // Calling the type initializer directly reruns it on each Launch and reassigns the statics
        // from the folder on disk.
        il.Emit(OpCodes.Call, typeof(PlayerProfile).TypeInitializer);
        il.Emit(OpCodes.Ret);
        load.Invoke(null, null);
    }

    [Fact]
    public void StateMachineFiresOnlyRegisteredTransitions()
    {
        var m = new MetaStateMachine<S, E>(S.A);
        var seen = new List<string>();
        // The handler reads m.CurrentState, so the expected "now B" shows that the state has
        // already moved when OnChange runs.
        m[S.A, E.Go, S.B].OnChange = (f, e, t) => seen.Add($"{f}-{e}-{t} now {m.CurrentState}");
        m[S.B, E.Back, S.A].OnChange = (f, e, t) => seen.Add($"{f}-{e}-{t}");
        // (A, Back) hashes as (B, Go) does; the two keys must stay apart
        m[S.A, E.Back, S.C].OnChange = (f, e, t) => seen.Add($"{f}-{e}-{t}");

        // A baseline is taken first, since earlier code may already have logged errors.
        int errors = Host.ErrorCount;
        m.IssueEvent(E.Go);
        Assert.Equal(new[] { "A-Go-B now B" }, seen);
        m.IssueEvent(E.Go); // nothing registered for (B, Go): silent by default
        Assert.Equal(S.B, m.CurrentState);
        Assert.Equal(errors, Host.ErrorCount);
        // Passing false turns off silence: the unregistered pair is logged once and the state
        // stays the same.
        m.IssueEvent(E.Go, false); // not silent: logged, still no change
        Assert.Equal(S.B, m.CurrentState);
        Assert.Equal(errors + 1, Host.ErrorCount);
        Assert.Single(seen);

        // another destination for a registered pair is refused and the first one kept
        Assert.Null(m[S.B, E.Back, S.C]);
        // Asking again for the exact triple that is already registered returns the existing
        // transition, not null.
        Assert.NotNull(m[S.B, E.Back, S.A]);
        // The first Back takes B to A and the second takes A to C, which gives the three entries
        // checked below.
        m.IssueEvent(E.Back);
        m.IssueEvent(E.Back);
        Assert.Equal(S.C, m.CurrentState);
        Assert.Equal(new[] { "A-Go-B now B", "B-Back-A", "A-Back-C" }, seen);
    }

    [Fact]
    public void MoneyClampsAtZeroAndBonusStepWrapsToZero_AndBothSurviveRelaunch()
    {
        string data = PlayerRun.NewData();
        Launch(data);
        int changes = 0;
        PlayerProfile.OnMoneyChange += () => changes++;
        // The trace is 50, then 50 - 80 clamped to 0, then 0 + 7 = 7. The clamped assignment still
        // raises OnMoneyChange, so three assignments give three events.
        PlayerProfile.TotalMoney = 50;
        PlayerProfile.TotalMoney -= 80;
        Assert.Equal(0, PlayerProfile.TotalMoney);
        PlayerProfile.TotalMoney += 7;
        Assert.Equal(3, changes);

        var steps = new List<int>();
        // Going by the expected result, values 0 to 9 are kept, while 10 wraps to 0 and -3 also
        // becomes 0.
        foreach (int v in new[] { 9, 10, 8, -3, 4 })
        {
            PlayerProfile.DailyBonusStep = v;
            steps.Add(PlayerProfile.DailyBonusStep);
        }
        Assert.Equal(new[] { 9, 0, 8, 0, 4 }, steps);

        // The relaunch rereads the same folder, so 7 and 4 must have been saved, not just held in
        // memory.
        Launch(data);
        Assert.Equal(7, PlayerProfile.TotalMoney);
        Assert.Equal(4, PlayerProfile.DailyBonusStep);
    }

    [Fact]
    public void BestScoreOnlyRises_AndVisitFlagsLockOnceTrue()
    {
        string data = PlayerRun.NewData();
        Launch(data);
        // An offline NetworkController sits in the scene while the profile is changed. The finally
        // block destroys it so later tests don't find it.
        var net = new GameObject("NetworkController").AddComponent<NetworkController>();
        Player.Scene.Set(net, "_serverUrl", PlayerRun.Offline);
        try
        {
            int best = 0, three = 0, five = 0;
            PlayerProfile.OnBestScoreChange += () => best++;
            PlayerProfile.OnThreeDaysVisited += () => three++;
            PlayerProfile.OnFiveDaysVisited += () => five++;

            // 12 raises the score, 5 is refused and a second 12 is no rise, so there is one event.
            PlayerProfile.BestScore = 12;
            PlayerProfile.BestScore = 5;
            PlayerProfile.BestScore = 12;
            Assert.Equal(12, PlayerProfile.BestScore);
            Assert.Equal(1, best);

            // Setting false while the flag is still false is saved and counts as the first of the
            // two events.
            PlayerProfile.VisitDayByDayThreeDays = false; // still open: saved and announced
            Assert.False(PlayerProfile.VisitDayByDayThreeDays);
            // true raises the second event. The false that follows is ignored because the flag is
            // locked and raises nothing.
            PlayerProfile.VisitDayByDayThreeDays = true;
            PlayerProfile.VisitDayByDayThreeDays = false;
            Assert.True(PlayerProfile.VisitDayByDayThreeDays);
            Assert.Equal(2, three);
            Assert.False(PlayerProfile.VisitDayByDayFiveDays);
            Assert.Equal(0, five);
            PlayerProfile.VisitDayByDayFiveDays = true;
            PlayerProfile.VisitDayByDayFiveDays = false;
            Assert.Equal(1, five);

            Launch(data);
            Assert.Equal(12, PlayerProfile.BestScore);
            Assert.True(PlayerProfile.VisitDayByDayThreeDays);
            Assert.True(PlayerProfile.VisitDayByDayFiveDays);
        }
        finally
        {
            UnityEngine.Object.DestroyImmediate(net.gameObject);
        }
    }

    /// <summary>A window that only names itself, as every menu window does in Initialize.</summary>
    public class TestWindow : WindowViewBase
    {
        public eWindowName Name;
        /// <summary>
        /// StartHide(Name) registers the window under its name, which the controller then uses as
        /// WindowName.
        /// </summary>
        public override void Initialize() => StartHide(Name);
    }

    /// <summary>
    /// Returns the sorted, comma-joined names of TestWindows that are shown and active, or "" when
    /// none is.
    /// </summary>
    static string Shown() => string.Join(",", Host.AllIncludingInactive<TestWindow>()
        .Where(w => w.IsWindowShown && w.gameObject.activeSelf).Select(w => w.WindowName.ToString()).OrderBy(n => n));

    /// <summary>
    /// Pushing a window back to the pool closes it, and the controller then opens the next queued
    /// window.
    /// </summary>
    static void Close(eWindowName w) => UnityPoolManager.Instance.Push(w, null);

    [Fact]
    public void WindowsOpenOneAtATime_OutOfQueueFirst_AndWaitForTheMenu()
    {
        // Clears objects that earlier tests left in the scene.
        Host.Reset();
        // the window showing is static: a scene of another test may have left one
        typeof(UIController).GetField("_activeWindow", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, eWindowName.None);
        var gmGo = Player.Scene.Root("GameManager");
        var gm = gmGo.AddComponent<GameManager>();
        var uiGo = Player.Scene.Root("UIController");
        var ui = uiGo.AddComponent<UIController>();
        var prefabs = new List<WindowViewBase>();
        foreach (var n in new[] { eWindowName.MainMenu, eWindowName.Settings, eWindowName.Leaderboard, eWindowName.UserName, eWindowName.DailyBonus })
        {
            var p = Player.Scene.Root(n + "Prefab").AddComponent<TestWindow>();
            p.Name = n;
            prefabs.Add(p);
        }
        Player.Scene.Set(ui, "_windowsPrefabs", prefabs.ToArray());
        // The GameManager is activated and given a frame before the UIController is activated.
        gmGo.SetActive(true);
        Host.Frame();
        uiGo.SetActive(true);
        Host.Frame(); // Start: MainMenuLoad, the game is loaded and in the menu
        Assert.True(gm.IsInMenu());
        Assert.Equal("", Shown());

        UIController.OpenWindow(eWindowName.Settings);
        Assert.Equal("Settings", Shown());
        // Leaderboard goes to the back of the queue and UserName goes ahead of it. The repeats are
        // dropped and Settings is already showing, so only one window shows and the closes below
        // reveal UserName, then Leaderboard.
        UIController.OpenWindow(eWindowName.Leaderboard);
        UIController.OpenWindowOutOfQueue(eWindowName.UserName);
        UIController.OpenWindowOutOfQueue(eWindowName.UserName); // already queued
        UIController.OpenWindow(eWindowName.Leaderboard);
        UIController.OpenWindow(eWindowName.Settings);           // already showing
        UIController.OpenWindowOutOfQueue(eWindowName.Settings);
        Assert.Equal("Settings", Shown());
        Close(eWindowName.Settings);
        Assert.Equal("UserName", Shown());
        Close(eWindowName.UserName);
        Assert.Equal("Leaderboard", Shown());
        Close(eWindowName.Leaderboard);
        Assert.Equal("", Shown());
        UIController.OpenWindow(eWindowName.Settings); // nothing showing: opens at once
        Assert.Equal("Settings", Shown());
        Close(eWindowName.Settings);
        Assert.Equal("", Shown());

        // GameBegin leaves the menu, so windows opened from now on wait until the game closes.
        gm.GameBegin();
        Assert.False(gm.IsInMenu());
        UIController.OpenWindow(eWindowName.DailyBonus); // waits while the game runs
        gm.GameBegin(); // no (GameInProgress, GameBegin) transition
        Assert.Equal("", Shown());
        // GameEnd and GameClose, plus two frames, bring the state machine back to the menu. The
        // main menu and the waiting DailyBonus then both show.
        gm.GameEnd();
        gm.GameClose();
        Host.Frame();
        Host.Frame();
        Assert.True(gm.IsInMenu());
        Assert.Equal("DailyBonus,MainMenu", Shown());
        // Clears the scene again so later tests don't see these windows.
        Host.Reset();
    }

    [Fact]
    public void BodiesAndSatellitesNeverRepeatTwiceInARow()
    {
        var g = ResourcesHolder.GetGalaxiesProperties();
        var picks = new List<object>[] { new List<object>(), new List<object>(), new List<object>() };
        // 300 draws per list give every entry many chances to appear and every pair of neighbours
        // a chance to repeat.
        for (int i = 0; i < 300; i++)
        {
            picks[0].Add(g.GetAsteroid());
            picks[1].Add(g.GetPulsar());
            picks[2].Add(g.GetSatellite());
        }
        var all = new object[][] { g.Asteroids, g.Pulsars, g.Satellites };
        for (int k = 0; k < 3; k++)
        {
            // A list needs at least two entries, or a pick could not avoid repeating the one
            // before.
            Assert.True(all[k].Length >= 2);
            for (int i = 1; i < picks[k].Count; i++) Assert.NotSame(picks[k][i - 1], picks[k][i]);
            Assert.All(all[k], x => Assert.Contains(x, picks[k])); // each entry still comes up
        }

        // a single entry has no neighbour to move to: it comes up every time
        var one = ScriptableObject.CreateInstance<GalaxiesProperties>();
        // Single-entry lists copy the first entry of each loaded list, so Assert.Same can compare
        // the picks with it.
        one.Asteroids = new[] { g.Asteroids[0] };
        one.Pulsars = new[] { g.Pulsars[0] };
        one.Satellites = new[] { g.Satellites[0] };
        for (int i = 0; i < 3; i++)
        {
            Assert.Same(g.Asteroids[0], one.GetAsteroid());
            Assert.Same(g.Pulsars[0], one.GetPulsar());
            Assert.Same(g.Satellites[0], one.GetSatellite());
        }
    }

    [Fact]
    public void SkinLookUpsFindEveryShipAndMethod()
    {
        var s = ResourcesHolder.GetShipsProperties();
        foreach (var ship in s.SkinsOrder)
        {
            var p = s.GetSkinProperty(ship);
            Assert.Equal(ship, p.Ship);
            Assert.NotNull(p.ShipPrefab);
            Assert.NotNull(p.ShipSkinPrefab);
        }
        // These counts come from the loaded ships asset: the Robot needs 5 parts, the Cat needs
        // 500 stars and has no ad method, and only the Robot unlocks by parts.
        Assert.Equal(5f, s.GetUnlockSkinPropertyByMethod(eShipName.Robot, eShipSkinOpenMethod.ShipItems).UnlockCount);
        Assert.Equal(500f, s.GetUnlockSkinPropertyByMethod(eShipName.Cat, eShipSkinOpenMethod.Stars).UnlockCount);
        Assert.Null(s.GetUnlockSkinPropertyByMethod(eShipName.Cat, eShipSkinOpenMethod.Ads));
        Assert.Equal(new[] { eShipName.Robot }, s.GetShipsUnlockByItems());

        // a second entry for a ship is searched too; ships out of the order are not offered
        var m = ScriptableObject.CreateInstance<SkinsProperties>();
        // UnlockCount is the method's enum value + 1, so each method gets a different count and
        // the count shows which entry answered.
        SkinsProperties.UnlockSkinMethod Entry(eShipName ship, eShipSkinOpenMethod how) => new SkinsProperties.UnlockSkinMethod
        {
            Ship = ship,
            UnlockMethods = new[] { new SkinsProperties.ShipSkinOpenMethod { UnlockMethod = how, UnlockCount = (int)how + 1 } }
        };
        // The Cat has two entries, Stars and then ShipItems. The Taxi unlocks by parts but is left
        // out of the order.
        Player.Scene.Set(m, "_skinsProperties", new List<SkinsProperties.UnlockSkinMethod> {
            Entry(eShipName.Cat, eShipSkinOpenMethod.Stars), Entry(eShipName.Cat, eShipSkinOpenMethod.ShipItems),
            Entry(eShipName.Taxi, eShipSkinOpenMethod.ShipItems) });
        Player.Scene.Set(m, "_skinsOrder", new List<eShipName> { eShipName.Cat });
        // The ShipItems lookup passes the first Cat entry and finds the method in the second.
        Assert.Equal((int)eShipSkinOpenMethod.ShipItems + 1, m.GetUnlockSkinPropertyByMethod(eShipName.Cat, eShipSkinOpenMethod.ShipItems).UnlockCount);
        // GetSkinProperty returns the first entry for the ship, the one with Stars.
        Assert.Equal(eShipSkinOpenMethod.Stars, m.GetSkinProperty(eShipName.Cat).UnlockMethods[0].UnlockMethod);
        Assert.Null(m.GetSkinProperty(eShipName.Robot));
        // The Taxi unlocks by parts but is not in the order, so only the Cat is offered.
        Assert.Equal(new[] { eShipName.Cat }, m.GetShipsUnlockByItems());
    }
}
