using UnityEngine;
using TMPro;

/// <summary>
/// Centralized game constants and timing values.
/// All magic numbers from across the game should be defined here.
/// </summary>
public static class GameConstants
{
    // ===== TIMING CONSTANTS =====
    /// <summary>Timer threshold: betting window closes when timer reaches this value (in seconds)</summary>
    public const int AUTO_BET_TIME_THRESHOLD = 10;
    
    /// <summary>Total betting window duration in seconds</summary>
    public const int BETTING_WINDOW_DURATION = 60;
    
    /// <summary>Spin animation duration in seconds (roulette)</summary>
    public const float SPIN_ANIMATION_DURATION = 6.5f;
    
    /// <summary>Roulette wheel spin duration in seconds</summary>
    public const float ROULETTE_SPIN_DURATION = 8f;
    
    /// <summary>Wait time between spin completion and win panel display</summary>
    public const float SPIN_COMPLETE_WAIT = 0.5f;
    
    /// <summary>Camera zoom animation duration in seconds</summary>
    public const float ZOOM_ANIMATION_DURATION = 1.8f;
    
    /// <summary>Button flash interval when betting is enabled (seconds)</summary>
    public const float BUTTON_FLASH_INTERVAL = 0.5f;
    
    /// <summary>Long press detection threshold in seconds</summary>
    public const float LONG_PRESS_DURATION = 0.5f;
    
    /// <summary>Interval between repeated bets on long button press in seconds</summary>
    public const float LONG_PRESS_BET_INTERVAL = 0.1f;

    // ===== BET CONSTANTS =====
    /// <summary>Minimum bet amount in currency</summary>
    public const float MINIMUM_BET_AMOUNT = 5f;
    
    /// <summary>Chip denominations available for betting</summary>
    public static readonly float[] CHIP_DENOMINATIONS = { 1f, 5f, 10f, 50f, 100f, 500f, 1000f, 5000f };

    // ===== ROULETTE GAME CONSTANTS =====
    /// <summary>Total number of numbers on roulette wheel (0-36 plus 00)</summary>
    public const int ROULETTE_NUMBER_COUNT = 38; // Include 00 and 0

    /// <summary>Total numerical bettable numbers (1-36)</summary>
    public const int ROULETTE_NUMBERS = 36;
    
    /// <summary>Index of 00 special bet on roulette wheel</summary>
    public const int ROULETTE_SPECIAL_00_INDEX = ROULETTE_NUMBERS + 1;
    
    /// <summary>Number of red/black betting options</summary>
    public const int ROULETTE_RED_BLACK_COUNT = 2;
    
    /// <summary>Number of even/odd betting options</summary>
    public const int ROULETTE_EVEN_ODD_COUNT = 2;
    
    /// <summary>Number of high/low (1-18/19-36) betting options</summary>
    public const int ROULETTE_HIGH_LOW_COUNT = 2;
    
    /// <summary>Number of column betting options</summary>
    public const int ROULETTE_COLUMN_COUNT = 3;
    
    /// <summary>Number of dozen betting options</summary>
    public const int ROULETTE_DOZEN_COUNT = 3;

    // ===== FUNTARGET GAME CONSTANTS =====
    /// <summary>Total number of button options in FunTarget game</summary>
    public const int FUNTARGET_NUMBER_COUNT = 10;

    // ===== UI SIZING CONSTANTS =====
    /// <summary>Screen diagonal threshold for mobile devices (inches)</summary>
    public const float MOBILE_SCREEN_DIAGONAL_THRESHOLD = 6.9f;
    
    /// <summary>Grid scaling factor for mobile devices (1.1 = 10% larger)</summary>
    public const float MOBILE_GRID_SCALE = 1.1f;

    // ===== API CONSTANTS =====
    /// <summary>Balance update interval in seconds</summary>
    public const float BALANCE_UPDATE_INTERVAL = 5f;
    
    /// <summary>Maximum number of recent sessions to display</summary>
    public const int MAX_RECENT_SESSIONS_DISPLAYED = 10;

    // ===== AUDIO CONSTANTS =====
    /// <summary>Master volume multiplier</summary>
    public const float MASTER_VOLUME = 1f;
}
