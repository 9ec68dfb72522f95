using System.Collections.Generic;

/// <summary>
/// One bet as the game server reads and writes it: bet type, bet value and amount.
/// </summary>
[System.Serializable]
public class BetData
{
    public string bet_type; // number, split, street, corner, line, five, dozen, column, color, even, odd, low, high
    public string bet_value; // e.g. "17", "3,2", "2", "red", "even"
    public float amount;
}

/// <summary>
/// A bet of the player's last session, offered again by the Previous Sessions button.
/// </summary>
[System.Serializable]
public class PreviousBetData : BetData
{
}

/// <summary>
/// A bet of a session still pending on the server, restored without balance checks.
/// </summary>
[System.Serializable]
public class PendingWinningBet : BetData
{
}

/// <summary>
/// Body of the bet placement request: the round's whole set of bets.
/// </summary>
[System.Serializable]
public class PlaceBetsRequest
{
    public List<BetData> bets;
}

/// <summary>
/// A grid bet on the table: cell, bet type, covered numbers and amount.
/// </summary>
[System.Serializable]
public class PendingBetInfo
{
    public int row;
    public int col;
    public string betType;
    public string numbers;
    public float amount;
}

/// <summary>
/// A finished session and its winning number.
/// </summary>
[System.Serializable]
public class RecentSessionData
{
    public SessionResult result;
}

/// <summary>
/// Result of a session.
/// </summary>
[System.Serializable]
public class SessionResult
{
    public string number; // "0" to "36" or "00"
}

/// <summary>
/// Server answer that carries the player's balance, or a refusal with its message.
/// </summary>
[System.Serializable]
public class BalanceResponse
{
    public bool success;
    public string message;
    public BalanceData data;
}

/// <summary>
/// The balance part of a server answer.
/// </summary>
[System.Serializable]
public class BalanceData
{
    public float balance;
}
