/// <summary>
/// Events sent and listened to through SBJB2TEEventsManager.
/// </summary>
public enum GameEvent
{
    // Input
    PressedUp,
    PressedDown,
    PressedLeft,
    PressedRight,
    /// <summary>
    /// The diagonals are named by the two directions in clockwise order: UpRight, RightDown,
    /// DownLeft, LeftUp.
    /// </summary>
    PressedUpRight,
    PressedRightDown,
    PressedDownLeft,
    PressedLeftUp,
    PressedButtonA,
    PressedButtonB,
    PressedButtonX,
    PressedButtonY,
    PressedButtonL,
    PressedButtonR,
    PressedStart,
    PressedBack,
    /// <summary>
    /// These are pointer and drag events, as opposed to pad presses.
    /// </summary>
    Click,
    PointerEnter,
    BeginDrag,
    EndDrag,
    ControllerConnected,
    ControllerDisconnected,

    // Match
    PlayerConnected,
    PlayerDisconnected,
    NewRound,
    NewMatchState,
    NextPlayerTurn,
    EndMatch,
    GameplayPlayerNotification,
    PlayerTaunt,
    ChatArrived,
    StartMyPlayerAnimation,
    EndMyPlayerAnimation,

    // Settings
    MusicVolumeChange,
    FXVolumeChange,

    // Online, leaderboards and achievements
    OnlineFeaturesEnabled,
    OnlineFeaturesDisabled,
    /// <summary>
    /// The leaderboard results come in success and failure pairs, first for the player's rank and
    /// then for the rank list.
    /// </summary>
    LeaderboardsGotPlayerRankSuccess,
    LeaderboardsGotPlayerRankFails,
    LeaderboardsGotRankListSuccess,
    LeaderboardsGotRankListFails,
    /// <summary>
    /// The members take implicit values from 0, so inserting one shifts every value after it.
    /// </summary>
    UnlockAchievement
}
