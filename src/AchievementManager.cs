/*
 * Tracks achievement progress against the save data after each frame's game logic. Start loads the
 * save into the static saveData. One of the initReader overloads must then supply thresholds and
 * turn checking on; until that happens, LateUpdate does nothing. While a themed game runs with no
 * active boost, checkAchievement runs every check in turn. The checks raise best-so-far counters
 * from the current level and BoostCount, and set unlock flags through Achieve or AchieveQuiet.
 * Both of those mark hasModified, so the save is written at most once per frame, after all checks.
 */
using UnityEngine;
using Lib.RapidSheetData.Examples;

public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Shared static counter read by the boost and no-boost checks; this class only reads it.
    /// </summary>
    public static int BoostCount = 0;

    public EffectManager _EffectManager;

    public AchievementData AchievementData;

    [SerializeField]
    private GameManager gameManager;
    /// <summary>
    /// Static so the static SaveData method can reach it; it is null until Start runs, and the
    /// checks use it without a null guard.
    /// </summary>
    public static SaveData saveData;

    /// <summary>
    /// Static flag that limits the crown and the visible stage-record message to once while it
    /// stays true; this class sets it but never clears it.
    /// </summary>
    public static bool AchievedStageScore = false;

    void Start()
    {
        saveData = LoadData();
    }
    private bool startCheck = false;

    /// <summary>
    /// Takes supplied thresholds and enables checking; nothing in this class sets startCheck back
    /// to false.
    /// </summary>
    public void initReader(AchievementData AchievementData)
    {
        this.AchievementData = AchievementData;
        startCheck = true;
    }
    /// <summary>
    /// Builds thresholds in code that match the numbers written into the messages, for example
    /// ScoreN 50 for "Get 50 Points"; no check here reads Default or ClearAll.
    /// </summary>
    public void initReader()
    {
        AchievementData = new AchievementData();
        AchievementData.Default = 0;
        AchievementData.ScoreN = 50;
        AchievementData.PlayN = 100;
        AchievementData.BoostNInAGame = 5;
        AchievementData.ScoreN2 = 200;
        AchievementData.ExactN = 100;
        AchievementData.NoBoostTillN = 50;
        AchievementData.ScoreN3 = 300;
        AchievementData.BoostN2InAGame = 9;
        AchievementData.ClearAll = 0;
        startCheck = true;
    }

    /// <summary>
    /// Writes whatever the static saveData holds at the moment of the call.
    /// </summary>
    public static void SaveData()
    {
        DataSaveManager dataSaveManager = new DataSaveManager();
        dataSaveManager.SaveGameData(saveData);
    }
    /// <summary>
    /// Android and other platforms use different DataSaveManager loaders.
    /// </summary>
    public SaveData LoadData()
    {
        DataSaveManager dataSaveManager = new DataSaveManager();

        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("안드로이드");
            return dataSaveManager.LoadGameData2();
        }
        Debug.Log("PC");
        return dataSaveManager.LoadGameData();
    }
    private bool hasModified = false;
    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the checks see the level and boost state
    /// left by that frame's game logic.
    /// </summary>
    private void LateUpdate()
    {
        if (startCheck)
        {
            checkAchievement();
        }
    }

    public void checkAchievement()
    {
        // theme serves below as a 1-based index into StageScore, so theme 0 skips every check;
        // checks also pause while a boost is active.
        if (gameManager.theme > 0 && !gameManager.onBoost)
        {
            checkMaxScore();
            checkStageScore();
            checkDefault();
            checkScoreN();
            checkPlayN();
            checkBoostNInAGame();
            checkScoreN2();
            checkExactN();
            checkNoBoostTillN();
            checkScoreN3();
            checkBoostN2InAGame();

            // A single write here batches several unlocks from one frame into one save. A rise in
            // point counters alone does not trigger a save.
            if (hasModified)
            {
                hasModified = false;
                SaveData();
            }
        }
    }
    /// <summary>
    /// The out parameter lets callers pass a save-data flag field directly, which sets that flag to
    /// true, then plays the effect, unlock and text display.
    /// </summary>
    public void Achieve(out bool achieve, string mention)
    {
        achieve = true;
        hasModified = true;
        _EffectManager.Achieve();
        _EffectManager.LockOff();
        _EffectManager.setAchieveText(mention);
        Debug.Log(mention);
    }
    /// <summary>
    /// Same as Achieve but with no visual effect or text.
    /// </summary>
    public void AchieveQuiet(out bool achieve, string mention)
    {
        achieve = true;
        hasModified = true;
        Debug.Log(mention);
    }
    public void checkMaxScore()
    {
        // level minus one is the score throughout, so level 51 gives a score of 50.
        if(saveData.MaxLevel < gameManager.level - 1)
        {
            saveData.MaxLevel = gameManager.level - 1;

            gameManager.sceneManager.TextMaxScore.text = 
                ""+(gameManager.level - 1);

            AchieveQuiet(out saveData.unlockDefault, "New Record!");
        }
    }
    
    public void checkStageScore()
    {
        // Per-theme best score: theme 3 reads and writes StageScore[2].
        if (saveData.StageScore[gameManager.theme - 1] < gameManager.level - 1)
        {
            Debug.Log("현재 테마 값" + gameManager.theme);
            Debug.Log("현재 테마 스코어" + saveData.StageScore[gameManager.theme - 1]);

            Debug.Log("현재 스코어" + saveData.StageScore[gameManager.theme - 1]);
            saveData.StageScore[gameManager.theme - 1] = gameManager.level - 1;
            
            gameManager.sceneManager.TextStageScore.text =
                "" + (gameManager.level - 1);

            // Only the first stage record while the static flag is clear shows the crown and
            // message; later records just update the stored value and text.
            if (!AchievedStageScore)
            {
                gameManager.ball.CrownOn();
                Achieve(out saveData.unlockDefault, "New Stage Record!");
                AchievedStageScore = true;
            }
        }
    }

    public void checkDefault()
    {
        // Runs only on a save where the flag is still false; AchieveQuiet also marks the save for
        // writing.
        if (!saveData.unlockDefault)
        {
            saveData.unlockDefault = true;
            AchieveQuiet(out saveData.unlockDefault, "Free to play");
        }
    }

    public void checkScoreN()
    {
        if (saveData.pointScoreN < gameManager.level - 1)
        {
            saveData.pointScoreN = gameManager.level - 1;
        }
        // The unlock flag stops repeats, so the effect plays once per save when the score reaches
        // the threshold.
        if (!saveData.unlockScoreN && AchievementData.ScoreN <= gameManager.level - 1)
        {
            Achieve(out saveData.unlockScoreN, "Get 50 Points");
        }
    }
    public void checkPlayN()
    {
        if (saveData.pointPlayN < saveData.pointPlayN)
        {
            saveData.pointPlayN = saveData.pointPlayN;
        }
        if (!saveData.unlockPlayN && AchievementData.PlayN <= saveData.pointPlayN)
        {
            Achieve(out saveData.unlockPlayN, "Play 100 Times");
        }
    }
    public void checkBoostNInAGame()
    {
        // Keeps the largest BoostCount reached; with threshold 5, the unlock fires on the first
        // checked frame where the stored best is 5 or more.
        if (saveData.pointBoostNInAGame < BoostCount)
        {
            saveData.pointBoostNInAGame = BoostCount;
        }
        if (!saveData.unlockBoostNInAGame && AchievementData.BoostNInAGame <= saveData.pointBoostNInAGame)
        {
            Achieve(out saveData.unlockBoostNInAGame, "Boost 5 Times");
        }
    }
    public void checkScoreN2()
    {
        if (saveData.pointScoreN2 < gameManager.level - 1)
        {
            saveData.pointScoreN2 = gameManager.level - 1;
        }
        if (!saveData.unlockScoreN2 && AchievementData.ScoreN2 <= gameManager.level - 1)
        {
            Achieve(out saveData.unlockScoreN2, "Get 200 Points");
        }
    }
    public void checkExactN()
    {
        // Progress is stored only while below the target, so it tops out at 99 with ExactN 100;
        // the unlock needs the score to equal 100 exactly on a checked frame.
        if (saveData.pointExactN < gameManager.level - 1 && 
            gameManager.level - 1 < AchievementData.ExactN)
        {
            saveData.pointExactN = gameManager.level - 1;
        }
        if (!saveData.unlockExactN && gameManager.level - 1 == AchievementData.ExactN)
        {
            Achieve(out saveData.unlockExactN, "Reach Exact 100 Points");
        }
    }
    public void checkNoBoostTillN()
    {
        // Both progress and unlock require BoostCount to be zero, so this counter stays frozen
        // while any boost count is held.
        if (saveData.pointNoBoostTillN < gameManager.level - 1 && BoostCount == 0)
        {
            saveData.pointNoBoostTillN = gameManager.level - 1;
        }
        if (!saveData.unlockNoBoostTillN && AchievementData.NoBoostTillN <= gameManager.level - 1 && BoostCount == 0)
        {
            Achieve(out saveData.unlockNoBoostTillN, "Reach 50 Points without Boost");
        }
    }
    public void checkBoostN2InAGame()
    {
        if(saveData.pointBoostN2InAGame < BoostCount)
        {
            saveData.pointBoostN2InAGame = BoostCount;
        }
        if (!saveData.unlockBoostN2InAGame && AchievementData.BoostN2InAGame <= saveData.pointBoostN2InAGame)
        {
            Achieve(out saveData.unlockBoostN2InAGame, "Boost 9 Times in a row");
        }
    }
    public void checkScoreN3()
    {
        if (saveData.pointScoreN3 < gameManager.level - 1)
        {
            saveData.pointScoreN3 = gameManager.level - 1;
        }
        if (!saveData.unlockScoreN3 && AchievementData.ScoreN3 <= gameManager.level - 1)
        {
            Achieve(out saveData.unlockScoreN3, "Get 300 Points");
        }
    }

    /// <summary>
    /// Records the purchase quietly and saves at once instead of waiting for checkAchievement, then
    /// switches to theme 8 and refreshes the unlock scene and theme UI.
    /// </summary>
    public void AchieveTheme8()
    {
        AchieveQuiet(out saveData.unlockScoreN3, "Buy Theme8");
        SaveData();
        gameManager.sceneManager.setTheme("8");
        gameManager.sceneManager.setUnlockScene();
        gameManager.sceneManager.offThemeUI();
    }
    /// <summary>
    /// Same sequence as AchieveTheme8, for theme 9.
    /// </summary>
    public void AchieveTheme9()
    {
        AchieveQuiet(out saveData.unlockBoostN2InAGame, "Buy Theme9");
        SaveData();
        gameManager.sceneManager.setTheme("9");
        gameManager.sceneManager.setUnlockScene();
        gameManager.sceneManager.offThemeUI();
    }

    /// <summary>
    /// Counts eight unlock flags; pointClearAll keeps the highest count seen, and the unlock needs
    /// all eight set.
    /// </summary>
    public void checkClearAll()
    {
        int ctr = 0;
        if (saveData.unlockDefault) { ctr++; }
        if (saveData.unlockScoreN) { ctr++; }
        if (saveData.unlockScoreN2) { ctr++; }
        if (saveData.unlockScoreN3) { ctr++; }
        if (saveData.unlockPlayN) { ctr++; }
        if (saveData.unlockBoostNInAGame) { ctr++; }
        if (saveData.unlockExactN) { ctr++; }
        if (saveData.unlockNoBoostTillN) { ctr++; }

        if (saveData.pointClearAll < ctr)
        {
            saveData.pointClearAll = ctr;
        }

        if (!saveData.unlockClearAll && ctr >= 8)
        {
            Achieve(out saveData.unlockClearAll, "Boost 9 Times in a row");
        }
    }
}
