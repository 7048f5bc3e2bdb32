/*
 * UI window identifiers covering menus, the game, bonuses and connectivity prompts, with None
 * first as the zero default.
 */
using UnityEngine;

public enum eWindowName
{
    None,
    MainMenu,
    UserName,
    Leaderboard,
    Settings,
    Planets,
    Game,
    ContinueGame,
    Lose,
    Agreement,
    NoInternetConnection,
    DailyBonus,
    ReturnBonus,
    NoInternetForCollectBonus,
    EnableNotifications,
    SaveProgress
}
