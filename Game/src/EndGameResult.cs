/// <summary>
/// Holds a match's outcome status and both scores. The None property builds a fresh instance on
/// every call, with status None and no points set, so callers never share one. Each SetMatch
/// overload that takes scores stores them before it sets the status. GetGameWon uses the status
/// unless it equals EndGameStatus.EndGameType.NONE; in that case it compares the scores, so 3
/// against 2 counts as won.
/// </summary>
public class EndGameResult
{
    public ServerConnection.EndGameStatus status = ServerConnection.EndGameStatus.None;
    public OInt playerPoints;
    public OInt opponentPoints;

    public static EndGameResult None
    {
        get { return new EndGameResult(); }
    }

    public void SetScores(int player, int opponent)
    {
        playerPoints = player;
        opponentPoints = opponent;
    }

    public void SetMatchWon()
    {
        status = ServerConnection.EndGameStatus.Winner;
    }

    public void SetMatchWon(int player, int opponent)
    {
        SetScores(player, opponent);
        SetMatchWon();
    }

    public void SetMatchLost()
    {
        status = ServerConnection.EndGameStatus.Loser;
    }

    public void SetMatchLost(int player, int opponent)
    {
        SetScores(player, opponent);
        SetMatchLost();
    }

    public void SetMatchDraw()
    {
        status = ServerConnection.EndGameStatus.Draw;
    }

    public void SetMatchDraw(int player, int opponent)
    {
        SetScores(player, opponent);
        SetMatchDraw();
    }

    public bool GetGameWon()
    {
        if (status == ServerConnection.EndGameStatus.EndGameType.NONE)
        {
            return playerPoints.Value > opponentPoints.Value;
        }
        return status == ServerConnection.EndGameStatus.Winner;
    }
}
