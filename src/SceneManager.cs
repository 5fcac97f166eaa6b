/*
 * Runs the menu side of the game: the splash, loading and main canvases, theme selection and
 * previews, the purchase state, and a countdown to rewarded video ads. SceneController calls
 * ShowLoading with init and then ShowMain with GameStart. Those calls set flags that Update polls
 * every frame. Once MusicManager2 reports its music loaded while Main is set, Update swaps to the
 * main canvas and calls setUnlockScene, which wires every theme button. Choosing a theme writes
 * its number to gameMamager.theme, while previewing a locked or purchasable theme writes -1, which
 * the guarded canvas methods check before leaving the menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using UnityEngine.UI;
using Lib.RapidSheetData.Examples;

public class SceneManager : MonoBehaviour
{
    public Text debug;
    public GameObject Screen;
    public RectTransform[] BackgroundPanels;
    public Transform ThemeButtonPanel;
    public Text TextScore;
    public Text TextAdCount;
    public GameManager gameMamager;
    public AchievementManager achievementManager;
    public Camera camera;
    public Camera cameraAd;
    public Canvas CanvasSplah;
    public Canvas CanvasLoading;
    public Canvas CanvasMain;
    public GameObject ad_UnPurchased;
    public GameObject ad_Purchased;
    public GameObject PurchaseButton;
    public Canvas CanvasAd;
    public Canvas CanvasRateUs;
    public RectTransform SceneMain_PasePanel;
    public RectTransform SceneMain_MainItems;
    public RectTransform SceneMain_Settings;
    public RectTransform SceneMain_AboutUsPanel;
    public RectTransform SceneMain;
    public RectTransform SceneInGame;
    public Text TextMaxScore;
    public Text TextStageScore;
    public Text TextArtist;
    public RectTransform SceneMain_StageLockPanel;
    public Text TextLockInfo;
    public RectTransform SceneMain_StageBuyPanel;
    public Text TextBuyInfo;
    public GameObject ButtonBuyTheme8;
    public GameObject ButtonBuyTheme9;
    public MusicManager MusicManager;
    public MusicManager2 MusicManager2;
    public Canvas CanvasInGame;
    /// <summary>
    /// Number of entries to CanvasMain left before a rewarded video plays. Update copies it into
    /// TextAdCount every frame.
    /// </summary>
    private int AdCount;
    public RapidSheetDataExample reader;
    //스플레시현제드는 씬 상태변수
    private bool Splash;
    /// <summary>
    /// Loading and Main are set by ShowLoading and ShowMain and only read in Update, which turns
    /// them into canvas changes.
    /// </summary>
    private bool Loading;
    private bool Main;
    /// <summary>
    /// Called from SceneController.ShowMain. It turns the title animator and the Screen sprite back
    /// on before playing the start clip, since GameEnd, AnimatorOff and ScreenOff can leave them
    /// disabled.
    /// </summary>
    public void GameStart()
    {
        SceneMain.GetComponent<Animator>().enabled = true;
        Screen.GetComponent<SpriteRenderer>().enabled = true;
        SceneMain.GetComponent<Animator>().Play("Ani_Title_Start");
    }

    /// <summary>
    /// Reached through SceneAnimatorScript.StartGame2. The main canvas is hidden only when a real
    /// theme is selected, but the fade still plays.
    /// </summary>
    public void GameStart2()
    {
        offCanvasCheck(CanvasMain);
        Screen.GetComponent<Animator>().Play("FadeOut");
    }

    /// <summary>
    /// Shows the in-game canvas only when a real theme is selected, then starts the game through
    /// gameMamager.
    /// </summary>
    public void GameStart3()
    {
        showCanvasCheck(CanvasInGame);
        gameMamager.GameStart();
    }

    public void ScreenOff()
    {
        Screen.GetComponent<SpriteRenderer>().enabled = false;
    }

    public void GameEnd()
    {
        SceneMain.GetComponent<Animator>().enabled = true;
        SceneMain.GetComponent<Animator>().Play("Ani_Title_Return");
    }

    public void showPanel(RectTransform rect)
    {
        rect.gameObject.SetActive(true);
    }

    public void offPanel(RectTransform rect)
    {
        rect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unguarded version used by Update. It matches the canvas by its GameObject name, so renaming
    /// CanvasMain in the scene stops the ad countdown. While Loading stays true, Update calls this
    /// every frame, which restarts AnimatorPlayer with the current theme each time.
    /// </summary>
    public void showCanvas(Canvas canvas)
    {
        if (canvas.name == "CanvasMain")
        {
            subAdCount();
        }
        canvas.gameObject.SetActive(true);
        AnimatorPlayer.SetTheme("" + gameMamager.theme);
        AnimatorPlayer.Play();
    }

    public void offCanvas(Canvas canvas)
    {
        canvas.gameObject.SetActive(false);
    }


    /// <summary>
    /// The same as showCanvas without the animator restart. It does nothing while gameMamager.theme
    /// is -1, so a locked or buy preview cannot open another canvas.
    /// </summary>
    public void showCanvasCheck(Canvas canvas)
    {
        Debug.Log("ShowCanvas" + canvas.name);
        if (gameMamager.theme != -1)
        {
            if (canvas.name == "CanvasMain")
            {
                subAdCount();
            }
            canvas.gameObject.SetActive(true);
        }
    }

    public void offCanvasCheck(Canvas canvas)
    {
        if (gameMamager.theme != -1)
        {
            canvas.gameObject.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void setPurchase()
    {
        // Pulls the bottom edge of SceneMain down to 0, then turns off the ad camera and ad canvas
        // and swaps the ad images.
        SceneMain.offsetMin = new Vector2(SceneMain.offsetMin.x, 0f);
        cameraAd.gameObject.SetActive(false);
        CanvasAd.enabled = false;
        ad_UnPurchased.SetActive(false);
        ad_Purchased.SetActive(true);
        TextAdCount.gameObject.SetActive(false);
        camera.GetComponent<LetterboxCamera.ForceCameraRatio>().enabled = true;
        // A value this large keeps subAdCount decrementing instead of showing a video for any
        // realistic number of visits.
        AdCount = 999999999;
        AchievementManager.saveData.Purchase = true;
        AchievementManager.SaveData();
    }

    public void setUnPurchase()
    {
        camera.GetComponent<LetterboxCamera.ForceCameraRatio>().enabled = true;
        AchievementManager.saveData.Purchase = false;
        TextAdCount.gameObject.SetActive(true);
        AchievementManager.SaveData();
    }

    /// <summary>
    /// The readers are initialised before saveData.Purchase and gameData.adTermN are read below.
    /// </summary>
    public void init()
    {
        gameMamager.initReader();
        achievementManager.initReader();

        if (AchievementManager.saveData.Purchase)
        {
            setPurchase();
        }
        else
        {
            setUnPurchase();
        }

        // Example: adTermN 3 gives AdCount 4. Each entry to the main canvas counts it down 4, 3,
        // 2, 1, and the fourth entry plays a video and resets it to 4, so an ad comes every
        // adTermN + 1 entries.
        AdCount = gameMamager.gameData.adTermN + 1;
        // Update waits for MusicManager2.MusicLoad before leaving the loading canvas.
        MusicManager2.LoadMusicFiles();
    }

    /// <summary>
    /// Maps theme "1" to "9" to a credit line. Any other string leaves TextArtist unchanged.
    /// </summary>
    private void SetArtist(string theme)
    {
        switch (theme)
        {
            case "1":
                TextArtist.text = "JAM Studio - Bubble Game";
                break;
            case "2":
                TextArtist.text = "Vincent Tone - Start Living";
                break;
            case "3":
                TextArtist.text = "JAM Studio - Waver";
                break;
            case "4":
                TextArtist.text = "JAM Studio - Beach";
                break;
            case "5":
                TextArtist.text = "JAM Studio - Never too soon";
                break;
            case "6":
                TextArtist.text = "Dan Phillipson - Rasing Above";
                break;
            case "7":
                TextArtist.text = "Vincent Tone - Escapade ";
                break;
            case "8":
                TextArtist.text = "Vincent Tone - Skyrocketing";
                break;
            case "9":
                TextArtist.text = "Vincent Tone - The urge to win";
                break;
        }
    }

    /// <summary>
    /// The theme string must equal the name of one BackgroundPanels object and parse to its number.
    /// For "3", panel "3" is shown and its sprite and first child are copied into the gameplay
    /// background. gameMamager.theme becomes 3, the stage score comes from StageScore[2], button
    /// child 2 is highlighted, and track "3" starts.
    /// </summary>
    public void setTheme(string theme)
    {
        Debug.Log("Set Theme");
        gameMamager.soundManager.PlaySound_8();

        foreach (RectTransform tr in BackgroundPanels)
        {
            if (tr.name == theme)
            {
                gameMamager.theme = int.Parse(theme);
                tr.gameObject.SetActive(true);
                gameMamager.BackGround.GetComponent<Image>().sprite = tr.GetComponent<Image>().sprite;

                // Destroy is deferred to the end of the frame, so the old decoration is still
                // present this frame but is gone before the next.
                foreach (Transform child in gameMamager.BackGround)
                {
                    Destroy(child.gameObject);
                }

                // Setting parent keeps the clone's world position, so its localPosition is then
                // copied from the template to match its offset inside the panel.
                var backGround = Instantiate(tr.GetChild(0));
                backGround.parent = gameMamager.BackGround;
                backGround.localPosition = tr.GetChild(0).localPosition;
            }
            else
            {
                tr.gameObject.SetActive(false);
            }
        }
        SetArtist(theme);
        setVisiblity(theme);
        TextMaxScore.text = "" + AchievementManager.saveData.MaxLevel;
        // int.Parse runs even when no panel matched above. A non-numeric theme throws here or in
        // setVisiblity.
        TextStageScore.text = "" + AchievementManager.saveData.StageScore[int.Parse(theme) - 1];
        AnimatorPlayer.SetTheme(theme);
        AnimatorPlayer.Play();
        MusicManager2.Stop();
        MusicManager2.setMusic(theme, 1f);
        MusicManager2.Play();
    }

    /// <summary>
    /// Previews a locked theme with its panel, highlight, music through PlayLock, animator and
    /// credit. The gameplay background and scores are left alone, and gameMamager.theme is set to
    /// -1 so the guarded canvas methods refuse to start a game.
    /// </summary>
    public void setLockedTheme(string theme)
    {
        foreach (RectTransform tr in BackgroundPanels)
        {
            if (tr.name == theme)
            {
                tr.gameObject.SetActive(true);
            }
            else
            {
                tr.gameObject.SetActive(false);
            }
        }
        setVisiblity(theme);
        MusicManager2.Stop();
        MusicManager2.setMusic(theme, 1f);
        MusicManager2.PlayLock();
        AnimatorPlayer.SetTheme(theme);
        AnimatorPlayer.Play();
        gameMamager.theme = -1;
        SetArtist(theme);
    }

    /// <summary>
    /// Has the same body as setLockedTheme. Only the caller in setUnlockScene, which opens the buy
    /// panel, makes it different.
    /// </summary>
    public void setBuyTheme(string theme)
    {
        foreach (RectTransform tr in BackgroundPanels)
        {
            if (tr.name == theme)
            {
                tr.gameObject.SetActive(true);
            }
            else
            {
                tr.gameObject.SetActive(false);
            }
        }
        setVisiblity(theme);
        MusicManager2.Stop();
        MusicManager2.setMusic(theme, 1f);
        MusicManager2.PlayLock();
        AnimatorPlayer.SetTheme(theme);
        AnimatorPlayer.Play();
        gameMamager.theme = -1;
        SetArtist(theme);
    }

    /// <summary>
    /// Dims every button to alpha 0.27 and then restores the one at child index theme - 1.
    /// ThemeButtonPanel's child order must follow theme numbers.
    /// </summary>
    public void setVisiblity(string theme)
    {
        foreach (Transform tr in ThemeButtonPanel)
        {
            tr.GetComponent<Image>().color = new Color(1, 1, 1, 0.27f);

        }
        ThemeButtonPanel.GetChild(int.Parse(theme) - 1).GetComponent<Image>().color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// ShowLoading and ShowMain are called by SceneController. Loading is never cleared until
    /// ShowMain runs.
    /// </summary>
    public void ShowLoading()
    {
        Splash = false;
        Loading = true;
    }
    public void ShowMain()
    {
        Loading = false;
        Main = true;
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    // Update is called once per frame
    void Update()
    {
        // Unity also reports the Android back button as Escape, so back quits the app.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        // Re-checked every frame, so the purchase button shrinks to nothing as soon as the flag is
        // saved as true.
        if (AchievementManager.saveData.Purchase)
        {
            PurchaseButton.transform.GetComponent<Animation>().enabled = false;
            PurchaseButton.transform.localScale = Vector3.zero;
        }

        TextAdCount.text = "" + AdCount;

        if (Loading)
        {
            offCanvas(CanvasSplah);
            showCanvas(CanvasLoading);
        }

        // Clearing MusicLoad makes this branch run once per load. That matters because
        // setUnlockScene adds button listeners every time it runs.
        if (MusicManager2.MusicLoad && Main)
        {
            MusicManager2.MusicLoad = false;
            offCanvas(CanvasLoading);
            showCanvas(CanvasMain);
            setUnlockScene();
        }

    }


    /// <summary>
    /// Collects the unlocked theme numbers from the saveData flags, in the fixed order 1 to 9. It
    /// then gives each button from 1 to 9 a listener that shows its goal and progress and previews
    /// it. Themes 8 and 9 use the buy panel; the rest use the lock panel. Unlocked themes get a
    /// second listener that calls offThemeUI and setTheme. Runtime listeners fire in the order they
    /// were added, so a click on an unlocked button first opens the preview and then closes it and
    /// applies the theme.
    /// </summary>
    public void setUnlockScene()
    {
        ArrayList unlockedThemes = new ArrayList();

        if(AchievementManager.saveData.unlockDefault)
        {
            unlockedThemes.Add(1);
        }
        if(AchievementManager.saveData.unlockScoreN)
        {
            unlockedThemes.Add(2);
        }
        if (AchievementManager.saveData.unlockPlayN)
        {
            unlockedThemes.Add(3);
        }
        if (AchievementManager.saveData.unlockBoostNInAGame)
        {
            unlockedThemes.Add(4);
        }
        if (AchievementManager.saveData.unlockScoreN2)
        {
            unlockedThemes.Add(5);
        }
        if (AchievementManager.saveData.unlockExactN)
        {
            unlockedThemes.Add(6);
        }
        if (AchievementManager.saveData.unlockNoBoostTillN)
        {
            unlockedThemes.Add(7);
        }
        if (AchievementManager.saveData.unlockScoreN3)
        {
            unlockedThemes.Add(8);
        }
        if (AchievementManager.saveData.unlockBoostN2InAGame)
        {
            unlockedThemes.Add(9);
        }

        ArrayList IndexList = new ArrayList();

        // Holds the numbers 1 to BackgroundPanels.Length. Only values 1 to 9 match a branch below.
        for (int i =0; i< BackgroundPanels.Length;i++)
        {
            IndexList.Add(i+1);
        }

        foreach (int x in IndexList)
        {
            if(x == 1)
            {
                
                // The foreach variable is a new copy on each pass, so every lambda keeps its own
                // x. The goal label is a fixed string, while the target number comes from
                // AchievementData.
                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setLockStageInfo("Free to play", AchievementManager.saveData.pointDefault, achievementManager.AchievementData.Default);
                    offThemeUI();
                    SceneMain_StageLockPanel.gameObject.SetActive(true);
                    setLockedTheme("" + x);
                });
            }

            if (x == 2)
            {

                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setLockStageInfo("Get 50 Points", AchievementManager.saveData.pointScoreN, achievementManager.AchievementData.ScoreN);
                    offThemeUI();
                    SceneMain_StageLockPanel.gameObject.SetActive(true);
                    setLockedTheme("" + x);
                });
            }

            if (x == 3)
            {

                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setLockStageInfo("Play 100 Times", AchievementManager.saveData.pointPlayN, achievementManager.AchievementData.PlayN);
                    offThemeUI();
                    SceneMain_StageLockPanel.gameObject.SetActive(true);
                    setLockedTheme("" + x);
                });
            }

            if (x == 4)
            {

                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setLockStageInfo("Boost 5 Times", AchievementManager.saveData.pointBoostNInAGame, achievementManager.AchievementData.BoostNInAGame);
                    offThemeUI();
                    SceneMain_StageLockPanel.gameObject.SetActive(true);
                    setLockedTheme("" + x);
                });
            }
            

            if (x == 5)
            {
                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setLockStageInfo("Get 200 Points", AchievementManager.saveData.pointScoreN2, achievementManager.AchievementData.ScoreN2);
                    offThemeUI();
                    SceneMain_StageLockPanel.gameObject.SetActive(true);
                    setLockedTheme("" + x);
                });
            }

            if (x == 6)
            {
                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setLockStageInfo("Reach Exact 100 Points", AchievementManager.saveData.pointExactN, achievementManager.AchievementData.ExactN);
                    offThemeUI();
                    SceneMain_StageLockPanel.gameObject.SetActive(true);
                    setLockedTheme("" + x);
                });
            }

            if (x == 7)
            {
                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setLockStageInfo("Reach 50 Points without Boost", AchievementManager.saveData.pointNoBoostTillN, achievementManager.AchievementData.NoBoostTillN);
                    offThemeUI();
                    SceneMain_StageLockPanel.gameObject.SetActive(true);
                    setLockedTheme("" + x);
                });
            }

            if (x == 8)
            {
                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setBuyStageInfo("Get 300 Points", AchievementManager.saveData.pointScoreN3, achievementManager.AchievementData.ScoreN3);
                    offThemeUI();
                    // The buy panel and the buy buttons are shown and hidden by scale, not by
                    // SetActive, and offThemeUI scales them back to zero.
                    SceneMain_StageBuyPanel.localScale = Vector3.one;
                    ButtonBuyTheme8.transform.localScale = Vector3.one;
                    setBuyTheme("" + x);
                });
            }

            if (x == 9)
            {
                ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                    setBuyStageInfo("Boost 9 Times in a row", AchievementManager.saveData.pointBoostN2InAGame, achievementManager.AchievementData.BoostN2InAGame);
                    offThemeUI();
                    SceneMain_StageBuyPanel.localScale = Vector3.one;
                    ButtonBuyTheme9.transform.localScale = Vector3.one;
                    setBuyTheme("" + x);
                });
            }
        }

        foreach (int x in unlockedThemes)
        {
            ThemeButtonPanel.GetChild(x - 1).GetComponent<Button>().onClick.AddListener(() => {
                offThemeUI();
                setTheme("" + x);
            });

        }

        if (gameMamager.Suffle)
        {
            // Next excludes its upper bound, so with three unlocked themes randInt is 0, 1 or 2,
            // one per list entry.
            int randInt = new System.Random().Next(0, unlockedThemes.Count);
            Debug.Log("셔플값:" + randInt);
            setTheme("" + unlockedThemes[randInt]);
        }
        else
        {
            // A theme of 0 means none was chosen yet, so theme 1 is used.
            if (gameMamager.theme == 0)
            {
                setTheme("1");
            }
            else
            {
                setTheme("" + gameMamager.theme);
            }
        }
    }

    /// <summary>
    /// Runs before every theme action so that only one info panel is open at a time.
    /// </summary>
    public void offThemeUI()
    {
        SceneMain_StageLockPanel.gameObject.SetActive(false);
        SceneMain_StageBuyPanel.localScale = Vector3.zero;
        ButtonBuyTheme8.transform.localScale = Vector3.zero;
        ButtonBuyTheme9.transform.localScale = Vector3.zero;
    }

    public void setLockStageInfo(string Info, int LocalPoint, int ObjectPoint)
    {
        // For example, "Get 50 Points", 12 and 50 produce "Get 50 Points" on one line and "12 /
        // 50" below it.
        TextLockInfo.text = Info + "\n" + LocalPoint + " / " + ObjectPoint;
    }

    public void setBuyStageInfo(string Info, int LocalPoint, int ObjectPoint)
    {
        TextBuyInfo.text = Info + "\n" + LocalPoint + " / " + ObjectPoint;
    }

    /// <summary>
    /// Called on each entry to CanvasMain. Values above 1 count down. At 1 or below, a rewarded
    /// video is requested and the count is refilled from gameData.adTermN.
    /// </summary>
    public void subAdCount()
    {
        if (AdCount > 1)
        {
            AdCount = AdCount - 1;
        }
        else
        {
            MoPubAndroid.ShowRewardedVideo("YOUR_MOPUB_AD_UNIT_ID", null);
            AdCount = gameMamager.gameData.adTermN + 1;
        }
    }

    public void showRatePopup()
    {
    }


}
