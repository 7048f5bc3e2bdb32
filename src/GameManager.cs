/*
 * Runs the session lifecycle as a state machine and republishes its transitions as events for
 * other components. Awake registers the instance as the shared IGameManager, wires each allowed
 * state and event pair to the events it raises, and adds its own handlers for session counters and
 * profile statistics. Public methods feed events into the machine. Closing goes through a
 * coroutine that raises OnPreGameClose, waits for the end of the frame, shows the main menu and
 * then raises OnGameClose.
 */
using System;
using System.Collections;

using UnityEngine;

public class GameManager : MonoBehaviour, IGameManager {
    public enum GameState {
        Initial
        ,GameLoaded
        ,GameInProgress
        ,GameEnd
        ,GameClose
    }

    public enum GameEvent {
        Init
        ,GameBegin
        ,GameContinue
        ,GameEnd
        ,GameClose
    }
    
    /// <summary>
    /// Each event starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event Action OnGameLoaded = () => { };
    public event Action OnPreGameBegin = () => { };
    public event Action OnGameBegin = () => { };
    public event Action OnPreGameContinue = () => { };
    public event Action OnGameContinue = () => { };
    public event Action OnGameEnd = () => { };
    public event Action OnPreGameClose = () => { };
    public event Action OnGameClose = () => { };
    public event Action<int> OnPlanetPassed = (int planetsPassed) => { };

    MetaStateMachine<GameState, GameEvent> gameState = new MetaStateMachine<GameState, GameEvent>(GameState.Initial);

    int planetsPassedInThisSession;
    /// <summary>
    /// Base for the continue price. It is reset to 100 whenever a game begins.
    /// </summary>
    int playerContinueSessionMoney = 100;
    int _galaxyIndex;

    void Awake() {
        Application.targetFrameRate = 60;

        DefaultObject<IGameManager>.Value = this;

        // Only the state and event pairs listed here are wired to events.
        gameState[GameState.Initial, GameEvent.Init, GameState.GameLoaded].OnChange = (from, through, to) => { OnGameLoaded(); };
        gameState[GameState.GameLoaded, GameEvent.GameBegin, GameState.GameInProgress].OnChange = (from, throught, to) => { OnGameBegin(); };
        gameState[GameState.GameInProgress, GameEvent.GameEnd, GameState.GameEnd].OnChange = (from, throught, to) => { OnGameEnd(); };
        gameState[GameState.GameEnd, GameEvent.GameContinue, GameState.GameInProgress].OnChange = (from, throught, to) => { OnGameContinue(); };

        // Only a restart from GameClose raises OnPreGameBegin before OnGameBegin. The first start
        // from GameLoaded raises OnGameBegin alone.
        gameState[GameState.GameClose, GameEvent.GameBegin, GameState.GameInProgress].OnChange = (from, throught, to) => { OnPreGameBegin(); OnGameBegin(); };
        gameState[GameState.GameEnd, GameEvent.GameClose, GameState.GameClose].OnChange = (from, throught, to) => { StartCoroutine(GameEndToCloseRoutine()); };

        OnGameBegin += () => {
            planetsPassedInThisSession = 0;
            playerContinueSessionMoney = 100;
            PlayerProfile.TotalStartLevelCount += 1;
            _galaxyIndex = 0;
        };
        OnGameContinue += () => { PlayerProfile.TotalContinueLevelCount += 1; };
        // Stores the session score before it is zeroed.
        OnPreGameClose += () => {
            PlayerProfile.LastScore = planetsPassedInThisSession;
            planetsPassedInThisSession = 0;
        };
    }

    IEnumerator GameEndToCloseRoutine() {
        OnPreGameClose();
        // Pre-close handlers run before the frame ends. The menu and OnGameClose come after.
        yield return new WaitForEndOfFrame();
        UnityPoolManager.Instance.Pop(eWindowName.MainMenu);
        OnGameClose();
        PlayerProfile.TotalEndLevelCount += 1;
    }

    #region User Methods
    public void MainMenuLoad() {
        gameState.IssueEvent(GameEvent.Init, true);
    }

    public void GameBegin() {
        gameState.IssueEvent(GameEvent.GameBegin);
    }

    public void PreGameContinue() {
        OnPreGameContinue();
    }

    public void GameContinue() {
        gameState.IssueEvent(GameEvent.GameContinue);
    }

    public void GameEnd() {
        gameState.IssueEvent(GameEvent.GameEnd);
    }

    public void GameClose() {
        gameState.IssueEvent(GameEvent.GameClose);
    }

    public void StarCollected() {
        PlayerProfile.TotalMoney += 1;
    }

    public void PlanetPassed() {
        planetsPassedInThisSession += 1;
        OnPlanetPassed(planetsPassedInThisSession);
    }

    public int PlanetPassedCount() {
        return planetsPassedInThisSession;
    }

    public bool PaidForContinueGame() {
        int price = ContinueGamePrice();
        if(price > PlayerProfile.TotalMoney) {
            return false;
        }
        
        PlayerProfile.TotalMoney -= price;
        // Doubles the base. A base of 100 means a price of 200; after paying, the base is 200 and
        // the next price is 400, then 800.
        playerContinueSessionMoney = ContinueGamePrice();
        
        return true;
    }

    /// <summary>
    /// Both the initial loaded state and the post-close state count as menu.
    /// </summary>
    public bool IsInMenu() {
        return (gameState.CurrentState == GameState.GameLoaded || gameState.CurrentState == GameState.GameClose);
    }

    public int GetGalaxyIndex() {
        return _galaxyIndex;
    }

    /// <summary>
    /// A per-session counter, separate from the profile's galaxy count, that restarts at 0 on game
    /// begin.
    /// </summary>
    public int NextGalaxyIndex() {
        _galaxyIndex += 1;
        return _galaxyIndex;
    }
    #endregion

    #region Menu Specific Methods
    public int ContinueGamePrice() {
        return 2 * playerContinueSessionMoney;
    }
    #endregion
}
