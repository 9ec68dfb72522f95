using UnityEngine;

/// <summary>
/// Joins the round screen to the game server: fetches the balance at start, sends the table's bets on Bet OK
/// and claims pending winnings on Take.
/// </summary>
public class FunTargetMainScript : MonoBehaviour
{
    private RouletteUnifiedBetManager betManager;

    void Start()
    {
        betManager = FindObjectOfType<RouletteUnifiedBetManager>();
        if (betManager == null)
        {
            Debug.LogError("FunTargetMainScript: RouletteUnifiedBetManager not found!");
            return;
        }

        betManager.FetchPlayerBalance();
    }

    /// <summary>
    /// Send the whole table, summed by bet type and value, once it passes the bet checks
    /// </summary>
    public void PlaceAllBets()
    {
        // ValidateBet raises its own error (closed, minimum, balance) through OnBetError
        if (!betManager.ValidateBet(betManager.GetTotalBetAmount()))
            return;

        PlaceBetsRequest request = new PlaceBetsRequest { bets = betManager.GetAllBetsForAPI() };
        ApiService.Instance.Post(ApiConfig.Url("/api/bets/place"), JsonUtility.ToJson(request), OnBalanceResponse, OnRequestError, true);
    }

    /// <summary>
    /// Claim the pending winnings; the server answers with the new balance
    /// </summary>
    public void ClaimPendingWinnings()
    {
        ApiService.Instance.Post(ApiConfig.Url("/api/winnings/claim"), "{}", OnBalanceResponse, OnRequestError, true);
    }

    private void OnBalanceResponse(string responseJson)
    {
        BalanceResponse response = JsonUtility.FromJson<BalanceResponse>(responseJson);
        if (response.success && response.data != null)
        {
            betManager.SetPlayerBalance(response.data.balance);
        }
        else
        {
            betManager.TriggerBetError(string.IsNullOrEmpty(response.message) ? "Request refused" : response.message);
        }
    }

    private void OnRequestError(string error)
    {
        Debug.LogError($"Server request failed: {error}");
        betManager.TriggerBetError(error);
    }
}
