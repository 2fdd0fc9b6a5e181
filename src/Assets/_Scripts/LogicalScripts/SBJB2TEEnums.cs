/*
 * Enumerations shared across the game for characters, cards, coins, match flow, menus, stages,
 * achievements, platforms, inputs and AI choices. Some names carry meaning: coin values are parsed
 * from the names, and the match-state and leaderboard names are the server's strings.
 */
using System;

public enum SBJB2TECharacters
{
    TONY,
    PAULO,
    MARK,
    DANNY,
    SUNITA,
    LUKE,
    JULIAN,
    KAMI,
    GREG,
    MARCEL,
    DIETER,
    ANDRE,
    /// <summary>
    /// This is a count sentinel rather than a character; MenusScene uses it as the loop bound for
    /// the character buttons.
    /// </summary>
    TOTAL_CHARACTERS
}

public enum SBJB2TECardType
{
    /// <summary>
    /// Each value is the card's rank number, from 1 to 13, with J, Q and K as 11, 12 and 13.
    /// </summary>
    ACE = 1,
    TWO = 2,
    THREE = 3,
    FOUR = 4,
    FIVE = 5,
    SIX = 6,
    SEVEN = 7,
    EIGHT = 8,
    NINE = 9,
    TEN = 10,
    J = 11,
    Q = 12,
    K = 13
}

public enum SBJB2TECardSuit
{
    CLUB,
    DIAMOND,
    HEART,
    SPADES
}

/// <summary>
/// Coin denominations: the value is parsed from the name (C50 = 50).
/// </summary>
public enum SBJB2TECoinType
{
    /// <summary>
    /// The parsed values follow the names, so C1000 is 1000.
    /// </summary>
    C50,
    C100,
    C200,
    C500,
    C1000
}

/// <summary>
/// Match states: the names are the server's state strings.
/// </summary>
public enum SBJB2TEMatchState
{
    /// <summary>
    /// Renaming any state would stop it matching the server's state string.
    /// </summary>
    UNKNOWN,
    WAITING_FOR_PLAYERS,
    WAITING_BETS,
    PLAYING,
    DEALER_PLAYING,
    SHOWING_DEALER_CARDS,
    MATCH_FINISHED
}

public enum SBJB2TEMatchType
{
    UNKNOWN,
    SINGLE_PLAYER,
    WORLD_CHAMPIONSHIP,
    VS_UNRANKED,
    SIMPLY_BLACKJACK
}

public enum SBJB2TEResultState
{
    UNDEFINED,
    WINNER,
    LOSER,
    TIER
}

public enum SBJB2TEMenus
{
    PUSH_BUTTON,
    MAIN_MENU,
    OPTIONS,
    CREDITS,
    ONLINE,
    CHARACTER_SELECTION,
    SINGLE_PLAYER_MAP,
    DIALOG_SINGLE_PLAYER,
    MAP_SELECTION
}

public enum SBJB2TECountry
{
    ALBANIA,
    AUSTRALIA,
    CHINA,
    COLOMBIA,
    FRANCE,
    GERMANY,
    JAPAN,
    SOUTH_AFRICA,
    SPAIN,
    /// <summary>
    /// USA is a member of its own, apart from its three city stages; SELECT and UNKNOWN are not
    /// places. The stage menu builds buttons for 12 of these members.
    /// </summary>
    USA,
    USA_WASHINGTON,
    USA_LAS_VEGAS,
    USA_HAWAII,
    SELECT,
    UNKNOWN
}

public enum SBJB2TEAchievements
{
    UNKNOWN,
    UNBEATABLE,
    TONY_NIGHTMARE,
    KAMIKO_REVENGE,
    DANIEL_RETURNS,
    TONY_RISES,
    BROTHERHOOD,
    PERFECT,
    LUCKY_ONE,
    MILLIONAIRE,
    THE_TRAVELLER,
    DEALEREST,
    PRO_GAMER,
    RISKY_GUY,
    INSURED,
    MASTER_WORLD,
    ROCK_STAR,
    /// <summary>
    /// There is one ending for each character, in the same order as SBJB2TECharacters.
    /// </summary>
    TONY_ENDING,
    PAULO_ENDING,
    MARK_ENDING,
    DANNY_ENDING,
    SUNITA_ENDING,
    LUKE_ENDING,
    JULIAN_ENDING,
    KAMI_ENDING,
    GREG_ENDING,
    MARCEL_ENDING,
    DIETER_ENDING,
    ANDRE_ENDING
}

/// <summary>
/// Leaderboards: the names are the server's short codes.
/// </summary>
public enum SBJB2TELeaderboards
{
    WINS_LEADERBOARD,
    DEFEATS_LEADERBOARD,
    SIMPLYBJ_LEADERBOARD,
    UNKNOWN
}

public enum SBJB2TEPlatformRunning
{
    UNDEFINED,
    PC,
    PC_STEAM,
    ANDROID,
    IOS,
    PS4,
    XONE
}

[Flags]
public enum SBJB2TEInputs
{
    /// <summary>
    /// These are bit flags, so they combine: KEYBOARD | MOUSE = 3, and NONE = 0 means no input.
    /// </summary>
    NONE = 0,
    KEYBOARD = 1,
    MOUSE = 2,
    TOUCH = 4,
    CONTROLLER = 8
}

public enum SBJB2TESupportedPlatforms
{
    PC_WINDOWS,
    /// <summary>
    /// PlatformUtils.IsBuildTarget returns false for this member, since it is a build of its own
    /// rather than a platform the engine reports.
    /// </summary>
    SBJB2TE_GAMERS_PC_WIN,
    STANDALONE,
    WEBGL,
    PS4,
    PSVITA,
    XBOXONE
}

/// <summary>
/// AI decisions: Hit, Stand, Double (else Hit or Stand), sPlit (else Hit), suRrender (insurance, else Hit, Stand or sPlit).
/// </summary>
public enum SBJB2TEAIDecisions
{
    H,
    S,
    /// <summary>
    /// D_H and D_S both mean Double, falling back to Hit or to Stand.
    /// </summary>
    D_H,
    D_S,
    P,
    P_H,
    R_H,
    R_S,
    R_P
}

public enum SBJB2TEPlayerNotification
{
    ASSIGNED_CARD,
    BLACKJACK,
    DEFEATED,
    DOUBLE_DOWN,
    INSURANCE,
    LOSE,
    PUSH,
    WIN
}
