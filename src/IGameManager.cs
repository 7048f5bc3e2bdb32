/*
 * Game flow contract with methods to begin, continue, end and close a run or load the main menu.
 * Events announce those stages, some with Pre- variants. Queries report planets passed, continue
 * pricing, galaxy indexes and menu state.
 */
using System;

public interface IGameManager
{
    event Action OnGameLoaded;
    event Action OnPreGameBegin;
    event Action OnGameBegin;
    event Action OnPreGameContinue;
    event Action OnGameContinue;
    event Action OnGameEnd;
    event Action OnPreGameClose;
    event Action OnGameClose;
    event Action<int> OnPlanetPassed;
    void GameBegin();
    void PreGameContinue();
    void GameContinue();
    void GameEnd();
    void GameClose();
    void MainMenuLoad();
    void StarCollected();
    void PlanetPassed();
    int PlanetPassedCount();
    bool PaidForContinueGame();
    int ContinueGamePrice();
    int GetGalaxyIndex();
    int NextGalaxyIndex();
    bool IsInMenu();
}
