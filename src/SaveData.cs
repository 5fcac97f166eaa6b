/*
 * Holds the player's persistent progress in a form Unity can serialize: best level, per-stage
 * scores, play count, the purchase flag, and a paired unlock flag and progress counter for each
 * theme-unlock achievement. SceneManager reads it through AchievementManager.saveData to decide
 * which theme buttons open a theme and to print progress as current points against a target. The
 * constructor gives the state of a fresh save, where only the default unlock is set.
 */
using UnityEngine;


[System.Serializable]
public class SaveData
{
    [SerializeField]
    public int MaxLevel;

    [SerializeField]
    public int[] StageScore;


    [SerializeField]
    public int PlayCount;

    [SerializeField]
    public bool Purchase;

    [SerializeField]
    public bool unlockDefault;

    [SerializeField]
    public int pointDefault;

    [SerializeField]
    public bool unlockScoreN;

    [SerializeField]
    public int pointScoreN;

    [SerializeField]
    public bool unlockPlayN;

    [SerializeField]
    public int pointPlayN;

    [SerializeField]
    public bool unlockBoostNInAGame;

    [SerializeField]
    public int pointBoostNInAGame;

    [SerializeField]
    public bool unlockScoreN2;

    [SerializeField]
    public int pointScoreN2;

    [SerializeField]
    public bool unlockExactN;

    [SerializeField]
    public int pointExactN;

    [SerializeField]
    public bool unlockNoBoostTillN;

    [SerializeField]
    public int pointNoBoostTillN;

    [SerializeField]
    public bool unlockScoreN3;

    [SerializeField]
    public int pointScoreN3;

    [SerializeField]
    public bool unlockBoostN2InAGame;

    [SerializeField]
    public int pointBoostN2InAGame;

    [SerializeField]
    public bool unlockClearAll;

    [SerializeField]
    public int pointClearAll;


    public SaveData()
    {
        MaxLevel = 0;
        Purchase = false;
        // Ten slots. SceneManager reads StageScore[theme - 1], so theme numbers 1 to 10 stay in
        // range; theme 3, for example, reads index 2.
        StageScore = new int[10];
        PlayCount = 0;    

        // This is the only unlock set on a new save, so theme 1 is always in the unlocked list
        // that SceneManager builds from these flags.
        unlockDefault = true;
        pointDefault = 0;
        unlockScoreN = false;
        pointScoreN = 0;
        unlockPlayN = false;
        pointPlayN = 0;
        unlockBoostNInAGame = false;
        pointBoostNInAGame = 0; 
        unlockScoreN2 = false;
        pointScoreN2 = 0;
        unlockExactN = false;
        pointExactN = 0;
        unlockNoBoostTillN = false;
        pointNoBoostTillN = 0;
        unlockScoreN3 = false;
        pointScoreN3 = 0;
        unlockBoostNInAGame = false;
        pointBoostNInAGame = 0;
        unlockClearAll = false;
        pointClearAll = 0;
    }
}
