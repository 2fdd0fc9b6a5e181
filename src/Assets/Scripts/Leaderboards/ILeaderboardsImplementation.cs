/// <summary>
/// Leaderboards of an online service.
/// </summary>
public interface ILeaderboardsImplementation
{
    /// <summary>
    /// _data is an untyped payload that defaults to null, so each implementation decides what it
    /// accepts.
    /// </summary>
    void ReportScore(SBJB2TELeaderboards _kLeaderboard, object _data = null);
    void RetrievePlayerRank(SBJB2TELeaderboards _kLeaderboard, string _userID);
    void RetrieveRankList(SBJB2TELeaderboards _kLeaderboard);
    void ForwardRankList(SBJB2TELeaderboards _kLeaderboard);
    void RewindRankList(SBJB2TELeaderboards _kLeaderboard);
}
