using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;
using System;
using TMPro;

/// <summary>
/// Roulette Unified Bet Manager - Unified system that combines Grid (00-36 numbers) and Outside panel (0, 00, dozens, colors, etc.) 
/// Shows all bets in chronological order with click history for cancel functionality.
/// </summary>
public class RouletteUnifiedBetManager : MonoBehaviour
{
    [System.Serializable]
    public class UnifiedBetHistoryEntry
    {
        public BetSource source; // Grid or Outside
        public string betKey; // Unique identifier for the bet
        public string betType; // Display type (number, split, dozen, etc.)
        public string betValue; // Display value (1, 2,3, Row_1_2_3, etc.)
        public float amount;
        public int gridRow; // For grid bets: row (0-5)
        public int gridCol; // For grid bets: column (0-23)

        public UnifiedBetHistoryEntry(BetSource src, string key, string type, string value, float amt, int row = -1, int col = -1)
        {
            source = src;
            betKey = key;
            betType = type;
            betValue = value;
            amount = amt;
            gridRow = row;
            gridCol = col;
        }
    }

    public enum BetSource
    {
        Grid,
        Outside
    }

    [System.Serializable]
    public class GridCellData
    {
        public string betType; // e.g., "number", "split", "street", "corner", "line", "five"
        public string numbers; // e.g., "1", "2,3", "4,5,6", "1,2,4,5", "00,0,1,2,3", "1,2,3,4,5,6"
        public string label; // Display label for the grid cell

        public GridCellData(string type, string nums, string displayLabel)
        {
            betType = type;
            numbers = nums;
            label = displayLabel;
        }
    }

    [System.Serializable]
    public class CellBetInfo
    {
        public float totalAmount;
        public bool hasActiveBet;
        public int row;
        public int col;
        
        public CellBetInfo(int r, int c)
        {
            row = r;
            col = c;
            totalAmount = 0f;
            hasActiveBet = false;
        }
        
        public void Reset()
        {
            totalAmount = 0f;
            hasActiveBet = false;
        }
    }

    [System.Serializable]
    public class OutsideBetInfo
    {
        public string betKey; // Unique key for the bet button
        public string betType; // Type of bet (0, 00, number, split, dozen, etc.)
        public string betValue; // Value of bet (0, 00, numbers, etc.)
        public float totalAmount;
        public Button button;
        public GameObject buttonGameObject;
        
        public OutsideBetInfo(string key, string type, string value, Button btn, GameObject btnObj)
        {
            betKey = key;
            betType = type;
            betValue = value;
            button = btn;
            buttonGameObject = btnObj;
            totalAmount = 0f;
        }
    }


    public event Action<float> OnTotalBetAmountChanged;
    public event Action OnBetsCleared;
    public event Action<float> OnBalanceUpdated;
    public event Action<string> OnBetError;
    public event Action OnBetButtonClicked;
    public event Action OnChipSelected;

    [Header("Grid Layout Settings")]
    [Tooltip("Button width in pixels")]
    public float buttonWidth = 50f;

    [Tooltip("Button height in pixels")]
    public float buttonHeight = 40f;

    [Tooltip("Spacing between buttons")]
    public float spacing = 2f;

    [Header("Auto-Confirm Settings")]
    [Tooltip("Minimum bet amount for auto-confirm")]
    public float autoConfirmMinAmount = GameConstants.MINIMUM_BET_AMOUNT;

    [Tooltip("Time threshold in seconds for auto-confirm (when time remaining <= this)")]
    public int autoConfirmTimeThreshold = GameConstants.AUTO_BET_TIME_THRESHOLD;

    [Header("Betting Configuration")]
    [Tooltip("Currently selected chip amount (1, 5, 10, 50, 100, 500, 1000, 5000)")]
    public float selectedChipAmount = 1f;
    
    [Tooltip("Minimum bet amount")]
    public float minimumBet = GameConstants.MINIMUM_BET_AMOUNT;
    
    [Tooltip("Whether betting is currently allowed (not in last 10 seconds)")]
    public bool canPlaceBets = true;
    
    [Header("Previous Bets")]
    [Tooltip("Previous bets from last session for re-application")]
    public List<PreviousBetData> previousBets = new List<PreviousBetData>();
    

    [Header("Grid Prefab Reference")]
    [Tooltip("Button prefab with background image and text")]
    public GameObject betButtonPrefab;
    
    [Header("Grid Container")]
    [Tooltip("Parent transform to hold all grid buttons")]
    public Transform gridContainer;
    
    [Header("Outside Bet Button References")]
    [Tooltip("Button for 0")]
    public Button button0;
    
    [Tooltip("Button for 00")]
    public Button button00;
    
    [Tooltip("Button covering both 0 and 00 (split)")]
    public Button button0And00;
    
    [Tooltip("Dozen buttons (1st, 2nd, 3rd)")]
    public Button[] dozenButtons;
    
    [Tooltip("Even/Odd buttons")]
    public Button[] evenOddButtons;
    
    [Tooltip("Low/High buttons")]
    public Button[] lowHighButtons;
    
    [Tooltip("Red/Black buttons")]
    public Button[] redBlackButtons;
    
    [Tooltip("Column buttons (1, 2, 3)")]
    public Button[] columnButtons;
    
    [Header("Chip Visual")]
    [Tooltip("Sprite to display when a bet is placed")]
    public Sprite chipSprite;
    
    [Header("Chip Visual")]
    [Tooltip("Sprite to display when a bet is placed")]
    public Sprite chipSpriteA;
    [Header("Chip Visual")]
    [Tooltip("Sprite to display when a bet is placed")]
    public Sprite chipSpriteB;
    
    // Grid layout constants (6 rows x 24 columns)
    private const int ROWS = 6;
    private const int COLS = 24;
    
    // Grid system
    private GameObject[,] gridButtons = new GameObject[ROWS, COLS];
    private GridCellData[,] gridData;
    private CellBetInfo[,] cellBets;
    
    // Outside bet system
    private Dictionary<string, OutsideBetInfo> outsideBets = new Dictionary<string, OutsideBetInfo>();
    
    // Unified click history
    private List<UnifiedBetHistoryEntry> clickHistory = new List<UnifiedBetHistoryEntry>();
    
    // Balance
    [Tooltip("Current player balance")]
    public float playerBalance = 0f;
    
    private bool isInitialized = false;
    private bool hasPlayerInteractedThisSession = false; // Track if player has placed bets this session
    
    // Long press detection
    private Dictionary<string, float> buttonPressStartTime = new Dictionary<string, float>();
    private Dictionary<string, bool> isLongPressing = new Dictionary<string, bool>();
    private Dictionary<string, Coroutine> continuousBettingCoroutines = new Dictionary<string, Coroutine>();
    
    [Header("Number Button Highlight")]
    [Tooltip("Duration in seconds for the flash highlight effect")]
    public float highlightFlashDuration = 0.5f;
    
    [Header("Long Press Settings")]
    [Tooltip("Duration in seconds before long press triggers")]
    public float longPressDuration = GameConstants.LONG_PRESS_DURATION;
    
    [Tooltip("Interval in seconds between rapid bets during long press")]
    public float longPressInterval = GameConstants.LONG_PRESS_BET_INTERVAL;

    [Header("Mobile Scale")]
    [Tooltip("Drag the main/super component (Transform) to scale on mobile. If unset, scales this GameObject.")]
    public Transform mainComponentToScale;
    [Tooltip("Scale on X axis for phones only. Tablets and desktop stay at 1.")]
    public float mobileScaleX = GameConstants.MOBILE_GRID_SCALE;
    [Tooltip("Screen diagonal in inches: below = phone (scale), at or above = tablet/other (no scale). DPI unknown = treated as tablet.")]
    public float phoneMaxDiagonalInches = GameConstants.MOBILE_SCREEN_DIAGONAL_THRESHOLD;
    [Tooltip("If true, always apply mobile scale (useful for testing in Editor).")]
    public bool forceMobileScaleForTesting = false;

    // Cached text components to avoid GetComponent calls on every update
    private Dictionary<GameObject, Component> textComponentCache = new Dictionary<GameObject, Component>();
    
    void Start()
    {
        // Prevent double initialization
        if (isInitialized)
        {
            Debug.LogWarning("RouletteUnifiedBetManager already initialized. Skipping.");
            return;
        }
        
        StartCoroutine(ApplyDeviceScaleAfterLayout());
        // Without the prefab or the container, cellBets and gridData stay null, yet the outside
        // buttons below are still set up.
        if (betButtonPrefab != null && gridContainer != null)
        {
            // Cell totals, then cell data, then buttons: GenerateGrid refuses to build anything
            // while gridData is null.
            InitializeCellBets();
            InitializeGridData();
            GenerateGrid();
        }
        else
        {
            Debug.LogWarning("Grid prefab or container not assigned. Grid betting disabled.");
        }
        
        // This fills outsideBets, which both following steps iterate. Called later, those steps
        // would find no buttons.
        InitializeOutsideBetInfo();
        SetupOutsideButtonHandlers();
        MakeOutsideButtonsInvisibleButClickable();
        
        isInitialized = true;
    }

    void OnDestroy()
    {
        // Clean up coroutines
        foreach (var coroutine in continuousBettingCoroutines.Values)
        {
            if (coroutine != null)
                StopCoroutine(coroutine);
        }
        continuousBettingCoroutines.Clear();
        buttonPressStartTime.Clear();
        isLongPressing.Clear();
        
        // Reset initialization flag to prevent duplicate grids
        isInitialized = false;
    }

    /// <summary>Tablet = at or above phoneMaxDiagonalInches (~7"). Unknown DPI = tablet.</summary>
    private bool IsTablet()
    {
        float dpi = Screen.dpi;
        // A DPI of zero or less means the platform does not report it. Such screens are treated as
        // tablets and keep scale 1.
        if (dpi <= 0f) return true;
        float wIn = Screen.width / dpi;
        float hIn = Screen.height / dpi;
        // A 1080 × 2400 screen at 400 dpi measures 2.7 × 6.0 in, a diagonal of about 6.58 in,
        // which is under the default 6.9 and counts as a phone. 1536 × 2048 at 264 dpi gives about
        // 9.7 in and counts as a tablet.
        float diag = Mathf.Sqrt(wIn * wIn + hIn * hIn);
        return diag >= phoneMaxDiagonalInches;
    }

    /// <summary>Phone = forced test, or not tablet and diagonal &lt; phoneMaxDiagonalInches.</summary>
    private bool IsPhone()
    {
        // The test flag overrides the DPI check, so even a desktop Editor gets mobileScaleX.
        if (forceMobileScaleForTesting) return true;
        if (IsTablet()) return false;
        float dpi = Screen.dpi;
        if (dpi > 0f)
        {
            float wIn = Screen.width / dpi;
            float hIn = Screen.height / dpi;
            return Mathf.Sqrt(wIn * wIn + hIn * hIn) < phoneMaxDiagonalInches;
        }
        return false;
    }

    private void ApplyDeviceScale()
    {
        Transform target = mainComponentToScale != null ? mainComponentToScale : transform;
        if (target == null) return;
        // Only the X scale changes; Y and Z keep whatever the target already has.
        Vector3 s = target.localScale;
        if (IsTablet())
            s.x = 1f;  // Force 1 for tablets and desktop
        else
            s.x = IsPhone() ? mobileScaleX : 1f;
        target.localScale = s;
    }
    
    private System.Collections.IEnumerator ApplyDeviceScaleAfterLayout()
    {
        ApplyDeviceScale();
        yield return null; // wait one frame; ScalableSafeAreaRoot and Canvas can reset scale
        ApplyDeviceScale(); // apply again so final scale sticks (tablets stay 1)
    }
    
    #region Initialization
    
    private void InitializeCellBets()
    {
        cellBets = new CellBetInfo[ROWS, COLS];
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                cellBets[row, col] = new CellBetInfo(row, col);
            }
        }
    }
    
    private void InitializeGridData()
    {
        gridData = new GridCellData[ROWS, COLS];
        
        InitializeRow0();
        InitializeRow1();
        InitializeRow2();
        InitializeRow3();
        InitializeRow4();
        InitializeRow5();
    }
    
    /// <summary>
    /// Initialize Row 0: Top row with 00, Splits "00, 3", 3, 6, 9, 12, 15, 18, 21, 24, 27, 30, 33, 36
    /// Even columns are spaces that detect splits between numbers
    /// Split display format: "00|3" for column 0-1, and "number1|number2" for others
    /// </summary>
    private void InitializeRow0()
    {
        int[] numbers = { 3, 6, 9, 12, 15, 18, 21, 24, 27, 30, 33, 36 };
        
        // Column 0: Split between 00 and 3 (stored as "00,3" but displayed as "00|3")
        gridData[0, 0] = new GridCellData("split", "00,3", "00|3");
        
        int numIndex = 0; // Track which number we're placing
        // Odd columns take the numbers in order, and each even column pairs the numbers on either
        // side. Column 22 sees numIndex 11 and gets "33,36", and column 23 takes the twelfth
        // number, 36. The loop fills all 23 remaining cells with 12 numbers and 11 splits.
        for (int c = 1; c < COLS; c++)
        {
            if (c % 2 == 1) // Odd columns: numbers (1, 3, 5, 7, 9, 11, 13, 15, 17, 19, 21, 23)
            {
                if (numIndex < numbers.Length)
                {
                    int num = numbers[numIndex];
                    gridData[0, c] = new GridCellData("number", num.ToString(), num.ToString());
                    numIndex++;
                }
            }
            else // Even columns: splits between adjacent numbers
            {
                // Split should be after the previous number was placed
                // For column 2, split between 3 and 6 (numbers[0] and numbers[1])
                // For column 4, split between 6 and 9 (numbers[1] and numbers[2])
                // So if numIndex=1 (after placing 3), pair is numbers[0] and numbers[1] (3 and 6) = "3|6"
                if (numIndex > 0 && numIndex < numbers.Length)
                {
                    int num1 = numbers[numIndex - 1]; // Previous number
                    int num2 = numbers[numIndex];     // Next number
                    gridData[0, c] = new GridCellData("split", $"{num1},{num2}", $"{num1}|{num2}");
                }
            }
        }
        
        // COLS is 24 (even), so last column (23) is already set
    }
    
    /// <summary>
    /// Initialize Row 1: Boundary between the top number row (3, 6, ... 36) and the middle number row (2, 5, ... 35)
    /// - Col 0: Street "00,3,2"
    /// - Odd columns: Splits between vertically adjacent numbers ("3|2", "5|6", "8|9", ... "35|36")
    /// - Even columns: Corners of four numbers ("2,3,5,6", "5,6,8,9", ... "32,33,35,36")
    /// </summary>
    private void InitializeRow1()
    {
        // Column 0: Street 00-3-2
        gridData[1, 0] = new GridCellData("street", "00,3,2", "00|3|2");
        
        // Column 1: Split 3-2
        gridData[1, 1] = new GridCellData("split", "3,2", "3|2");
        
        // Column 2: Corner 2-3-5-6
        gridData[1, 2] = new GridCellData("corner", "2,3,5,6", "");
        
        // Column 3: Split 5-6
        gridData[1, 3] = new GridCellData("split", "5,6", "5|6");
        
        // Column 4: Corner 5-6-8-9
        gridData[1, 4] = new GridCellData("corner", "5,6,8,9", "");
        
        // Column 5: Split 8-9
        gridData[1, 5] = new GridCellData("split", "8,9", "8|9");
        
        // Column 6: Corner 8-9-11-12
        gridData[1, 6] = new GridCellData("corner", "8,9,11,12", "");
        
        // Column 7: Split 11-12
        gridData[1, 7] = new GridCellData("split", "11,12", "11|12");
        
        // Column 8: Corner 11-12-14-15
        gridData[1, 8] = new GridCellData("corner", "11,12,14,15", "");
        
        // Column 9: Split 14-15
        gridData[1, 9] = new GridCellData("split", "14,15", "14|15");
        
        // Column 10: Corner 14-15-17-18
        gridData[1, 10] = new GridCellData("corner", "14,15,17,18", "");
        
        // Column 11: Split 17-18
        gridData[1, 11] = new GridCellData("split", "17,18", "17|18");
        
        // Column 12: Corner 17-18-20-21
        gridData[1, 12] = new GridCellData("corner", "17,18,20,21", "");
        
        // Column 13: Split 20-21
        gridData[1, 13] = new GridCellData("split", "20,21", "20|21");
        
        // Column 14: Corner 20-21-23-24
        gridData[1, 14] = new GridCellData("corner", "20,21,23,24", "");
        
        // Column 15: Split 23-24
        gridData[1, 15] = new GridCellData("split", "23,24", "23|24");
        
        // Column 16: Corner 23-24-26-27
        gridData[1, 16] = new GridCellData("corner", "23,24,26,27", "");
        
        // Column 17: Split 26-27
        gridData[1, 17] = new GridCellData("split", "26,27", "26|27");
        
        // Column 18: Corner 26-27-29-30
        gridData[1, 18] = new GridCellData("corner", "26,27,29,30", "");
        
        // Column 19: Split 29-30
        gridData[1, 19] = new GridCellData("split", "29,30", "29|30");
        
        // Column 20: Corner 29-30-32-33
        gridData[1, 20] = new GridCellData("corner", "29,30,32,33", "");
        
        // Column 21: Split 32-33
        gridData[1, 21] = new GridCellData("split", "32,33", "32|33");
        
        // Column 22: Corner 32-33-35-36
        gridData[1, 22] = new GridCellData("corner", "32,33,35,36", "");
        
        // Column 23: Split 35-36
        gridData[1, 23] = new GridCellData("split", "35,36", "35|36");
    }
    
    /// <summary>
    /// Initialize Row 2: Third row with Numbers and Splits
    /// Even columns are spaces between numbers
    /// Odd columns: 2, 5, 8, 11, 14, 17, 20, 23, 26, 29, 32, 35
    /// Even columns: Splits between numbers
    /// </summary>
    private void InitializeRow2()
    {
        int[] numbers = { 2, 5, 8, 11, 14, 17, 20, 23, 26, 29, 32, 35 };
        
        // Column 0: Street "00, 0, 2"
        gridData[2, 0] = new GridCellData("street", "00,0,2", "00|0|2");
        
        int numIndex = 0; // Track which number we're placing
        // Same pattern as row 0. Column 2 becomes "2,5" and column 22 becomes "32,35".
        for (int c = 1; c < COLS; c++)
        {
            if (c % 2 == 1) // Odd columns: numbers (1, 3, 5, 7, 9, 11, 13, 15, 17, 19, 21, 23)
            {
                if (numIndex < numbers.Length)
                {
                    int num = numbers[numIndex];
                    gridData[2, c] = new GridCellData("number", num.ToString(), num.ToString());
                    numIndex++;
                }
            }
            else // Even columns: splits between adjacent numbers
            {
                // Split should be after the previous number was placed
                if (numIndex > 0 && numIndex < numbers.Length)
                {
                    int num1 = numbers[numIndex - 1]; // Previous number
                    int num2 = numbers[numIndex];     // Next number
                    gridData[2, c] = new GridCellData("split", $"{num1},{num2}", $"{num1}|{num2}");
                }
            }
        }
    }
    
    /// <summary>
    /// Initialize Row 3: Second row from bottom with Corners and Splits
    /// Pattern: Corner (top of block), Split (right side of up number, bottom of down number)
    /// </summary>
    private void InitializeRow3()
    {
        // Column 0: Street "0, 1, 2"
        gridData[3, 0] = new GridCellData("street", "0,1,2", "0|1|2");
        
        // Column 1: 1-2 split (right side of 0, bottom of 1, under 2)
        gridData[3, 1] = new GridCellData("split", "1,2", "1|2");
        
        // Column 2: Corner 1-2-4-5 (top of 1-2 block, has 4-5 beneath)
        gridData[3, 2] = new GridCellData("corner", "1,2,4,5", "");
        
        // Column 3: 4-5 split (right side of 4, bottom of 5, under 5)
        gridData[3, 3] = new GridCellData("split", "4,5", "4|5");
        
        // Column 4: Corner 4-5-7-8 (top of 4-5 block, has 7-8 beneath)
        gridData[3, 4] = new GridCellData("corner", "4,5,7,8", "");
        
        // Column 5: 7-8 split (right side of 7, bottom of 8, under 8)
        gridData[3, 5] = new GridCellData("split", "7,8", "7|8");
        
        // Column 6: Corner 7-8-10-11 (top of 7-8 block, has 10-11 beneath)
        gridData[3, 6] = new GridCellData("corner", "7,8,10,11", "");
        
        // Column 7: 10-11 split (right side of 10, bottom of 11, under 11)
        gridData[3, 7] = new GridCellData("split", "10,11", "10|11");
        
        // Column 8: Corner 10-11-13-14 (top of 10-11 block, has 13-14 beneath)
        gridData[3, 8] = new GridCellData("corner", "10,11,13,14", "");
        
        // Column 9: 13-14 split (right side of 13, bottom of 14, under 14)
        gridData[3, 9] = new GridCellData("split", "13,14", "13|14");
        
        // Column 10: Corner 13-14-16-17 (top of 13-14 block, has 16-17 beneath)
        gridData[3, 10] = new GridCellData("corner", "13,14,16,17", "");
        
        // Column 11: 16-17 split (right side of 16, bottom of 17, under 17)
        gridData[3, 11] = new GridCellData("split", "16,17", "16|17");
        
        // Column 12: Corner 16-17-19-20 (top of 16-17 block, has 19-20 beneath)
        gridData[3, 12] = new GridCellData("corner", "16,17,19,20", "");
        
        // Column 13: 19-20 split (right side of 19, bottom of 20, under 20)
        gridData[3, 13] = new GridCellData("split", "19,20", "19|20");
        
        // Column 14: Corner 19-20-22-23 (top of 19-20 block, has 22-23 beneath)
        gridData[3, 14] = new GridCellData("corner", "19,20,22,23", "");
        
        // Column 15: 22-23 split (right side of 22, bottom of 23, under 23)
        gridData[3, 15] = new GridCellData("split", "22,23", "22|23");
        
        // Column 16: Corner 22-23-25-26 (top of 22-23 block, has 25-26 beneath)
        gridData[3, 16] = new GridCellData("corner", "22,23,25,26", "");
        
        // Column 17: 25-26 split (right side of 25, bottom of 26, under 26)
        gridData[3, 17] = new GridCellData("split", "25,26", "25|26");
        
        // Column 18: Corner 25-26-28-29 (top of 25-26 block, has 28-29 beneath)
        gridData[3, 18] = new GridCellData("corner", "25,26,28,29", "");
        
        // Column 19: 28-29 split (right side of 28, bottom of 29, under 29)
        gridData[3, 19] = new GridCellData("split", "28,29", "28|29");
        
        // Column 20: Corner 28-29-31-32 (top of 28-29 block, has 31-32 beneath)
        gridData[3, 20] = new GridCellData("corner", "28,29,31,32", "");
        
        // Column 21: 31-32 split (right side of 31, bottom of 32, under 32)
        gridData[3, 21] = new GridCellData("split", "31,32", "31|32");
        
        // Column 22: Corner 31-32-34-35 (top of 31-32 block, has 34-35 beneath)
        gridData[3, 22] = new GridCellData("corner", "31,32,34,35", "");
        
        // Column 23: 34-35 split (right side of 34, bottom of 35, under 35)
        gridData[3, 23] = new GridCellData("split", "34,35", "34|35");
    }
    
    /// <summary>
    /// Initialize Row 4: Bottom row with Numbers and Splits
    /// Even columns are spaces between numbers
    /// Odd columns: 1, 4, 7, 10, 13, 16, 19, 22, 25, 28, 31, 34
    /// Even columns: Splits between numbers
    /// </summary>
    private void InitializeRow4()
    {
        int[] numbers = { 1, 4, 7, 10, 13, 16, 19, 22, 25, 28, 31, 34 };
        
        // Column 0: Split "0-1"
        gridData[4, 0] = new GridCellData("split", "0,1", "0|1");
        
        int numIndex = 0; // Track which number we're placing
        // Same pattern as row 0. Column 2 becomes "1,4" and column 22 becomes "31,34".
        for (int c = 1; c < COLS; c++)
        {
            if (c % 2 == 1) // Odd columns: numbers (1, 3, 5, 7, 9, 11, 13, 15, 17, 19, 21, 23)
            {
                if (numIndex < numbers.Length)
                {
                    int num = numbers[numIndex];
                    gridData[4, c] = new GridCellData("number", num.ToString(), num.ToString());
                    numIndex++;
                }
            }
            else // Even columns: splits between adjacent numbers
            {
                // Split should be after the previous number was placed
                if (numIndex > 0 && numIndex < numbers.Length)
                {
                    int num1 = numbers[numIndex - 1]; // Previous number
                    int num2 = numbers[numIndex];     // Next number
                    gridData[4, c] = new GridCellData("split", $"{num1},{num2}", $"{num1}|{num2}");
                }
            }
        }
    }
    
    /// <summary>
    /// Initialize Row 5: Bottom-most row with Five, Streets and Lines
    /// Pattern: Five, Street (1-3), Line (1-6), Street (4-6), Line (4-9), Street (7-9), etc.
    /// Streets: 1-2-3, 4-5-6, 7-8-9, 10-11-12, 13-14-15, 16-17-18, 19-20-21, 22-23-24, 25-26-27, 28-29-30, 31-32-33, 34-35-36
    /// Lines: 1-6, 4-9, 7-12, 10-15, 13-18, 16-21, 19-24, 22-27, 25-30, 28-33, 31-36 (each spans two adjacent streets)
    /// </summary>
    private void InitializeRow5()
    {
        
        // Column 0: Five "0, 00, 1, 2, 3"
        gridData[5, 0] = new GridCellData("five", "00,0,1,2,3", "Top");
        

        // Column 1: Street "1-2-3"
        gridData[5, 1] = new GridCellData("street", "1,2,3", "1-3");

        // Column 2: Line "1-6" (streets 1-2-3 and 4-5-6)     
        gridData[5, 2] = new GridCellData("line", "1,2,3,4,5,6", "1-6");

        // Column 3: Street "4-5-6"
        gridData[5, 3] = new GridCellData("street", "4,5,6", "4-6");

        // Column 4: Line "4-9" (streets 4-5-6 and 7-8-9)
        gridData[5, 4] = new GridCellData("line", "4,5,6,7,8,9", "4-9");

        // Column 5: Street "7-8-9"
        gridData[5, 5] = new GridCellData("street", "7,8,9", "7-9");

        // Column 6: Line "7-12" (streets 7-8-9 and 10-11-12)
        gridData[5, 6] = new GridCellData("line", "7,8,9,10,11,12", "7-12");

        // Column 7: Street "10-11-12"
        gridData[5, 7] = new GridCellData("street", "10,11,12", "10-12");

        // Column 8: Line "10-15" (streets 10-11-12 and 13-14-15)
        gridData[5, 8] = new GridCellData("line", "10,11,12,13,14,15", "10-15");



        // Column 9: Street "13-14-15"
        gridData[5, 9] = new GridCellData("street", "13,14,15", "13-15");

        // Column 10: Line "13-18" (streets 13-14-15 and 16-17-18)
        gridData[5, 10] = new GridCellData("line", "13,14,15,16,17,18", "13-18");

        // Column 11: Street "16-17-18"
        gridData[5, 11] = new GridCellData("street", "16,17,18", "16-18");

        // Column 12: Line "16-21" (streets 16-17-18 and 19-20-21)
        gridData[5, 12] = new GridCellData("line", "16,17,18,19,20,21", "16-21");

        // Column 13: Street "19-20-21"
        gridData[5, 13] = new GridCellData("street", "19,20,21", "19-21");

        // Column 14: Line "19-24" (streets 19-20-21 and 22-23-24)
        gridData[5, 14] = new GridCellData("line", "19,20,21,22,23,24", "19-24");

        // Column 15: Street "22-23-24"
        gridData[5, 15] = new GridCellData("street", "22,23,24", "22-24");

        // Column 16: Line "22-27" (streets 22-23-24 and 25-26-27)
        gridData[5, 16] = new GridCellData("line", "22,23,24,25,26,27", "22-27");

        // Column 17: Street "25-26-27"
        gridData[5, 17] = new GridCellData("street", "25,26,27", "25-27");
        
        // Column 18: Line "25-30" (streets 25-26-27 and 28-29-30)
        gridData[5, 18] = new GridCellData("line", "25,26,27,28,29,30", "25-30");

        // Column 19: Street "28-29-30"
        gridData[5, 19] = new GridCellData("street", "28,29,30", "28-30");

        // Column 20: Line "28-33" (streets 28-29-30 and 31-32-33)
        gridData[5, 20] = new GridCellData("line", "28,29,30,31,32,33", "28-33");

        // Column 21: Street "31-32-33"
        gridData[5, 21] = new GridCellData("street", "31,32,33", "31-33");

        // Column 22: Line "31-36" (streets 31-32-33 and 34-35-36)
        gridData[5, 22] = new GridCellData("line", "31,32,33,34,35,36", "31-36");

        // Column 23: Street "34-35-36"
        gridData[5, 23] = new GridCellData("street", "34,35,36", "34-36");
    }
    
    private void GenerateGrid()
    {
        if (betButtonPrefab == null)
        {
            Debug.LogError("Bet button prefab not assigned!");
            return;
        }
        
        if (gridContainer == null)
        {
            Debug.LogError("Grid container not assigned!");
            return;
        }

        // Clear existing buttons
        // First, collect all child objects to destroy (safer than iterating while modifying)
        List<GameObject> childrenToDestroy = new List<GameObject>();
        // Destroy takes effect only at the end of the frame, so old buttons remain under
        // gridContainer next to the new ones until then.
        foreach (Transform child in gridContainer)
        {
            childrenToDestroy.Add(child.gameObject);
        }
        
        // Destroy them safely
        foreach (GameObject child in childrenToDestroy)
        {
            if (child != null)
                Destroy(child);
        }
        
        // Clear the list to remove any null references
        childrenToDestroy.Clear();

        if (gridData == null)
        {
            Debug.LogError("gridData is null! Call InitializeGridData() first.");
            return;
        }

        // Create all 6x24 buttons
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                // The six InitializeRow methods fill every cell, so this check matters only if a
                // row method leaves a cell empty.
                if (gridData[row, col] != null)
                {
                    // Instantiate prefab and parent it to grid container
                    GameObject btnObj = Instantiate(betButtonPrefab, gridContainer);
                    
                    if (btnObj == null)
                    {
                        Debug.LogError($"Failed to instantiate button prefab for cell [{row},{col}]");
                        continue;
                    }
                    
                    // Set unique name for this button
                    btnObj.name = $"BetBtn_{row}_{col}";
                    
                    // Set position (no localScale changes - use normal scale)
                    RectTransform rt = btnObj.GetComponent<RectTransform>();
                    if (rt != null)
                    {
                        // With the default 50 × 40 buttons and spacing 2, column 5 sits at x 260
                        // and row 2 at y −84 from the anchor. The whole grid spans 24 × 52 − 2 =
                        // 1246 by 6 × 42 − 2 = 250 units.
                        float x = col * (buttonWidth + spacing);
                        float y = -row * (buttonHeight + spacing); // Negative Y to grow downward
                        rt.anchoredPosition = new Vector2(x, y);
                        rt.sizeDelta = new Vector2(buttonWidth, buttonHeight);
                    }
                    
                    // Setup button (transparent but clickable)
                    Image btnImg = btnObj.GetComponent<Image>();
                    if (btnImg != null)
                    {
                        // An Image with alpha 0 is still hit by UI raycasts, so the cell stays
                        // invisible but tappable until a bet turns it white.
                        btnImg.color = new Color(1f, 1f, 1f, 0f); // Fully transparent
                        btnImg.raycastTarget = true; // Must be true to receive clicks
                    }
                    
                    // Clear button text initially (will show bet amount when placed)
                    // No label text needed, just amount shown on click
                    SetButtonText(btnObj, "");
                    
                    // Set up press handling on the button
                    Button btn = btnObj.GetComponent<Button>();
                    if (btn != null)
                    {
                        // A for-loop variable is one variable shared by every iteration, so each
                        // lambda needs its own copy. Without these copies every click would see
                        // the values the loop ended with.
                        int capturedRow = row;
                        int capturedCol = col;
                        // This id must keep the "grid_row_col" form that ContinuousBettingRoutine
                        // parses, and it is also the key in the long-press dictionaries.
                        string gridId = $"grid_{row}_{col}";
                        
                        // Remove any default onClick listeners (Unity Button has onClick listener built-in)
                        btn.onClick.RemoveAllListeners();
                        
                        // Use EventTrigger for press-and-hold detection with long press rapid betting
                        EventTrigger trigger = btnObj.GetComponent<EventTrigger>();
                        // The prefab may already carry an EventTrigger; its entries are cleared
                        // below so regenerating the grid never stacks duplicate handlers.
                        if (trigger == null)
                        {
                            trigger = btnObj.AddComponent<EventTrigger>();
                        }
                        
                        // Clear existing triggers
                        trigger.triggers.Clear();
                        
                        // PointerDown - start detection
                        EventTrigger.Entry pressEntry = new EventTrigger.Entry();
                        pressEntry.eventID = EventTriggerType.PointerDown;
                        pressEntry.callback.AddListener((data) => { OnBetButtonPointerDown(gridId, (PointerEventData)data); });
                        trigger.triggers.Add(pressEntry);
                        
                        // PointerUp - end press, handle click or release
                        EventTrigger.Entry releaseEntry = new EventTrigger.Entry();
                        releaseEntry.eventID = EventTriggerType.PointerUp;
                        releaseEntry.callback.AddListener((data) => { OnBetButtonPointerUp(gridId, (PointerEventData)data); });
                        trigger.triggers.Add(releaseEntry);
                        
                        // PointerExit - handle cancel
                        EventTrigger.Entry exitEntry = new EventTrigger.Entry();
                        exitEntry.eventID = EventTriggerType.PointerExit;
                        exitEntry.callback.AddListener((data) => { OnBetButtonPointerExit(gridId, (PointerEventData)data); });
                        trigger.triggers.Add(exitEntry);
                        
                        // PointerClick - handle normal click
                        EventTrigger.Entry clickEntry = new EventTrigger.Entry();
                        clickEntry.eventID = EventTriggerType.PointerClick;
                        clickEntry.callback.AddListener((data) => { OnGridPointerClick(gridId, capturedRow, capturedCol, (PointerEventData)data); });
                        trigger.triggers.Add(clickEntry);
                    }
                    else
                    {
                        Debug.LogWarning($"No Button component found on prefab for cell [{row},{col}]");
                    }
                    
                    gridButtons[row, col] = btnObj;
                }
            }
        }
    }
    
    private void InitializeOutsideBetInfo()
    {
        // Map outside button references to OutsideBetInfo
        if (button0 != null)
            outsideBets["0"] = new OutsideBetInfo("0", "number", "0", button0, button0.gameObject);
        if (button00 != null)
            outsideBets["00"] = new OutsideBetInfo("00", "number", "00", button00, button00.gameObject);
        if (button0And00 != null)
            outsideBets["0_and_00"] = new OutsideBetInfo("0_and_00", "split", "0,00", button0And00, button0And00.gameObject);
        
        // Dozens
        if (dozenButtons != null)
        {
            // Only the first three entries are used, in Inspector order, so index 0 is dozen 1.
            for (int i = 0; i < Mathf.Min(dozenButtons.Length, GameConstants.ROULETTE_DOZEN_COUNT); i++)
            {
                if (dozenButtons[i] != null)
                {
                    string key = $"dozen_{i + 1}";
                    outsideBets[key] = new OutsideBetInfo(key, "dozen", (i + 1).ToString(), dozenButtons[i], dozenButtons[i].gameObject);
                }
            }
        }
        
        // Even/Odd
        if (evenOddButtons != null)
        {
            // Index 0 is even and index 1 is odd; further entries are ignored.
            for (int i = 0; i < Mathf.Min(evenOddButtons.Length, GameConstants.ROULETTE_EVEN_ODD_COUNT); i++)
            {
                if (evenOddButtons[i] != null)
                {
                    string key = i == 0 ? "even" : "odd";
                    outsideBets[key] = new OutsideBetInfo(key, key, key, evenOddButtons[i], evenOddButtons[i].gameObject);
                }
            }
        }
        
        // Low/High
        if (lowHighButtons != null)
        {
            // Index 0 is low and index 1 is high; further entries are ignored.
            for (int i = 0; i < Mathf.Min(lowHighButtons.Length, GameConstants.ROULETTE_HIGH_LOW_COUNT); i++)
            {
                if (lowHighButtons[i] != null)
                {
                    string key = i == 0 ? "low" : "high";
                    outsideBets[key] = new OutsideBetInfo(key, key, key, lowHighButtons[i], lowHighButtons[i].gameObject);
                }
            }
        }
        
        // Red/Black
        if (redBlackButtons != null)
        {
            // Index 0 is red and index 1 is black, stored under "color_red" and "color_black".
            for (int i = 0; i < Mathf.Min(redBlackButtons.Length, GameConstants.ROULETTE_RED_BLACK_COUNT); i++)
            {
                if (redBlackButtons[i] != null)
                {
                    string key = i == 0 ? "red" : "black";
                    string colorKey = "color_" + key;
                    outsideBets[colorKey] = new OutsideBetInfo(colorKey, "color", key, redBlackButtons[i], redBlackButtons[i].gameObject);
                }
            }
        }
        
        // Columns
        if (columnButtons != null)
        {
            // Only the first three entries are used, so index 0 is column 1.
            for (int i = 0; i < Mathf.Min(columnButtons.Length, GameConstants.ROULETTE_COLUMN_COUNT); i++)
            {
                if (columnButtons[i] != null)
                {
                    string key = $"column_{i + 1}";
                    outsideBets[key] = new OutsideBetInfo(key, "column", (i + 1).ToString(), columnButtons[i], columnButtons[i].gameObject);
                }
            }
        }
    }
    
    private void SetupOutsideButtonHandlers()
    {
        // Setup handlers for all outside bet buttons
        foreach (var kvp in outsideBets)
        {
            // These keys serve both as the outside bet keys and as long-press ids, next to the
            // "grid_row_col" ids of grid cells.
            string key = kvp.Key;
            OutsideBetInfo betInfo = kvp.Value;
            
            if (betInfo.button != null)
            {
                // Remove any default onClick listeners (Unity Button has onClick listener built-in)
                betInfo.button.onClick.RemoveAllListeners();
                
                // Capture variables for closure
                string capturedBetType = betInfo.betType;
                string capturedBetValue = betInfo.betValue;
                
                // Use EventTrigger for press-and-hold detection with long press rapid betting
                EventTrigger trigger = betInfo.button.gameObject.GetComponent<EventTrigger>();
                if (trigger == null)
                {
                    trigger = betInfo.button.gameObject.AddComponent<EventTrigger>();
                }
                
                // Clear existing triggers
                trigger.triggers.Clear();
                
                // PointerDown - start detection
                EventTrigger.Entry pressEntry = new EventTrigger.Entry();
                pressEntry.eventID = EventTriggerType.PointerDown;
                pressEntry.callback.AddListener((data) => { OnBetButtonPointerDown(key, (PointerEventData)data); });
                trigger.triggers.Add(pressEntry);
                
                // PointerUp - end press, handle click or release
                EventTrigger.Entry releaseEntry = new EventTrigger.Entry();
                releaseEntry.eventID = EventTriggerType.PointerUp;
                releaseEntry.callback.AddListener((data) => { OnBetButtonPointerUp(key, (PointerEventData)data); });
                trigger.triggers.Add(releaseEntry);
                
                // PointerExit - handle cancel
                EventTrigger.Entry exitEntry = new EventTrigger.Entry();
                exitEntry.eventID = EventTriggerType.PointerExit;
                exitEntry.callback.AddListener((data) => { OnBetButtonPointerExit(key, (PointerEventData)data); });
                trigger.triggers.Add(exitEntry);
                
                // PointerClick - handle normal click
                EventTrigger.Entry clickEntry = new EventTrigger.Entry();
                clickEntry.eventID = EventTriggerType.PointerClick;
                clickEntry.callback.AddListener((data) => { OnOutsidePointerClick(key, capturedBetType, capturedBetValue, (PointerEventData)data); });
                trigger.triggers.Add(clickEntry);
            }
        }
    }
    
    /// <summary>
    /// Make outside buttons transparent but clickable (hidden until user clicks)
    /// </summary>
    private void MakeOutsideButtonsInvisibleButClickable()
    {
        foreach (var betInfo in outsideBets.Values)
        {
            if (betInfo.buttonGameObject != null)
            {
                Image btnImg = betInfo.buttonGameObject.GetComponent<Image>();
                if (btnImg != null)
                {
                    btnImg.color = new Color(1f, 1f, 1f, 0f); // Fully transparent
                    btnImg.raycastTarget = true; // Must be true to receive clicks
                }
                
                // Hide text initially
                SetButtonText(betInfo.buttonGameObject, "");
            }
        }
    }
    
    /// <summary>
    /// Helper method to find and set text on button GameObject
    /// </summary>
    private void SetButtonText(GameObject buttonObj, string text)
    {
        if (buttonObj == null) return;

        // Use cached text component reference
        Component cachedText;
        // A cached component is reused without a fresh lookup. A button with neither text type is
        // never cached, so its child search repeats on every call.
        if (textComponentCache.TryGetValue(buttonObj, out cachedText))
        {
            // Use cached reference
            if (cachedText is TextMeshProUGUI tmp)
            {
                tmp.text = text;
                return;
            }
            else if (cachedText is Text unityText)
            {
                unityText.text = text;
                return;
            }
        }

        // First time lookup and cache
        TextMeshProUGUI tmpComponent = buttonObj.GetComponentInChildren<TextMeshProUGUI>();
        // TextMeshPro text is preferred over legacy Text when a button has both.
        // GetComponentInChildren checks the object itself and its active children.
        if (tmpComponent != null)
        {
            textComponentCache[buttonObj] = tmpComponent;
            tmpComponent.text = text;
            return;
        }

        Text unityTxtComponent = buttonObj.GetComponentInChildren<Text>();
        if (unityTxtComponent != null)
        {
            textComponentCache[buttonObj] = unityTxtComponent;
            unityTxtComponent.text = text;
        }
    }
    
    #endregion

    #region Long Press Detection
    
    /// <summary>
    /// Called when a bet button is pressed down - used for rapid betting detection
    /// </summary>
    private void OnBetButtonPointerDown(string id, PointerEventData eventData)
    {
        // While betting is closed no start time is recorded, so neither a long press nor its
        // repeat betting can begin.
        if (!canPlaceBets) return;
        
        // Each press overwrites the previous start time for this id. Time.time and WaitForSeconds
        // both follow Time.timeScale, so with a time scale of 0 a hold never reaches the threshold
        // and repeat betting stalls.
        buttonPressStartTime[id] = Time.time;
        isLongPressing[id] = false;
        
        // Start checking for long press
        StartCoroutine(CheckLongPress(id));
    }
    
    /// <summary>
    /// Called when pointer down on grid cell
    /// </summary>
    private void OnGridPointerDown(string gridId, PointerEventData eventData)
    {
        OnBetButtonPointerDown(gridId, eventData);
    }
    
    /// <summary>
    /// Called when grid cell is clicked (normal click, not long press)
    /// </summary>
    private void OnGridPointerClick(string gridId, int row, int col, PointerEventData eventData)
    {
        // A tap while betting is closed ends here without raising OnBetError, so the
        // closed-betting error in OnGridCellClicked is not raised for taps.
        if (!canPlaceBets) return;
        
        // If we're long pressing, don't trigger normal click
        if (isLongPressing.ContainsKey(gridId) && isLongPressing[gridId])
        {
            return; // Long press is handling it
        }
        
        // Ignore a press that is still held long enough to count as a long press
        if (buttonPressStartTime.ContainsKey(gridId) && 
            Time.time - buttonPressStartTime[gridId] >= longPressDuration)
        {
            return;
        }
        
        // This is a normal click
        OnGridCellClicked(row, col);
    }
    
    /// <summary>
    /// Called when outside button is clicked
    /// </summary>
    private void OnOutsidePointerClick(string key, string betType, string betValue, PointerEventData eventData)
    {
        // As with grid taps, an outside tap while betting is closed returns silently here.
        if (!canPlaceBets) return;
        
        // If we're long pressing, don't trigger normal click
        if (isLongPressing.ContainsKey(key) && isLongPressing[key])
        {
            return; // Long press is handling it
        }
        
        // Ignore a press that is still held long enough to count as a long press
        if (buttonPressStartTime.ContainsKey(key) && 
            Time.time - buttonPressStartTime[key] >= longPressDuration)
        {
            return;
        }
        
        // This is a normal click
        OnOutsideButtonClicked(key, betType, betValue);
    }
    
    /// <summary>
    /// Called when a bet button is released - stops continuous betting
    /// </summary>
    private void OnBetButtonPointerUp(string id, PointerEventData eventData)
    {
        // Stop continuous betting if it was active
        if (continuousBettingCoroutines.ContainsKey(id) && continuousBettingCoroutines[id] != null)
        {
            StopCoroutine(continuousBettingCoroutines[id]);
            // The entry is nulled and the start time removed; removing the start time also ends
            // any CheckLongPress still waiting for this id.
            continuousBettingCoroutines[id] = null;
        }
        
        // Clear the press; the long-press flag stays set so that the click which follows this
        // release places no extra chip, and the next press clears it
        buttonPressStartTime.Remove(id);
        
        // Note: We don't call OnGridCellClicked here for buttons that use EventTrigger PointerClick
        // The PointerClick event will handle it separately to avoid double-calling
    }
    
    /// <summary>
    /// Called when pointer exits a button - handles hover release
    /// </summary>
    private void OnBetButtonPointerExit(string id, PointerEventData eventData)
    {
        // Stop continuous betting if pointer exited (cancel long press)
        if (continuousBettingCoroutines.ContainsKey(id) && continuousBettingCoroutines[id] != null)
        {
            StopCoroutine(continuousBettingCoroutines[id]);
            continuousBettingCoroutines[id] = null;
        }
        
        // Cancel long press
        isLongPressing[id] = false;
        // Leaving the button counts as a release: repeat betting stops and the press can no longer
        // turn into a long press.
        buttonPressStartTime.Remove(id);
    }
    
    /// <summary>
    /// Coroutine that checks if button is still pressed after threshold
    /// </summary>
    private System.Collections.IEnumerator CheckLongPress(string id)
    {
        // Release and pointer exit remove the start time, which ends this loop without starting
        // repeat betting.
        while (buttonPressStartTime.ContainsKey(id))
        {
            float pressDuration = Time.time - buttonPressStartTime[id];
            
            if (pressDuration >= longPressDuration)
            {
                // Long press detected - start continuous betting
                if (!isLongPressing.ContainsKey(id) || !isLongPressing[id])
                {
                    // A second press on the same id starts another checker. If an earlier one
                    // already began repeat betting, the flag checked just above keeps it from
                    // starting twice.
                    OnBetButtonLongPress(id);
                }
                yield break; // Stop checking once we've triggered
            }
            
            yield return null; // Check every frame
        }
    }
    
    /// <summary>
    /// Called when long press is detected - starts continuous betting
    /// </summary>
    private void OnBetButtonLongPress(string id)
    {
        // Betting can close during the hold, so the flag is checked again at the moment the
        // threshold is reached.
        if (!canPlaceBets)
        {
            OnBetError?.Invoke("Betting is closed. No new bets allowed in the last 10 seconds.");
            return;
        }
        
        isLongPressing[id] = true;
        MarkPlayerInteraction();
        
        // Start continuous betting coroutine
        if (continuousBettingCoroutines.ContainsKey(id) && continuousBettingCoroutines[id] != null)
        {
            StopCoroutine(continuousBettingCoroutines[id]);
        }
        
        continuousBettingCoroutines[id] = StartCoroutine(ContinuousBettingRoutine(id));
    }
    
    /// <summary>
    /// Coroutine that places bets continuously while button is held
    /// </summary>
    private System.Collections.IEnumerator ContinuousBettingRoutine(string id)
    {
        // The loop ends when the release or exit handler stops it, when betting closes, or
        // when the next chip would not fit the balance. Each pass places one chip and then waits
        // longPressInterval.
        while (isLongPressing.ContainsKey(id) && isLongPressing[id] && canPlaceBets)
        {
            // Check if player has sufficient balance before placing bet
            float chipAmount = (selectedChipAmount <= 0f) ? 1f : selectedChipAmount;
            float currentTotalBets = GetTotalBetAmount();
            float availableBalance = GetAvailableBalance();
            
            // This repeats the check inside AddChipToCell and AddOutsideBet. Doing it here too
            // lets the loop stop on the first refused chip instead of raising the same error every
            // interval.
            if (currentTotalBets + chipAmount > availableBalance)
            {
                OnBetError?.Invoke("Insufficient balance");
                // Stop continuous betting
                isLongPressing[id] = false;
                break;
            }
            
            // Parse id to determine if it's a grid cell or outside bet
            if (id.StartsWith("grid_"))
            {
                // Grid cell bet
                string[] parts = id.Split('_');
                // For "grid_3_12" the parts are "grid", "3" and "12", giving row 3 and column 12.
                // An id that does not parse places nothing on this pass.
                if (parts.Length >= 3 &&
                    int.TryParse(parts[1], out int row) &&
                    int.TryParse(parts[2], out int col))
                {
                    AddChipToCell(row, col, chipAmount);
                }
            }
            else
            {
                // Outside bet
                if (outsideBets.TryGetValue(id, out OutsideBetInfo betInfo))
                {
                    AddOutsideBet(id, betInfo.betType, betInfo.betValue, chipAmount);
                }
            }
            
            OnBetButtonClicked?.Invoke();
            
            // Wait for interval before next bet
            yield return new WaitForSeconds(longPressInterval);
        }
        
        // Clean up
        if (continuousBettingCoroutines.ContainsKey(id))
        {
            // The entry is set to null rather than removed, so a later long press on the same id
            // does not try to stop a routine that has already ended.
            continuousBettingCoroutines[id] = null;
        }
    }
    
    #endregion
    
    #region Grid Cell Betting
    
    /// <summary>
    /// Called when a grid cell is clicked
    /// </summary>
    private void OnGridCellClicked(int row, int col)
    {
        if (!canPlaceBets)
        {
            ProductionLogger.LogWarning("Betting is closed. canPlaceBets is false.");
            OnBetError?.Invoke("Betting is closed. No new bets allowed in the last 10 seconds.");
            return;
        }
        
        // selectedChipAmount is always > 0 from lockout and chip selection
        float chipAmount = selectedChipAmount;
        
        // Safety check (shouldn't happen normally)
        if (chipAmount <= 0)
        {
            ProductionLogger.LogWarning("No chip selected or chip amount is 0. Defaulting to 1.");
            chipAmount = 1f; // Fallback default
        }

        // Mark that player has interacted this session (for auto-min-bet logic)
        MarkPlayerInteraction();

        // Add chip directly
        AddChipToCell(row, col, chipAmount);
        OnBetButtonClicked?.Invoke();
    }
    
    /// <summary>
    /// Add a chip bet to a grid cell (can be called multiple times for multiple bets on same cell)
    /// </summary>
    public void AddChipToCell(int row, int col, float chipAmount, bool skipBalanceCheck = false)
    {
        // Out-of-range cells are ignored silently, without an error event.
        if (row < 0 || row >= ROWS || col < 0 || col >= COLS) return;
        
        // Check for sufficient balance before adding bet
        float currentTotalBet = GetTotalBetAmount();
        float availableBalance = GetAvailableBalance();
        
        // With skipBalanceCheck true the chip is placed whatever the balance, so the table total
        // can end up above playerBalance. Every later checked placement is then refused until bets
        // are removed or the balance rises.
        if (!skipBalanceCheck)
        { 
            // Bets on the table are never deducted from playerBalance, so the whole table total
            // plus this chip is compared with the full balance. With a balance of 100 and 95 on
            // the table, a 5 chip is accepted because equality is allowed, and a 10 chip is
            // refused.
            if (currentTotalBet + chipAmount > availableBalance)
            {
                ProductionLogger.LogWarning($"Insufficient balance: {currentTotalBet + chipAmount} > {availableBalance}");
                OnBetError?.Invoke("Insufficient balance");
                return;
            }
        }
        
        // Repeated chips on one cell add up: three 5 chips give a total of 15, shown as "15", with
        // three separate history entries.
        CellBetInfo cellBet = cellBets[row, col];
        // Always add to the cell total (can stack multiple bets on same cell)
        cellBet.totalAmount += chipAmount;
        cellBet.hasActiveBet = true;
        

        // Get cell data to store bet details
        GridCellData cellData = gridData[row, col];
        string betKey = $"grid_{row}_{col}";
        string betType = cellData?.betType ?? "unknown";
        string betValue = cellData?.numbers ?? "";
        
        // Add to unified click history with specific bet details
        clickHistory.Add(new UnifiedBetHistoryEntry(BetSource.Grid, betKey, betType, betValue, chipAmount, row, col));
        
        // Update visual (shows total amount, updates with each click)
        UpdateGridCellVisual(row, col);
        
        // Flash number buttons on keyboard
        FlashNumberButtonsForGridBet(row, col);

        // The event fires after the total, history and visual are updated, so listeners read the
        // new total.
        OnTotalBetAmountChanged?.Invoke(GetTotalBetAmount());
        
        // Stop winning number button flash when player places any bet
        StopWinningNumberButtonFlash();
    }
    
    /// <summary>
    /// Update the visual display of a grid cell
    /// </summary>
    private void UpdateGridCellVisual(int row, int col)
    {
        if (row < 0 || row >= ROWS || col < 0 || col >= COLS) return;
        
        GameObject btnObj = gridButtons[row, col];
        if (btnObj == null) return;
        
        // "F0" below shows whole numbers only, so a fractional total is rounded on screen while
        // the stored total keeps the fraction.
        CellBetInfo cellBet = cellBets[row, col];
        
        // Show total amount in the cell (updates with each click)
        if (cellBet.totalAmount > 0)
        {
            // Make button visible to show chip placed
            Image btnImg = btnObj.GetComponent<Image>();
            if (btnImg != null)
            {
                btnImg.color = Color.white;
            }
            
            // Show total amount on button
            SetButtonText(btnObj, cellBet.totalAmount.ToString("F0"));
        }
        else
        {
            // No bet - make transparent again
            Image btnImg = btnObj.GetComponent<Image>();
            if (btnImg != null)
            {
                btnImg.color = new Color(1f, 1f, 1f, 0f); // Transparent
            }
            SetButtonText(btnObj, "");
        }
    }
    
    #endregion
    
    #region Outside Bet Placement
    
    /// <summary>
    /// Called when an outside bet button is clicked
    /// </summary>
    private void OnOutsideButtonClicked(string key, string betType, string betValue)
    {
        if (!canPlaceBets)
        {
            Debug.LogWarning("Betting is closed. canPlaceBets is false.");
            OnBetError?.Invoke("Betting is closed. No new bets allowed in the last 10 seconds.");
            return;
        }
        
        // selectedChipAmount is always > 0 from lockout and chip selection
        float chipAmount = selectedChipAmount;

        // Safety check (shouldn't happen normally)
        if (chipAmount <= 0)
        {
            Debug.LogWarning("No chip selected or chip amount is 0.");
            return;
        }

        // Mark that player has interacted this session (for auto-min-bet logic)
        MarkPlayerInteraction();

        // Add chip directly
        AddOutsideBet(key, betType, betValue, chipAmount);
        OnBetButtonClicked?.Invoke();
    }
    
    /// <summary>
    /// Add a chip bet to an outside bet
    /// </summary>
    private void AddOutsideBet(string key, string betType, string betValue, float chipAmount)
    {
        // Unknown keys are dropped with a log warning and no OnBetError.
        if (!outsideBets.ContainsKey(key))
        {
            Debug.LogWarning($"Bet key not found: {key}");
            return;
        }
        
        // Check for sufficient balance before adding bet
        float currentTotalBet = GetTotalBetAmount();
        float availableBalance = GetAvailableBalance();
        
        if (currentTotalBet + chipAmount > availableBalance)
        {
            ProductionLogger.LogWarning($"Insufficient balance: {currentTotalBet + chipAmount} > {availableBalance}");
            OnBetError?.Invoke("Insufficient balance");
            return;
        }
        
        OutsideBetInfo betInfo = outsideBets[key];
        betInfo.totalAmount += chipAmount;

        // Add to unified click history with specific bet details
        clickHistory.Add(new UnifiedBetHistoryEntry(
            BetSource.Outside,
            key,
            betType,
            betValue,
            chipAmount
        ));

        // Update visual
        UpdateOutsideBetVisual(key);

        // Flash number buttons on keyboard
        FlashNumberButtonsForOutsideBet(betType, betValue);

        // As with grid bets, the event fires only after the total, history and visual are updated.
        OnTotalBetAmountChanged?.Invoke(GetTotalBetAmount());
        
        // Stop winning number button flash when player places any bet
        StopWinningNumberButtonFlash();
    }
    
    /// <summary>
    /// Update the visual display of an outside bet
    /// </summary>
    private void UpdateOutsideBetVisual(string key)
    {
        if (!outsideBets.ContainsKey(key)) return;
        
        OutsideBetInfo betInfo = outsideBets[key];
        if (betInfo == null || betInfo.buttonGameObject == null)
        {
            return;
        }
        
        Image btnImg = betInfo.buttonGameObject.GetComponent<Image>();
        
        // Show total amount (updates with each chip click)
        if (betInfo.totalAmount > 0)
        {
            if (btnImg != null)
            {
                // Change to chip sprite if available
                if (chipSprite != null)
                {
                    btnImg.sprite = chipSprite;
                }
                
                // Make button visible with white color
                btnImg.color = Color.white;
            }
            
            // Show total amount on button
            SetButtonText(betInfo.buttonGameObject, betInfo.totalAmount.ToString("F0"));
        }
        else
        {
            if (btnImg != null)
            {
                btnImg.color = new Color(1f, 1f, 1f, 0f); // Transparent
            }
            SetButtonText(betInfo.buttonGameObject, "");
        }
    }
    
    #endregion
    
    #region Bet Management
    
    /// <summary>
    /// Cancel the most recent active bet (can be from grid or outside)
    /// </summary>
    public void CancelSpecificBet()
    {
        if (clickHistory.Count == 0)
        {
            return;
        }

        // Get last bet from unified history
        UnifiedBetHistoryEntry lastAction = clickHistory[clickHistory.Count - 1];
        // History is last-in, first-out across grid and outside bets together. An empty history
        // does nothing and raises no event.
        clickHistory.RemoveAt(clickHistory.Count - 1);

        if (lastAction.source == BetSource.Grid)
        {
            CellBetInfo gridCellBet = cellBets[lastAction.gridRow, lastAction.gridCol];
            // Only this entry's chip comes off; at 0 the cell clears
            gridCellBet.totalAmount -= lastAction.amount;
            if (gridCellBet.totalAmount <= 0)
            {
                gridCellBet.Reset();
            }
            UpdateGridCellVisual(lastAction.gridRow, lastAction.gridCol);
        }
        else // Outside
        {
            if (outsideBets.ContainsKey(lastAction.betKey))
            {
                OutsideBetInfo betInfo = outsideBets[lastAction.betKey];
                
                // An outside undo removes exactly this entry's amount. A result at or below zero
                // is clamped to 0 and the button is hidden.
                betInfo.totalAmount -= lastAction.amount;
                
                // When totalAmount reaches 0, clear button display
                if (betInfo.totalAmount <= 0)
                {
                    betInfo.totalAmount = 0;
                    
                    // Clear button display and restore transparent background
                    if (betInfo.buttonGameObject != null)
                    {
                        Image btnImg = betInfo.buttonGameObject.GetComponent<Image>();
                        if (btnImg != null)
                        {
                            btnImg.color = new Color(1f, 1f, 1f, 0f); // Fully transparent
                        }
                        SetButtonText(betInfo.buttonGameObject, "");
                    }
                }
                else
                {
                    // Still has bets, just update the visual
                    UpdateOutsideBetVisual(lastAction.betKey);
                }
            }
        }

        OnTotalBetAmountChanged?.Invoke(GetTotalBetAmount());
    }
    
    
    /// <summary>
    /// Cancel all active bets (both grid and outside)
    /// </summary>
    public void CancelAllBets()
    {
        // Reset all grid cells
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                if (cellBets != null && cellBets[row, col] != null)
                {
                    cellBets[row, col].Reset();
                    UpdateGridCellVisual(row, col);
                }
            }
        }
        
        // Reset all outside bets
        foreach (var betInfo in outsideBets.Values)
        {
            betInfo.totalAmount = 0;
            UpdateOutsideBetVisual(betInfo.betKey);
        }
        
        // History is cleared after all totals are zeroed, so no undo entry outlives its bet.
        clickHistory.Clear();

        // Listeners hear a total of 0 before OnBetsCleared fires, so clear handlers see an empty
        // table.
        OnTotalBetAmountChanged?.Invoke(0f);
        OnBetsCleared?.Invoke();
    }

    #endregion
    
    #region Bet Calculation
    
    /// <summary>
    /// Get total bet amount across all active bets (grid + outside)
    /// </summary>
    public float GetTotalBetAmount()
    {
        float total = 0f;
        
        // Add grid bets
        if (cellBets != null)
        {
            for (int row = 0; row < ROWS; row++)
            {
                for (int col = 0; col < COLS; col++)
                {
                    // Only cells flagged hasActiveBet count. AddChipToCell sets the flag with
                    // every chip, and Reset clears it together with the total.
                    if (cellBets[row, col] != null && cellBets[row, col].hasActiveBet)
                    {
                        total += cellBets[row, col].totalAmount;
                    }
                }
            }
        }
        
        // Add outside bets
        foreach (var betInfo in outsideBets.Values)
        {
            // Outside totals are summed directly because they carry no active flag.
            total += betInfo.totalAmount;
        }
        
        return total;
    }
    
    /// <summary>
    /// Get total pending bet amount (same as GetTotalBetAmount)
    /// </summary>
    public float GetTotalPendingBetAmount()
    {
        return GetTotalBetAmount();
    }
    
    
    /// <summary>
    /// Get click history count
    /// </summary>
    public int GetClickHistoryCount()
    {
        return clickHistory.Count;
    }
    #endregion
    
    #region Bet Retrieval for API
    
    /// <summary>
    /// Get all active bets grouped by bet_type for API
    /// Returns list of BetData with bet_type, bet_value, and amount
    /// Bets with the same bet_type and bet_value will have amounts summed together
    /// </summary>
    public List<BetData> GetAllBetsForAPI()
    {
        // Dictionary to accumulate total amounts by bet_type and bet_value
        Dictionary<string, BetData> aggregatedBets = new Dictionary<string, BetData>();
        
        // Add grid bets
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                CellBetInfo cellBet = cellBets?[row, col]; // null while grid betting is disabled
                // Only cells with a positive total are reported, even when hasActiveBet is set.
                if (cellBet != null && cellBet.hasActiveBet && cellBet.totalAmount > 0)
                {
                    GridCellData cellData = gridData[row, col];
                    if (cellData != null)
                    {
                        // Create key from bet_type and bet_value to group similar bets
                        string key = $"{cellData.betType}_{cellData.numbers}";
                        
                        if (aggregatedBets.ContainsKey(key))
                        {
                            // Add to existing bet amount
                            aggregatedBets[key].amount += cellBet.totalAmount;
                        }
                        else
                        {
                            // Create new aggregated bet entry
                            aggregatedBets[key] = new BetData
                            {
                                bet_type = cellData.betType,
                                bet_value = cellData.numbers,
                                amount = cellBet.totalAmount
                            };
                        }
                    }
                }
            }
        }
        
        // Add outside bets
        foreach (var kvp in outsideBets)
        {
            OutsideBetInfo betInfo = kvp.Value;
            if (betInfo.totalAmount > 0)
            {
                string betType = betInfo.betType;
                string betValue = betInfo.betValue;
                
                // Create key from bet_type and bet_value to group similar bets
                string key = $"{betType}_{betValue}";
                
                if (aggregatedBets.ContainsKey(key))
                {
                    // Add to existing bet amount
                    aggregatedBets[key].amount += betInfo.totalAmount;
                }
                else
                {
                    // Create new aggregated bet entry
                    aggregatedBets[key] = new BetData
                    {
                        bet_type = betType,
                        bet_value = betValue,
                        amount = betInfo.totalAmount
                    };
                }
            }
        }
        
        // Convert dictionary to list
        return new List<BetData>(aggregatedBets.Values);
    }
    
    /// <summary>
    /// Get current pending grid bets as PendingBetInfo list
    /// </summary>
    public List<PendingBetInfo> GetPendingBets()
    {
        // Only grid cells are listed; outside bets never appear in this list.
        List<PendingBetInfo> pendingBets = new List<PendingBetInfo>();
        
        // Add grid bets
        for (int row = 0; row < ROWS; row++)
        {
            for (int col = 0; col < COLS; col++)
            {
                CellBetInfo cellBet = cellBets?[row, col]; // null while grid betting is disabled
                if (cellBet != null && cellBet.hasActiveBet && cellBet.totalAmount > 0)
                {
                    GridCellData cellData = gridData[row, col];
                    if (cellData != null)
                    {
                        pendingBets.Add(new PendingBetInfo
                        {
                            row = row,
                            col = col,
                            betType = cellData.betType,
                            numbers = cellData.numbers,
                            amount = cellBet.totalAmount
                        });
                    }
                }
            }
        }
        
        return pendingBets;
    }
    #endregion
    #region Public API
    
    /// <summary>
    /// Get cell data for a specific grid position
    /// </summary>
    public GridCellData GetCellData(int row, int col)
    {
        if (row < 0 || row >= ROWS || col < 0 || col >= COLS) return null;
        return gridData?[row, col];
    }
    
    /// <summary>
    /// Get cell bet info for a specific grid position
    /// </summary>
    public CellBetInfo GetCellBetInfo(int row, int col)
    {
        if (row < 0 || row >= ROWS || col < 0 || col >= COLS) return null;
        return cellBets?[row, col];
    }
    
    /// <summary>
    /// Regenerate the grid
    /// </summary>
    public void RegenerateGrid()
    {
        // Cell totals and click history restart from zero, while outside totals and their buttons
        // keep their current state.
        InitializeCellBets();
        InitializeGridData();
        GenerateGrid();
        clickHistory.Clear();
    }
    
    /// <summary>
    /// Select chip amount for betting
    /// Set isUserClick = true when this is called from a manual chip button click
    /// </summary>
    public void SelectChip(float amount, bool isUserClick = false)
    {
        // Any value is stored, including zero or negative. A grid tap or a long press then places
        // 1, while an outside tap places nothing.
        selectedChipAmount = amount;

        // Only record as user interaction if this is a manual user click (not programmatic)
        if (isUserClick)
        {
            // Programmatic calls leave isUserClick false, so listeners hear only real chip button
            // taps.
            OnChipSelected?.Invoke();
        }
    }
    
    /// <summary>
    /// Validate bet amount (check minimum bet and balance)
    /// </summary>
    public bool ValidateBet(float amount)
    {
        if (!canPlaceBets)
        {
            OnBetError?.Invoke("Betting is closed. No new bets allowed in the last 10 seconds.");
            return false;
        }
        
        // The amount is checked on its own; bets already on the table are not added here, unlike
        // in the placement paths.
        if (amount < minimumBet)
        {
            OnBetError?.Invoke($"Minimum bet is ${minimumBet:F2}");
            return false;
        }

        if (amount > playerBalance)
        {
            OnBetError?.Invoke($"Insufficient balance. Required: ${amount:F2}, Available: ${playerBalance:F2}");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fetch current player balance from server
    /// </summary>
    public void FetchPlayerBalance()
    {
        // Use ApiService to fetch balance
        ApiService.Instance.Get(
            ApiConfig.Url("/api/player/balance"),
            (responseJson) =>
            {
                try
                {
                    // JsonUtility throws on malformed JSON, which the catch below logs.
                    // playerBalance changes only when success is true and data is present.
                    var balanceResponse = JsonUtility.FromJson<BalanceResponse>(responseJson);
                    
                    if (balanceResponse.success && balanceResponse.data != null)
                    {
                        // OnBalanceUpdated fires only after playerBalance is set, so listeners
                        // read the new value.
                        playerBalance = balanceResponse.data.balance;
                        OnBalanceUpdated?.Invoke(playerBalance);
                    }
                    else
                    {
                        ProductionLogger.LogWarning("Failed to fetch balance: Invalid response");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error parsing balance response: {ex.Message}");
                }
            },
            (error) =>
            {
                Debug.LogError($"Failed to fetch player balance: {error}");
            },
            true // requiresAuth
        );
    }

    /// <summary>
    /// Get available balance
    /// </summary>
    public float GetAvailableBalance()
    {
        return playerBalance;
    }

    /// <summary>
    /// Set all betting buttons enabled/disabled state
    /// </summary>
    public void SetAllButtonsEnabled(bool enabled)
    {
        // Bet placement is gated by canPlaceBets, so nothing is changed here
    }

    #endregion
    
    #region Previous Bet Management

    /// <summary>
    /// Load previous bets from Last Session API response
    /// Called when Last Session API check completes with hasData = true
    /// </summary>
    public void LoadPreviousBets(PreviousBetData[] bets)
    {
        // Just cache the data - don't apply yet
        previousBets.Clear();
        if (bets != null)
        {
            // Earlier contents are always discarded, and a null array leaves the cache empty.
            previousBets.AddRange(bets);
        }
    }
    
    /// <summary>
    /// Trigger bet error event (for validation failures before API calls)
    /// </summary>
    public void TriggerBetError(string error)
    {
        OnBetError?.Invoke(error);
    }
    
    /// <summary>
    /// Set player balance and update available balance
    /// </summary>
    public void SetPlayerBalance(float balance)
    {
        playerBalance = balance;
        OnBalanceUpdated?.Invoke(playerBalance);
    }
    
    #endregion

    #region Number Button Highlight System
    
    /// <summary>
    /// Array containing all 38 number buttons (0-36, 00 at index 37)
    /// </summary>
    public Button[] allButtons;
    
    
    
    /// <summary>
    /// Get button indices for numbers string, handling "00" -> 37
    /// </summary>
    private List<int> GetButtonIndicesForNumbers(string numbers)
    {
        List<int> indices = new List<int>();
        if (string.IsNullOrEmpty(numbers)) return indices;
        
        // Entries are trimmed and empty ones dropped. "00" maps to 37, and any other text must
        // parse to 0–36 or it is skipped. "00,3,2" gives 37, 3 and 2, and "0" gives index 0, so 0
        // and 00 never share a button.
        string[] nums = numbers.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string numStr in nums)
        {
            string trimmed = numStr.Trim();
            if (trimmed == "00")
            {
                indices.Add(GameConstants.ROULETTE_SPECIAL_00_INDEX);
            }
            else if (int.TryParse(trimmed, out int num) && num >= 0 && num <= GameConstants.ROULETTE_NUMBERS)
            {
                indices.Add(num);
            }
        }
        
        return indices;
    }
    
    /// <summary>
    /// Get button indices for outside bet type and value
    /// </summary>
    private List<int> GetButtonIndicesForBetType(string betType, string betValue)
    {
        List<int> indices = new List<int>();
        
        // An unknown type falls through with an empty list, and the callers then start no flash.
        switch (betType)
        {
            case "number":
                // Single number
                return GetButtonIndicesForNumbers(betValue);
                
            case "split":
                // Two numbers
                return GetButtonIndicesForNumbers(betValue);
                
            case "dozen":
                // 1st dozen: 1-12, 2nd: 13-24, 3rd: 25-36
                int dozenStart = (int.Parse(betValue) - 1) * 12 + 1;
                for (int i = dozenStart; i < dozenStart + 12; i++)
                {
                    indices.Add(i);
                }
                break;
                
            case "column":
                // Column 1: 1,4,7,10,13,16,19,22,25,28,31,34 (indices 1,4,7,...,34)
                // Column 2: 2,5,8,11,14,17,20,23,26,29,32,35 (indices 2,5,8,...,35)
                // Column 3: 3,6,9,12,15,18,21,24,27,30,33,36 (indices 3,6,9,...,36)
                int columnNum = int.Parse(betValue);
                // Column 2 yields 2, 5, 8, … 35; each column steps by 3 and stops at 36.
                for (int i = columnNum; i <= GameConstants.ROULETTE_NUMBERS; i += GameConstants.ROULETTE_COLUMN_COUNT)
                {
                    indices.Add(i);
                }
                break;
                
            case "color":
                // Red: 1,3,5,7,9,12,14,16,18,19,21,23,25,27,30,32,34,36
                // Black: 2,4,6,8,10,11,13,15,17,20,22,24,26,28,29,31,33,35
                int[] redNumbers = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };
                int[] blackNumbers = { 2, 4, 6, 8, 10, 11, 13, 15, 17, 20, 22, 24, 26, 28, 29, 31, 33, 35 };
                
                // Any value other than "red" lights the black numbers.
                if (betValue == "red")
                {
                    indices.AddRange(redNumbers);
                }
                else
                {
                    indices.AddRange(blackNumbers);
                }
                break;
                
            case "even":
                // 2,4,6,8,...,36 (indices 2,4,6,...,36)
                for (int i = 2; i <= GameConstants.ROULETTE_NUMBERS; i += 2)
                {
                    indices.Add(i);
                }
                break;
                
            case "odd":
                // 1,3,5,7,...,35 (indices 1,3,5,...,35)
                for (int i = 1; i <= GameConstants.ROULETTE_NUMBERS; i += 2)
                {
                    indices.Add(i);
                }
                break;
                
            case "low":
                // 1-18
                for (int i = 1; i <= 18; i++)
                {
                    indices.Add(i);
                }
                break;
                
            case "high":
                // 19-36
                for (int i = 19; i <= GameConstants.ROULETTE_NUMBERS; i++)
                {
                    indices.Add(i);
                }
                break;
        }
        
        return indices;
    }
    
    /// <summary>
    /// Coroutine to flash/highlight number buttons for a short duration
    /// </summary>
    private System.Collections.IEnumerator FlashNumberButtons(List<int> indices)
    {
        // Without allButtons assigned no button is lit.
        if (allButtons == null) yield break;
        
        // Flash ON - make buttons visible with highlight color (no chip display)
        foreach (int buttonIndex in indices)
        {
            // Indices past the end of allButtons, or without an assigned button, are skipped, so a
            // shorter array simply lights fewer buttons.
            if (buttonIndex >= 0 && buttonIndex < allButtons.Length && allButtons[buttonIndex] != null)
            {
                Image btnImage = allButtons[buttonIndex].GetComponent<Image>();
                if (btnImage != null)
                {
                    // Make button visible with highlight color (no sprite/chip)
                    btnImage.color = new Color(0.196f, 0.38f, 0.176f, 1f);
                }
            }
        }
        
        // Wait for flash duration
        yield return new WaitForSeconds(highlightFlashDuration);
        
        // Flash OFF - restore to transparent (hidden)
        foreach (int buttonIndex in indices)
        {
            if (buttonIndex >= 0 && buttonIndex < allButtons.Length && allButtons[buttonIndex] != null)
            {
                Image btnImage = allButtons[buttonIndex].GetComponent<Image>();
                if (btnImage != null)
                {
                    // Restore to transparent (hidden state)
                    btnImage.color = new Color(1f, 1f, 1f, 0f);
                }
            }
        }
    }
    
    /// <summary>
    /// Flash button indices for grid cell bet
    /// </summary>
    private void FlashNumberButtonsForGridBet(int row, int col)
    {
        GridCellData cellData = gridData[row, col];
        if (cellData != null)
        {
            List<int> indices = GetButtonIndicesForNumbers(cellData.numbers);
            if (indices.Count > 0)
            {
                // Each bet starts its own flash. With the default 0.5 s the covered buttons turn
                // green and then go transparent again.
                StartCoroutine(FlashNumberButtons(indices));
            }
        }
    }
    
    /// <summary>
    /// Flash button indices for outside bet
    /// </summary>
    private void FlashNumberButtonsForOutsideBet(string betType, string betValue)
    {
        List<int> indices = GetButtonIndicesForBetType(betType, betValue);
        if (indices.Count > 0)
        {
            StartCoroutine(FlashNumberButtons(indices));
        }
    }
    
    #endregion

    #region Auto-Confirm and Auto-Revert


    /// <summary>
    /// Mark that player has placed a manual bet this session
    /// This prevents auto-min-bet from applying on new bets
    /// </summary>
    public void MarkPlayerInteraction()
    {
        hasPlayerInteractedThisSession = true;
    }

    /// <summary>
    /// Reset player interaction tracking (call on round change)
    /// </summary>
    public void ResetPlayerInteractionState()
    {
        hasPlayerInteractedThisSession = false;
    }

    /// <summary>
    /// Check if player has placed any bet this session
    /// </summary>
    public bool HasPlayerInteractedThisSession()
    {
        return hasPlayerInteractedThisSession;
    }
    
    /// <summary>
    /// Apply previous bets directly
    /// </summary>
    public void ApplyPreviousBets(PreviousBetData[] previousBets)
    {
        // The parameter hides the previousBets field, so the cache filled by LoadPreviousBets is
        // used here only when a caller passes it in.
        if (previousBets == null || previousBets.Length == 0)
        {
            Debug.LogWarning("No previous bets to apply");
            return;
        }
        
        // Check if betting is still open
        if (!canPlaceBets)
        {
            // While betting is closed nothing is applied, not even the entries that would fit the
            // balance.
            Debug.LogWarning("Cannot apply previous bets: betting is closed");
            OnBetError?.Invoke("Cannot apply bets: betting is closed");
            return;
        }
        
        // Bets are applied in array order with balance checks, so earlier entries use up the
        // balance and a later one that no longer fits is dropped. A dropped outside bet only logs
        // a warning, while a dropped grid bet also raises OnBetError through AddChipToCell.
        foreach (var bet in previousBets)
        {
            ApplySinglePreviousBet(bet);
        }
    }
    
    /// <summary>
    /// Apply a single previous bet by finding the corresponding button
    /// </summary>
    private void ApplySinglePreviousBet(PreviousBetData bet)
    {
        string betType = bet.bet_type;
        string betValue = bet.bet_value;
        float amount = bet.amount;
        
        // Try to find the corresponding button in outsideBets first
        switch (betType)
        {
            case "dozen":
                string dozenKey = "dozen_" + betValue;
                // Previous bets use the same key scheme as InitializeOutsideBetInfo: dozen "2"
                // becomes "dozen_2" and color "red" becomes "color_red". If that button is missing
                // the bet is dropped and not tried on the grid.
                if (outsideBets.ContainsKey(dozenKey))
                {
                    AddOutsideBetDirect(dozenKey, "dozen", betValue, amount);
                }
                return;
                
            case "column":
                string columnKey = "column_" + betValue;
                if (outsideBets.ContainsKey(columnKey))
                {
                    AddOutsideBetDirect(columnKey, "column", betValue, amount);
                }
                return;
                
            case "color":
                string colorKey = "color_" + betValue;
                if (outsideBets.ContainsKey(colorKey))
                {
                    AddOutsideBetDirect(colorKey, "color", betValue, amount);
                }
                return;
                
            case "even":
            case "odd":
                if (outsideBets.ContainsKey(betType))
                {
                    AddOutsideBetDirect(betType, betType, betType, amount);
                }
                return;
                
            case "low":
            case "high":
                if (outsideBets.ContainsKey(betType))
                {
                    AddOutsideBetDirect(betType, betType, betType, amount);
                }
                return;
                
            case "number":
                // Special numbers (0, 00)
                if (betValue == "0" && outsideBets.ContainsKey("0"))
                {
                    AddOutsideBetDirect("0", "number", "0", amount);
                    return;
                }
                else if (betValue == "00" && outsideBets.ContainsKey("00"))
                {
                    AddOutsideBetDirect("00", "number", "00", amount);
                    return;
                }
                // A number other than "0" or "00", or a 0/00 bet without its button, falls through
                // to the grid search, which finds number cells by exact text.
                break;
                
            case "split":
                // Check for 0 and 00 split
                if (betValue == "0,00" && outsideBets.ContainsKey("0_and_00"))
                {
                    AddOutsideBetDirect("0_and_00", "split", "0,00", amount);
                    return;
                }
                // Splits other than "0,00" also go to the grid search.
                break;
        }
        
        // If not in outsideBets, try to find in gridData
        FindAndApplyGridBet(betType, betValue, amount);
    }
    
    /// <summary>
    /// Add outside bet directly (balance check can be skipped for restored bets)
    /// </summary>
    private void AddOutsideBetDirect(string key, string betType, string betValue, float chipAmount, bool skipBalanceCheck = false)
    {
        if (!outsideBets.ContainsKey(key))
        {
            Debug.LogWarning($"Outside bet key not found: {key}");
            return;
        }
        
        // Balance check unless skipped
        if (!skipBalanceCheck)
        {
            float currentTotal = GetTotalBetAmount();
            float available = GetAvailableBalance();
            // A refused bet here only logs a warning; unlike AddOutsideBet, no OnBetError is
            // raised.
            if (currentTotal + chipAmount > available)
            {
                Debug.LogWarning($"Insufficient balance when applying bet: {currentTotal + chipAmount} > {available}");
                return;
            }
        }
        
        outsideBets[key].totalAmount += chipAmount;
        
        
        // Add to unified click history with specific bet details
        clickHistory.Add(new UnifiedBetHistoryEntry(
            BetSource.Outside,
            key,
            betType,
            betValue,
            chipAmount
        ));

        // Update visual
        UpdateOutsideBetVisual(key);
        // Unlike AddOutsideBet, restored outside bets neither flash the number buttons nor stop
        // the winning-number flash.
        OnTotalBetAmountChanged?.Invoke(GetTotalBetAmount());
    }
    
    /// <summary>
    /// Find and apply grid bet by searching gridData
    /// </summary>
    private void FindAndApplyGridBet(string betType, string betValue, float amount, bool skipBalanceCheck = false)
    {
        // Search for the cell with matching type and values
        if (gridData != null)
        {
            for (int row = 0; row < ROWS; row++)
            {
                for (int col = 0; col < COLS; col++)
                {
                    // The numbers text must match exactly, so a restored bet_value needs the same
                    // order and separators as the grid data. "3,2" finds row 1 column 1, while
                    // "2,3" finds nothing and only logs a warning. If several cells matched, the
                    // first in row-major order would win.
                    if (gridData[row, col] != null &&
                        gridData[row, col].betType == betType &&
                        gridData[row, col].numbers == betValue)
                    {
                        // Found the cell, apply the bet
                        AddChipToCell(row, col, amount, skipBalanceCheck);
                        return;
                    }
                }
            }
            
            ProductionLogger.LogWarning($"Could not find grid cell for bet: {betType} - {betValue}");
        }
    }
    #endregion
    #region Winning Number Flash

    /// <summary>
    /// Flash the button with winning number color (weaker green for specificBet end state)
    /// </summary>
    public void FlashWinningNumberButton(string winningNumber)
    {
        // Any running winning-number flash is stopped first, even when the new number turns out to
        // be invalid or empty.
        StopWinningNumberButtonFlash(); // Stop any existing flash
        
        if (string.IsNullOrEmpty(winningNumber))
        {
            return;
        }
        
        if (allButtons == null || allButtons.Length == 0)
        {
            Debug.LogWarning("allButtons array is not assigned. Cannot flash winning number.");
            return;
        }
        
        // Map winning number string to button index
        int buttonIndex = -1;
        
        // Handle "00" special case
        if (winningNumber == "00")
        {
            // This is the same mapping as GetButtonIndicesForNumbers: "00" is 37 and 0–36 map to
            // themselves. Anything else leaves −1 and is only logged.
            buttonIndex = GameConstants.ROULETTE_SPECIAL_00_INDEX;
        }
        else if (int.TryParse(winningNumber, out int number) && number >= 0 && number <= GameConstants.ROULETTE_NUMBERS)
        {
            buttonIndex = number; // Numbers 0-36 map directly to indices 0-36
        }
        
        if (buttonIndex >= 0 && buttonIndex < allButtons.Length && allButtons[buttonIndex] != null)
        {
            // Use weaker green color to indicate specificBet result (less prominent than regular winner flash)
            Color flashGreen = new Color(0.196f, 0.38f, 0.176f, 1f); // Same weaker green as number button flash
            ButtonSpriteFlasher.StartColorFlash(allButtons[buttonIndex], flashGreen, this, highlightFlashDuration, -1); // -1 = infinite loop
        }
        else
        {
            ProductionLogger.LogWarning($"Invalid winning number or button index: {winningNumber} -> {buttonIndex}");
        }
    }
    
    /// <summary>
    /// Stop winning number button flash
    /// </summary>
    public void StopWinningNumberButtonFlash()
    {
        if (allButtons != null)
        {
            for (int i = 0; i < allButtons.Length; i++)
            {
                if (allButtons[i] != null)
                {
                    ButtonSpriteFlasher.StopFlash(allButtons[i]);
                }
            }
        }
    }
    #endregion

    #region Pending Bets (Session Restoration)

    /// <summary>
    /// Apply pending session bets directly without balance checks
    /// Used when restoring game state from API
    /// </summary>
    public void ApplyPendingSessionBets(PendingWinningBet[] pendingBets)
    {
        if (pendingBets == null || pendingBets.Length == 0)
            return;
        
        // Every bet in this restore is applied with skipBalanceCheck set, so the restored total is
        // not limited by playerBalance and no entry is dropped for balance.
        bool skipBalanceCheck = true;
        foreach (var pendingBet in pendingBets)
        {
            string betType = pendingBet.bet_type;
            string betValue = pendingBet.bet_value;
            float amount = pendingBet.amount;
            
            // Try to find and apply to outside bets first
            switch (betType)
            {
                case "dozen":
                    string dozenKey = "dozen_" + betValue;
                    if (outsideBets.ContainsKey(dozenKey))
                    {
                        AddOutsideBetDirect(dozenKey, "dozen", betValue, amount, skipBalanceCheck);
                    }
                    continue;
                    
                case "column":
                    string columnKey = "column_" + betValue;
                    if (outsideBets.ContainsKey(columnKey))
                    {
                        AddOutsideBetDirect(columnKey, "column", betValue, amount, skipBalanceCheck);
                    }
                    continue;
                    
                case "color":
                    string colorKey = "color_" + betValue;
                    if (outsideBets.ContainsKey(colorKey))
                    {
                        AddOutsideBetDirect(colorKey, "color", betValue, amount, skipBalanceCheck);
                    }
                    continue;
                    
                case "even":
                case "odd":
                    if (outsideBets.ContainsKey(betType))
                    {
                        AddOutsideBetDirect(betType, betType, betType, amount, skipBalanceCheck);
                    }
                    continue;
                    
                case "low":
                case "high":
                    if (outsideBets.ContainsKey(betType))
                    {
                        AddOutsideBetDirect(betType, betType, betType, amount, skipBalanceCheck);
                    }
                    continue;
                    
                case "number":
                    if (betValue == "0" && outsideBets.ContainsKey("0"))
                    {
                        AddOutsideBetDirect("0", "number", "0", amount, skipBalanceCheck);
                        continue;
                    }
                    else if (betValue == "00" && outsideBets.ContainsKey("00"))
                    {
                        AddOutsideBetDirect("00", "number", "00", amount, skipBalanceCheck);
                        continue;
                    }
                    // Numbers other than 0 and 00, and every type not listed above, fall through
                    // to the grid search with the balance check still skipped.
                    break;

                case "split":
                    // The 0/00 split is its own button, as in ApplySinglePreviousBet
                    if (betValue == "0,00" && outsideBets.ContainsKey("0_and_00"))
                    {
                        AddOutsideBetDirect("0_and_00", "split", "0,00", amount, skipBalanceCheck);
                        continue;
                    }
                    break;
            }
            
            // Try to find in gridData
            FindAndApplyGridBet(betType, betValue, amount, skipBalanceCheck);
        }
    }

    #endregion
}
