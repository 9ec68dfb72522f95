using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem;

/// <summary>
/// Player screen for one timed round: mirrors balance, countdown, bet totals and results, and
/// decides which of the Bet OK, Previous Sessions and Take buttons is shown or flashing.
/// </summary>
public class FunTargetUIManager : MonoBehaviour
{
    [Header("Bet Summary UI")]
    public TMP_Text totalBetsText;
    public TMP_Text yourBetsText;
    
    [Header("Score/Balance UI")]
    [Tooltip("Display player's current balance")]
    public TMP_Text scoreText;
    
    [Header("Timer UI")]
    [Tooltip("Display time remaining in M:SS format")]
    public TMP_Text timerText;
    
    [Header("Winner Display UI")]
    [Tooltip("Display last winning number")]
    public TMP_Text winnerText;
    
    [Header("Recent Sessions UI")]
    [Tooltip("Display last 10 winning numbers")]
    public TMP_Text[] lastWinningNumbersText; // Last 10 winning numbers (index 0-9)

    [Header("Previous Bets UI")]
    [Tooltip("Panel showing previous bets with re-apply button")]
    public GameObject previousBetsPanel; // Panel for previous bets UI
    public Transform previousBetsListParent; // Parent transform to instantiate previous bet items
    public Button reapplyBetsButton; // Button to reapply previous bets

    [Header("Chip Selection UI")]
    [Tooltip("Array of chip selection buttons")]
    public Button[] chipButtons; // 8 buttons: 1, 5, 10, 50, 100, 500, 1000, 5000
    
    [Header("Action Buttons")]
    [Tooltip("Confirm bets button")]
    public Button betOkButton;
    [Tooltip("Cancel all bets button")]
    public Button cancelBetButton;
    [Tooltip("Take button (if needed)")]
    public Button takeButton;
    [Tooltip("Cancel specific bet button")]
    public Button cancelSpecificBetButton;
    [Tooltip("Go to dashboard button")]
    public Button goToDashboardButton;

    [Header("Betting Controls")]
    [Tooltip("Parent object for all betting controls (to enable/disable)")]
    public GameObject bettingControlsParent;

    [Header("Instruction Messages UI")]
    [Tooltip("Text field for displaying instruction messages")]
    public TMP_Text instructionMessageText;
    
    [Header("Reapply Button Flash Settings")]
    [Tooltip("Flash interval in seconds")]
    public float reapplyFlashInterval = GameConstants.BUTTON_FLASH_INTERVAL;
    [Tooltip("Glow sprite for reapply button flashing")]
    public Sprite reapplyButtonGlowSprite;
    
    [Header("Take Button Flash Settings")]
    [Tooltip("Glow sprite for take button flashing")]
    public Sprite takeButtonGlowSprite;
    
    [Header("Bet OK Button Flash Settings")]
    [Tooltip("Glow sprite for bet OK button flashing")]
    public Sprite betOkButtonGlowSprite;
    
    private RouletteUnifiedBetManager betManager;
    private bool hasPreviousBets = false; // Flag to track if there are previous bets available
    private PreviousBetData[] currentPreviousBets; // Store current previous bets data
    private int currentTimerValue; // Track timer value to check if betting is open
    public bool betPlacedThisSession = false; // Track if player has placed a bet this session
    public bool takeButtonFlashing = false; // Track if Take button is currently flashing

    private void Start()
    {
        // Initialize instruction message
        instructionMessageText.text = "Please Bet to Start Game . Minimum Bet=5";
        
        // Hide previous bets panel initially
        if (previousBetsPanel != null)
        {
            previousBetsPanel.SetActive(false);
        }
        
        betManager = FindObjectOfType<RouletteUnifiedBetManager>();
        if (betManager != null)
        {
            betManager.OnTotalBetAmountChanged += OnTotalBetAmountChanged;
            betManager.OnBalanceUpdated += UpdateScore;
            betManager.OnBetError += ShowInstructionMessage;
        }

        // Chip button i selects GameConstants.CHIP_DENOMINATIONS[i]
        if (chipButtons != null && betManager != null)
        {
            for (int i = 0; i < chipButtons.Length && i < GameConstants.CHIP_DENOMINATIONS.Length; i++)
            {
                float chipAmount = GameConstants.CHIP_DENOMINATIONS[i];
                if (chipButtons[i] != null)
                    chipButtons[i].onClick.AddListener(() => betManager.SelectChip(chipAmount, true));
            }
        }

        // Setup button listeners
        if (betOkButton != null)
            betOkButton.onClick.AddListener(OnBetOkClicked);

        if (cancelBetButton != null)
            cancelBetButton.onClick.AddListener(OnCancelBetClicked);
            
        if (reapplyBetsButton != null)
            reapplyBetsButton.onClick.AddListener(OnReapplyBetsClicked);

        // Setup cancel specific bet button listener
        if (cancelSpecificBetButton != null)
            cancelSpecificBetButton.onClick.AddListener(OnCancelSpecificBetClicked);

        // Setup go to dashboard button listener
        if (goToDashboardButton != null)
            goToDashboardButton.onClick.AddListener(GoToDashboard);

        // Setup take button listener
        if (takeButton != null)
            takeButton.onClick.AddListener(OnTakeButtonClicked);
    }

    private void Update()
    {
        // Check for Enter or Space key presses to place bets
        if (Keyboard.current == null)
        {
            return;
        }

        // Don't process keyboard shortcuts if user is typing in an input field
        if (UnityEngine.EventSystems.EventSystem.current != null && 
            UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null)
        {
            GameObject selectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (selectedObject.GetComponent<InputField>() != null || 
                selectedObject.GetComponent<TMP_InputField>() != null)
            {
                return; // User is typing, don't intercept keyboard input
            }
        }

        // Enter key = Bet OK button
        if (Keyboard.current.enterKey.wasPressedThisFrame || 
            Keyboard.current.numpadEnterKey.wasPressedThisFrame)
        {
            // Shortcuts honour the same visibility and interactable state as a mouse click, so
            // Enter does nothing while Bet OK is hidden behind the Previous Sessions button.
            if (betOkButton != null && betOkButton.gameObject.activeInHierarchy && betOkButton.interactable)
            {
                OnBetOkClicked();
                // Returning here keeps Enter and Space pressed in the same frame from both firing.
                return;
            }
        }

        // Space key = Take button
        if (Keyboard.current.spaceKey.wasPressedThisFrame)
        {
            if (takeButton != null && takeButton.gameObject.activeInHierarchy && takeButton.interactable)
            {
                OnTakeButtonClicked();
            }
        }
    }

    public void UpdateScore(float balance)
    {
        // Update score/balance display
        if (scoreText != null)
        {
            scoreText.text = balance.ToString("F2");
        }
    }

    public void UpdateTimer(int timeRemaining)
    {
        currentTimerValue = timeRemaining;
        // At 10 seconds or less betting closes for the rest of the round; nothing here reopens it
        // until OnNewSessionStarted runs.
        if (timeRemaining <= GameConstants.AUTO_BET_TIME_THRESHOLD)
        {
            // betManager is used without a null check here, so UpdateTimer must not be called
            // before Start has found a bet manager.
            betManager.canPlaceBets = false;
            betManager.SetAllButtonsEnabled(false);
        }

        // Display time in M:SS format
        if (timerText != null)
        {
         
            timerText.text = string.Format("{0}:{1:D2}", timeRemaining / 60, timeRemaining % 60);
        }
        
        // Check if Bet OK button should flash based on timer
        CheckBetOkButtonFlashConditions();
    }

    public void UpdateWinner(float winAmount)
    {
        // Display winning amount only
        if (winnerText != null)
        {
            winnerText.text = string.Format("{0:F2}", winAmount);
        }
    }

    /// <summary>
    /// Reset winner text to "0" for new session display.
    /// </summary>
    public void ResetWinnerText()
    {
        if (winnerText != null)
        {
            winnerText.text = "0";
        }
    }


    public void UpdateRecentSessions(RecentSessionData[] sessions)
    {
        // Update last winning numbers display (up to 10)
        if (lastWinningNumbersText == null || sessions == null || sessions.Length == 0)
            return;
        
        int displayIndex = 0;
        foreach (var session in sessions)
        {
            // Stops at the number of text slots; sessions with no result number are skipped
            // without using a slot, so later results move up.
            if (displayIndex >= lastWinningNumbersText.Length)
                break;
                
            if (session != null && session.result != null && !string.IsNullOrEmpty(session.result.number))
            {
                lastWinningNumbersText[displayIndex].text = session.result.number;
                displayIndex++;
            }
        }
    }
    
    /// <summary>
    /// Update previous bets display with data from API response
    /// </summary>
    /// <param name="bets">Array of previous bet data</param>
    public void UpdatePreviousBets(PreviousBetData[] bets)
    {
        // Null, empty or a missing panel all end with the panel hidden; the list children are
        // cleared but no new items are created here.
        if (previousBetsPanel == null || bets == null || bets.Length == 0)
        {
            // Hide panel if no bets
            if (previousBetsPanel != null)
                previousBetsPanel.SetActive(false);
            return;
        }
        
        // Show panel
        previousBetsPanel.SetActive(true);
        
        // Clear existing previous bet items
        if (previousBetsListParent != null)
        {
            // Destroy all children
            foreach (Transform child in previousBetsListParent)
            {
                // Destroy takes effect at the end of the frame, so the children are still counted
                // until then.
                Destroy(child.gameObject);
            }
        }
    }

    public void SetBettingControlsEnabled(bool enabled)
    {
        // Enable/disable entire betting controls parent
        if (bettingControlsParent != null)
        {
            bettingControlsParent.SetActive(enabled);
        }

        // Also disable individual buttons if needed
        if (betOkButton != null)
            betOkButton.interactable = enabled;

        if (cancelBetButton != null)
            cancelBetButton.interactable = enabled;

        // Note: Cancel specific bet button removed from enable/disable control
        // as requested to keep it always functional

        if (chipButtons != null)
        {
            foreach (Button btn in chipButtons)
            {
                if (btn != null)
                    btn.interactable = enabled;
            }
        }
    }

    private void OnBetOkClicked()
    {
        // Stop flashing when player starts placing bets
        StopBetOkButtonFlash();
        
        // Mark that player has placed a bet this session
        betPlacedThisSession = true;
        
        // Send all placed bets to server when OK button is pressed
        FunTargetMainScript funTargetMainScript = FindObjectOfType<FunTargetMainScript>();
        // Bets are sent only while betManager allows betting; after the 10 second cutoff or during
        // a Take flash the press is ignored.
        if (funTargetMainScript != null && betManager.canPlaceBets)
        {
            funTargetMainScript.PlaceAllBets();
        }
    }

    private void OnCancelBetClicked()
    {
        if (betManager != null && betManager.canPlaceBets)
        {
            betManager.CancelAllBets();
        }
    }

    private void OnCancelSpecificBetClicked()
    {
        if (betManager != null && betManager.canPlaceBets)
        {
            betManager.CancelSpecificBet();
        }
    }

    private void OnReapplyBetsClicked()
    {
        // Check if bet manager exists
        if (betManager == null)
        {
            Debug.LogWarning("BetManager not found. Cannot apply previous bets.");
            return;
        }
        
        // Check if we have previous bets to apply
        if (currentPreviousBets == null || currentPreviousBets.Length == 0)
        {
            Debug.LogWarning("No previous bets to apply.");
            ShowInstructionMessage("No previous bets to apply.");
            return;
        }
        
        // Check if betting is open
        if (!betManager.canPlaceBets)
        {
            Debug.LogWarning("Cannot apply bets: betting is closed.");
            ShowInstructionMessage("Cannot apply bets: betting is closed.");
            return;
        }
        
        // Apply previous bets
        betManager.ApplyPreviousBets(currentPreviousBets);
        
        // Mark player as having interacted this session
        betManager.MarkPlayerInteraction();

        // Stop Previous Sessions button flashing if it was flashing
        StopReapplyButtonFlash();
        
        // Update button visibility - hide Previous Sessions button
        UpdateButtonVisibility();
        
        // Show success message
        ShowInstructionMessage("Previous bets applied.");
    }

    public void UpdateBetSummary(float totalAmount, int totalBets)
    {
        // Update total bets text (shows total amount)
        if (totalBetsText != null)
        {
            totalBetsText.text = string.Format("{0:F2}", totalAmount);
        }
        
        // Update your bets text (shows total number of bets/click history count)
        if (yourBetsText != null)
        {
            yourBetsText.text = string.Format("{0}", totalBets);
        }
    }

    private void OnTotalBetAmountChanged(float totalAmount)
    {
        // Show total bet amount and total number of bets/clicks
        float total = betManager?.GetTotalBetAmount() ?? 0f;
        int clickCount = betManager?.GetClickHistoryCount() ?? 0;
        UpdateBetSummary(total, clickCount);
        
        // Hide previous sessions button if player has made bets
        if (clickCount > 0)
        {
            StopReapplyButtonFlash(); // Stop flashing if button was flashing
            if (reapplyBetsButton != null)
            {
                reapplyBetsButton.gameObject.SetActive(false);
            }
        }
        
        // Check if Bet OK button should flash based on bet amount
        CheckBetOkButtonFlashConditions();
        
        // Update button visibility based on interaction
        UpdateButtonVisibility();
    }

    /// <summary>
    /// Show instruction message in the instruction message text field
    /// </summary>
    /// <param name="message">Message to display</param>
    public void ShowInstructionMessage(string message)
    {
        if (instructionMessageText != null)
        {
            instructionMessageText.text = message;
            instructionMessageText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called when a new session starts - update previous bet and win text states.
    /// Also used to reset button states and apply flash logic based on round outcome.
    /// Flash conditions:
    /// - Win: Start flashing Take button
    /// - Previous sessions available: Start flashing Previous Sessions button
    /// - Neither: nothing flashes
    /// </summary>
    /// <param name="previousBets">Previous bets data if available</param>
    /// <param name="userWon">Whether the user won in the previous round</param>
    public void OnNewSessionStarted(PreviousBetData[] previousBets, bool userWon)
    {
        // Reset player interaction state for new session first (before button updates)
        if (betManager != null)
        {
            // Reset state explicitly
            betManager.ResetPlayerInteractionState();
            
            // Re-enable all buttons (they might have been disabled in previous round if win panel appeared)
            // This ensures buttons are ready for the new round
            betManager.SetAllButtonsEnabled(true);

            // Reopens betting that UpdateTimer or a Take flash closed in the previous round.
            betManager.canPlaceBets = true;
            betManager.SetAllButtonsEnabled(true);
        }
        
        // Cleared each round so the Bet OK flash can start again once at least 5 is bet.
        betPlacedThisSession = false;
        
        // Stop flashing for Bet OK button (new round - user hasn't placed bets yet)
        StopBetOkButtonFlash();

        // Update previous bets info for this session
        currentPreviousBets = previousBets;
        hasPreviousBets = previousBets != null && previousBets.Length > 0;

        // Update reapply button - show if previous bets exist AND player hasn't interacted
        // Also update Bet OK button visibility
        UpdateButtonVisibility();
        
        // Start flashing Previous Sessions button if previous sessions are available
        if (hasPreviousBets)
        {
            // The flash also hides Bet OK, so only Previous Sessions is offered until the player
            // interacts.
            StartReapplyButtonFlash();
        }

        // Update winner text - only set based on win state, don't touch otherwise
        if (userWon)
        {
            // Show win message instead of "No winners this round"
            ShowInstructionMessage("Congratulations!!! You Win");
            
            // Start flashing Take button if user won
            StartTakeButtonFlash();
        }
        // Otherwise, leave win text untouched - it will be set when a win actually occurs

        // Ensure Take button is visible
        if (takeButton != null)
        {
            takeButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Update betting button visibility - Previous Sessions button or Bet OK button.
    /// Rules:
    /// - If player has previous bets AND player hasn't interacted: Show Previous Sessions button
    /// - If player has previous bets AND player HAS interacted: Hide Previous Sessions, show Bet OK button
    /// - If player has NO previous bets: Hide Previous Sessions, show Bet OK button
    /// </summary>
    private void UpdateButtonVisibility()
    {
        if (betManager == null)
            return;

        bool hasInteracted = betManager.HasPlayerInteractedThisSession();
        
        // Show Previous Sessions button only if there are previous bets AND player hasn't interacted
        bool showReapplyButton = hasPreviousBets && !hasInteracted;

        if (!showReapplyButton)
        {
            // Show Bet OK button
            if (betOkButton != null)
            {
                betOkButton.gameObject.SetActive(true);
            }

            if (reapplyBetsButton != null)
            {
                reapplyBetsButton.gameObject.SetActive(false);
                // Stop flashing when hiding the button
                StopReapplyButtonFlash();
            }
        }
        else
        {
            // Show Previous Sessions button
            if (reapplyBetsButton != null)
            {
                reapplyBetsButton.gameObject.SetActive(true);
            }

            // Hide Bet OK button
            if (betOkButton != null)
            {
                betOkButton.gameObject.SetActive(false);
                // Stop flashing when hiding Bet OK button
                StopBetOkButtonFlash();
            }
        }
    }

    /// <summary>
    /// Start flashing the Previous Sessions (reapply) button using glow sprite
    /// </summary>
    private void StartReapplyButtonFlash()
    {
        // Stop any existing flash first
        StopReapplyButtonFlash();
        
        // Without a glow sprite no flash starts and Bet OK stays visible.
        if (reapplyBetsButton != null && reapplyButtonGlowSprite != null)
        {
            // Start new flash using universal ButtonSpriteFlasher
            ButtonSpriteFlasher.StartFlash(
                reapplyBetsButton,
                reapplyButtonGlowSprite,
                this,
                reapplyFlashInterval,
                -1 // Infinite loop
            );
            
            if (betOkButton != null)
            {
                betOkButton.gameObject.SetActive(false);
                StopBetOkButtonFlash(); // Also stop Bet OK flash
            }
        }
    }
    
    /// <summary>
    /// Stop flashing the Previous Sessions (reapply) button
    /// </summary>
    private void StopReapplyButtonFlash()
    {
        if (reapplyBetsButton != null)
        {
            ButtonSpriteFlasher.StopFlash(reapplyBetsButton);
        }
    }
    
    /// <summary>
    /// Start flashing the Take button using glow sprite (for winning sessions)
    /// </summary>
    public void StartTakeButtonFlash()
    {
        // Stop any existing flash first
        StopTakeButtonFlash();
        
        // Mark that Take button is flashing
        takeButtonFlashing = true;
        
        // Prevent placing bets while Take button is flashing (user must take winnings first)
        betManager.canPlaceBets = false;
        betManager.SetAllButtonsEnabled(false);
        
        // Betting stays closed even when no glow sprite is set; taking (OnTakeButtonClicked) reopens
        // it above the 10 second cut-off, otherwise the next OnNewSessionStarted does.
        if (takeButton != null && takeButtonGlowSprite != null)
        {
            // Start new flash using universal ButtonSpriteFlasher
            ButtonSpriteFlasher.StartFlash(
                takeButton,
                takeButtonGlowSprite,
                this,
                reapplyFlashInterval, // Reuse same interval setting
                -1 // Infinite loop
            );
        }
    }
    
    /// <summary>
    /// Stop flashing the Take button
    /// </summary>
    public void StopTakeButtonFlash()
    {
        if (takeButton != null)
        {
            ButtonSpriteFlasher.StopFlash(takeButton);
        }
        takeButtonFlashing = false;
    }

    /// <summary>
    /// Start flashing the Bet OK button using glow sprite
    /// </summary>
    private void StartBetOkButtonFlash()
    {
        // Stop any existing flash first
        StopBetOkButtonFlash();
        
        if (betOkButton != null && betOkButtonGlowSprite != null)
        {
            // Start new flash using universal ButtonSpriteFlasher
            ButtonSpriteFlasher.StartFlash(
                betOkButton,
                betOkButtonGlowSprite,
                this,
                reapplyFlashInterval, // Reuse same interval setting
                -1 // Infinite loop
            );
            
            // Starting the Bet OK flash hides Previous Sessions, so the two flashes never run
            // together.
            if (reapplyBetsButton != null)
            {
                reapplyBetsButton.gameObject.SetActive(false);
                StopReapplyButtonFlash(); // Also stop Previous Sessions flash
            }
        }
    }
    
    /// <summary>
    /// Stop flashing the Bet OK button
    /// </summary>
    private void StopBetOkButtonFlash()
    {
        if (betOkButton != null)
        {
            ButtonSpriteFlasher.StopFlash(betOkButton);
        }
    }
    
    /// <summary>
    /// Check conditions to start/stop Bet OK button flashing
    /// Flash conditions:
    /// 1. Bet amount is at least 5
    /// 2. Timer exceeds 10
    /// 3. Player hasn't placed a bet this session
    /// 4. Betting is open
    /// </summary>
    private void CheckBetOkButtonFlashConditions()
    {
        // Bet OK flashes only when at least 5 is bet, more than 10 seconds remain, no bet was sent
        // this round and betting is open; any other case stops it.
        if (betManager == null)
            return;
        
        // Check if conditions are met for flashing
        bool hasMinimumBet = betManager.GetTotalBetAmount() >= GameConstants.MINIMUM_BET_AMOUNT;
        // Strictly greater: at exactly 10 seconds betting is already closed by UpdateTimer.
        bool hasTimerAboveThreshold = currentTimerValue > GameConstants.AUTO_BET_TIME_THRESHOLD;
        
        // Check start conditions: timer > 10 AND bet amount >= 5 AND no bets placed this session
        if (hasMinimumBet && hasTimerAboveThreshold && !betPlacedThisSession && betManager.canPlaceBets)
        {
            // Start flashing if conditions are met and not already flashing
            if (!ButtonSpriteFlasher.IsFlashing(betOkButton))
            {
                StartBetOkButtonFlash();
            }
        }
        else
        {
            // Stop flashing if conditions are no longer met
            if (ButtonSpriteFlasher.IsFlashing(betOkButton))
            {
                StopBetOkButtonFlash();
            }
        }
    }
    
    private void OnDestroy()
    {
        if (betManager != null)
        {
            // Unsubscribes so the bet manager does not call back into a destroyed screen.
            betManager.OnTotalBetAmountChanged -= OnTotalBetAmountChanged;
            betManager.OnBalanceUpdated -= UpdateScore;
            betManager.OnBetError -= ShowInstructionMessage;
        }
    }

    public void GoToDashboard()
    {
        // Navigate to Dashboard scene
        UnityEngine.SceneManagement.SceneManager.LoadScene("Dashboard");
    }
    
    /// <summary>
    /// Called when Take button is clicked - calls API to claim winnings
    /// </summary>
    public void OnTakeButtonClicked()
    {
        // Stop flashing when clicked
        StopTakeButtonFlash();

        // Taking reopens betting that the Take flash closed, while the countdown is above the cut-off
        if (betManager != null && currentTimerValue > GameConstants.AUTO_BET_TIME_THRESHOLD)
        {
            betManager.canPlaceBets = true;
            betManager.SetAllButtonsEnabled(true);
        }
        
        FunTargetMainScript funTargetMainScript = FindObjectOfType<FunTargetMainScript>();
        if (funTargetMainScript != null)
        {
            funTargetMainScript.ClaimPendingWinnings();
        }
    }
    
    /// <summary>
    /// Show congratulations message when player wins
    /// </summary>
    public void ShowPendingWinnings(float winAmount)
    {
        // Show win amount in winner text
        if (winnerText != null)
        {
            winnerText.text = string.Format("{0:F2}", winAmount);
        }

        // Show congratulations message
        ShowInstructionMessage("Congratulations!!! You Win.");
    }
}
