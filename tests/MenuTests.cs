/*
 * Checks the main menu. Each test seeds save data in a fresh data folder, brings the menu up
 * through Game.Menu or Scene.Build, and sends clicks, toggles and keys through Scene.Run. It then
 * steps frames and checks canvases, the chosen theme, texts, audio, printed output and what
 * DataSaveManager loads back. The helpers find nested children by name, map 1-based theme numbers
 * to buttons, reload the save and read the song's clip name. Static state such as
 * AnimatorPlayer.theme and AchievementManager.saveData outlives a scene, and the assembly
 * attribute in Game.cs turns off test parallelization.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Searches depth-first in child order and returns the first match, or null when nothing
    /// matches. The root itself is never compared, only its descendants. A direct child's name is
    /// checked before any of its own children are searched.
    /// </summary>
    static Transform Child(Transform root, string name)
    {
        foreach (Transform child in root)
        {
            Transform found = child.name == name ? child : Child(child, name);
            // Relies on Unity's Transform truth test, so a null result falls through to the next
            // sibling.
            if (found)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Theme numbers start at 1 and child indexes at 0, so theme 2 maps to GetChild(1). This
    /// assumes the panel's children are laid out in theme order.
    /// </summary>
    static Transform ThemeButton(Scene scene, int theme) => scene.sceneManager.ThemeButtonPanel.GetChild(theme - 1);

    /// <summary>
    /// Each call builds a new DataSaveManager and loads, so the result is what that load returns
    /// and not the in-memory AchievementManager.saveData.
    /// </summary>
    static SaveData Saved() => new DataSaveManager().LoadGameData();

    /// <summary>
    /// Yields null instead of throwing when the source has no clip.
    /// </summary>
    static string Song(Scene scene) => scene.musicManager2.audioData.clip?.name;

    [Fact]
    public void StartShowsSplashThenLoadingThenMenuWithSavedScores()
    {
        // UNITY_DATA must point at the new folder before the save is written and the scene is
        // built, so both use the same empty data folder.
        Game.Folder();
        var save = new SaveData { MaxLevel = 70 };
        // StageScore is indexed by theme minus one, so index 0 is theme 1's score, which the menu
        // shows as 42 below.
        save.StageScore[0] = 42;
        new DataSaveManager().SaveGameData(save);
        Scene scene = Scene.Build();
        SceneManager sm = scene.sceneManager;
        // The splash is on after one frame, loading after 70 more, and the menu after 110 more.
        // That is 181 frames in all, against Game.Menu's wait of 180 after Build.
        scene.Frame();
        Assert.True(sm.CanvasSplah.gameObject.activeSelf);
        Assert.False(sm.CanvasLoading.gameObject.activeSelf);
        scene.Wait(70);
        Assert.False(sm.CanvasSplah.gameObject.activeSelf);
        Assert.True(sm.CanvasLoading.gameObject.activeSelf);
        scene.Wait(110);
        Assert.False(sm.CanvasLoading.gameObject.activeSelf);
        Assert.True(sm.CanvasMain.gameObject.activeSelf);
        Transform background = scene.gameManager.BackGround;
        Assert.Same(sm.BackgroundPanels[0].GetComponent<Image>().sprite, background.GetComponent<Image>().sprite);
        Assert.Equal("decoration1(Clone)", background.GetChild(0).name);
        Assert.Equal("theme1", Song(scene));
        Assert.True(scene.musicManager2.audioData.isPlaying);
        Assert.Equal("JAM Studio - Bubble Game", sm.TextArtist.text);
        Assert.Equal("70", sm.TextMaxScore.text);
        Assert.Equal("42", sm.TextStageScore.text);
        Assert.Equal("4", sm.TextAdCount.text);
        Assert.Equal("theme1", Child(sm.SceneMain, "ButtonPlay").GetComponent<Animator>().currentState);
        // Only MaxLevel is saved, so themes 2 to 9 are locked. Each click still sets
        // AnimatorPlayer.theme to the clicked number as a string, locked or not.
        for (int i = 1; i <= 9; i++)
        {
            scene.Run("click ButtonTheme" + i);
            Assert.Equal("" + i, AnimatorPlayer.theme);
        }
    }

    [Fact]
    public void ChoosingUnlockedThemeAppliesItsBackgroundSongScoresAndColours()
    {
        // unlockScoreN is the flag that opens theme 2, and StageScore[1] holds theme 2's score.
        var save = new SaveData { MaxLevel = 80, unlockScoreN = true };
        save.StageScore[1] = 57;
        Scene scene = Game.Menu(save);
        SceneManager sm = scene.sceneManager;
        scene.Run("click ButtonTheme2");
        // Five frames are stepped before the checks, so the asserted state holds after the click
        // has had a few frames.
        scene.Wait(5);
        Assert.Equal(2, scene.gameManager.theme);
        Transform background = scene.gameManager.BackGround;
        Assert.Same(sm.BackgroundPanels[1].GetComponent<Image>().sprite, background.GetComponent<Image>().sprite);
        // Comparing every child name shows that theme 1's decoration was replaced, not left beside
        // the new one.
        Assert.Equal(new[] { "decoration2(Clone)" }, background.Cast<Transform>().Select(t => t.name));
        Assert.Equal("theme2", Song(scene));
        Assert.Equal(1f, scene.musicManager2.audioData.volume);
        Assert.Equal("Vincent Tone - Start Living", sm.TextArtist.text);
        Assert.Equal("80", sm.TextMaxScore.text);
        Assert.Equal("57", sm.TextStageScore.text);
        Assert.False(sm.SceneMain_StageLockPanel.gameObject.activeSelf);
        for (int i = 1; i <= 9; i++)
        {
            // The selected theme's button is fully opaque and every other button drops to alpha
            // 0.27.
            Assert.Equal(i == 2 ? 1f : 0.27f, ThemeButton(scene, i).GetComponent<Image>().color.a);
        }
        Assert.Equal("2", AnimatorPlayer.theme);
        Assert.Equal("theme2", Child(sm.SceneMain, "ButtonPlay").GetComponent<Animator>().currentState);
        Assert.Equal("theme2", Child(sm.SceneMain, "ButtonSettings").GetComponent<Animator>().currentState);
    }

    [Fact]
    public void LockedThemePreviewShowsGoalPlaysQuietlyAndRefusesPlay()
    {
        // Nothing opens theme 2 here, so its goal text is built from pointScoreN (23) and the goal
        // of 50.
        Scene scene = Game.Menu(new SaveData { MaxLevel = 30, pointScoreN = 23 });
        SceneManager sm = scene.sceneManager;
        scene.Run("click ButtonTheme2");
        Assert.True(sm.SceneMain_StageLockPanel.gameObject.activeSelf);
        Assert.Equal("Get 50 Points\n23 / 50", sm.TextLockInfo.text);
        Assert.Equal("theme2", Song(scene));
        Assert.True(scene.musicManager2.audioData.isPlaying);
        // A locked theme's song is previewed at volume 0.1, while an unlocked theme in the test
        // above plays at 1.
        Assert.Equal(0.1f, scene.musicManager2.audioData.volume);
        // A theme of -1 means no playable theme is chosen, and the assertions below show that play
        // is then refused.
        Assert.Equal(-1, scene.gameManager.theme);
        scene.Run("click ButtonPlay");
        // Even 120 frames later the menu is still up, no play started and no ball exists.
        scene.Wait(120);
        Assert.True(sm.CanvasMain.gameObject.activeSelf);
        Assert.False(sm.CanvasInGame.gameObject.activeSelf);
        Assert.False(scene.gameManager.Play);
        Assert.Null(scene.gameManager.ball);
        // Theme 1 needs no flag, so choosing it makes the same play button start a play.
        scene.Run("click ButtonTheme1");
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        Assert.True(sm.CanvasInGame.gameObject.activeSelf);
        Assert.True(scene.gameManager.Play);
    }

    [Fact]
    public void BuyOnlyThemePreviewShowsBuyPanelWithItsButton()
    {
        // Themes 8 and 9 use the buy panel, and their progress comes from pointScoreN3 and
        // pointBoostN2InAGame.
        Scene scene = Game.Menu(new SaveData { pointScoreN3 = 120, pointBoostN2InAGame = 4 });
        SceneManager sm = scene.sceneManager;
        scene.Run("click ButtonTheme9");
        // The buy panel and its buttons are shown and hidden by local scale (one or zero), not by
        // active state.
        Assert.Equal(Vector3.one, sm.SceneMain_StageBuyPanel.localScale);
        Assert.Equal("Boost 9 Times in a row\n4 / 9", sm.TextBuyInfo.text);
        Assert.Equal(Vector3.one, sm.ButtonBuyTheme9.transform.localScale);
        // Only the buy button of the previewed theme is scaled to one. Switching to theme 8 below
        // swaps the two buttons.
        Assert.Equal(Vector3.zero, sm.ButtonBuyTheme8.transform.localScale);
        Assert.Equal(-1, scene.gameManager.theme);
        scene.Run("click ButtonTheme8");
        Assert.Equal("Get 300 Points\n120 / 300", sm.TextBuyInfo.text);
        Assert.Equal(Vector3.one, sm.SceneMain_StageBuyPanel.localScale);
        Assert.Equal(Vector3.one, sm.ButtonBuyTheme8.transform.localScale);
        Assert.Equal(Vector3.zero, sm.ButtonBuyTheme9.transform.localScale);
    }

    [Fact]
    public void UnpaidStoreChangesNothingAndBoughtAdRemovalIsSavedAndKept()
    {
        Scene scene = Game.Menu();
        SceneManager sm = scene.sceneManager;
        // Game.Output captures the store's console line. An unpaid purchase must leave the ad
        // camera, the ad canvas, the ad count and the saved Purchase flag as they were.
        string output = Game.Output(() => scene.Run("click ButtonRemoveAds"));
        Assert.Contains("Store: remove_ads not paid", output);
        Assert.True(sm.cameraAd.gameObject.activeSelf);
        Assert.True(sm.CanvasAd.enabled);
        Assert.True(sm.TextAdCount.gameObject.activeSelf);
        Assert.False(Saved().Purchase);
        // Calls setPurchase directly, skipping the store, and then steps one frame before the
        // hiding is checked.
        sm.setPurchase();
        scene.Frame();
        Assert.False(sm.cameraAd.gameObject.activeSelf);
        Assert.False(sm.CanvasAd.enabled);
        Assert.False(sm.TextAdCount.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, sm.PurchaseButton.transform.localScale);
        Assert.True(Saved().Purchase);
        // UNITY_DATA is left unchanged, so the rebuilt scene reads the same data folder and must
        // keep the ads hidden from the saved flag.
        scene = Scene.Build();
        scene.Wait(180);
        Assert.False(scene.sceneManager.cameraAd.gameObject.activeSelf);
        Assert.False(scene.sceneManager.CanvasAd.enabled);
        Assert.False(scene.sceneManager.TextAdCount.gameObject.activeSelf);
        // setUnPurchase clears the saved flag and shows the ad count at once, with no frame
        // stepped.
        scene.sceneManager.setUnPurchase();
        Assert.False(Saved().Purchase);
        Assert.True(scene.sceneManager.TextAdCount.gameObject.activeSelf);
    }

    [Fact]
    public void BoughtThemeEightIsAppliedSavedAndKeptAfterGameOverAndRestart()
    {
        Scene scene = Game.Menu();
        SceneManager sm = scene.sceneManager;
        scene.Run("click ButtonTheme8");
        // The unpaid buy must change neither the theme (still -1) nor the saved unlockScoreN3.
        string output = Game.Output(() => scene.Run("click ButtonBuyTheme8"));
        Assert.Contains("Store: theme8 not paid", output);
        Assert.Equal(-1, scene.gameManager.theme);
        Assert.False(Saved().unlockScoreN3);
        // AchieveTheme8 sets unlockScoreN3, applies theme 8 with its background and hides the buy
        // panel, all in one call.
        scene.achievementManager.AchieveTheme8();
        Assert.Equal(8, scene.gameManager.theme);
        Assert.Equal("background8", scene.gameManager.BackGround.GetComponent<Image>().sprite.name);
        Assert.Equal(Vector3.zero, sm.SceneMain_StageBuyPanel.localScale);
        Assert.True(Saved().unlockScoreN3);
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        // A fall ends the play and returns to the menu, where theme 8 must still be selected and
        // no longer previewed as a purchase.
        scene.Run("fall");
        Assert.True(sm.CanvasMain.gameObject.activeSelf);
        Assert.Equal(8, scene.gameManager.theme);
        scene.Run("click ButtonTheme8");
        Assert.Equal(8, scene.gameManager.theme);
        Assert.Equal(Vector3.zero, sm.SceneMain_StageBuyPanel.localScale);
        // Rebuilding in the same folder proves the unlock was saved: theme 8 is chosen at once and
        // plays its own song.
        scene = Scene.Build();
        scene.Wait(180);
        scene.Run("click ButtonTheme8");
        Assert.Equal(8, scene.gameManager.theme);
        Assert.Equal("theme8", Song(scene));
    }

    [Fact]
    public void BoughtThemeNineIsNoBuyPreviewAfterGameOver()
    {
        Scene scene = Game.Menu();
        SceneManager sm = scene.sceneManager;
        scene.Run("click ButtonTheme9");
        // AchieveTheme9 sets unlockBoostN2InAGame, the flag behind theme 9.
        scene.achievementManager.AchieveTheme9();
        Assert.Equal(9, scene.gameManager.theme);
        Assert.True(Saved().unlockBoostN2InAGame);
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        scene.Run("fall");
        Assert.True(sm.CanvasMain.gameObject.activeSelf);
        // Switching away first forces a fresh preview of theme 9, which must now show neither the
        // buy panel nor its button.
        scene.Run("click ButtonTheme1");
        scene.Run("click ButtonTheme9");
        Assert.Equal(9, scene.gameManager.theme);
        Assert.Equal(Vector3.zero, sm.SceneMain_StageBuyPanel.localScale);
        Assert.Equal(Vector3.zero, sm.ButtonBuyTheme9.transform.localScale);
    }

    [Fact]
    public void MuteTogglesSilenceMusicAndSoundUntilUnmuted()
    {
        Scene scene = Game.Menu();
        AudioSource song = scene.musicManager2.audioData;
        AudioSource[] sounds = scene.soundManager.GetComponentsInChildren<AudioSource>();
        scene.Run("click ButtonSettings");
        // Once music is toggled off, none of the later calls or theme clicks may raise the song's
        // volume above zero. Toggling again restores it to 1.
        scene.Run("toggle ToggleMusic");
        Assert.Equal(0f, song.volume);
        scene.gameManager.NormalMusic();
        Assert.Equal(0f, song.volume);
        scene.musicManager2.Play();
        Assert.Equal(0f, song.volume);
        scene.Run("click ButtonTheme2");
        Assert.Equal(0f, song.volume);
        scene.Run("click ButtonTheme1");
        Assert.Equal(0f, song.volume);
        scene.Run("toggle ToggleMusic");
        Assert.Equal(1f, song.volume);
        scene.Run("toggle ToggleSound");
        // The wait comes before the check so that sounds from the earlier clicks are not counted
        // as playing.
        scene.Wait(60);
        scene.Run("click ButtonTheme1");
        Assert.DoesNotContain(sounds, s => s.isPlaying);
        scene.Run("toggle ToggleSound");
        scene.Run("click ButtonTheme1");
        // Contains only needs one playing source, so the check does not depend on which slot a
        // theme click uses.
        Assert.Contains(sounds, s => s.isPlaying);
    }

    [Fact]
    public void ShufflePicksOnlyUnlockedThemesWhenTheMenuIsSetUp()
    {
        // unlockPlayN opens theme 3, so themes 1 and 3 are the only unlocked ones.
        Scene scene = Game.Menu(new SaveData { unlockPlayN = true });
        scene.Run("click ButtonSettings");
        scene.Run("toggle ToggleShuffle");
        Assert.True(scene.gameManager.Suffle);
        scene.Run("click ButtonTheme1");
        Assert.Equal(1, scene.gameManager.theme);
        var picked = new HashSet<int>();
        // Each round starts a play and lets the ball fall. The theme in effect on the menu is
        // recorded. The expected set {1, 3} fails if any locked theme is picked or either unlocked
        // one never is.
        for (int i = 0; i < 20; i++)
        {
            scene.Run("click ButtonPlay");
            scene.Wait(60);
            scene.Run("fall");
            picked.Add(scene.gameManager.theme);
        }
        Assert.Equal(new[] { 1, 3 }, picked.OrderBy(t => t));
    }

    [Fact]
    public void RewardedVideoIsAskedEveryFifthMenuVisitUntilAdsAreBought()
    {
        Scene scene = Game.Menu();
        SceneManager sm = scene.sceneManager;
        // Setting the ad camera to full screen and stepping one frame shows that the menu sets it
        // back to the bottom strip (height 0.1).
        sm.cameraAd.rect = new Rect(0, 0, 1, 1);
        scene.Frame();
        Rect strip = sm.cameraAd.rect;
        Assert.Equal((0f, 0f, 1f, 0.1f), (strip.x, strip.y, strip.width, strip.height));
        Assert.Equal("4", sm.TextAdCount.text);
        // The first visit shows 4. A play that is exited through pause counts as the second visit
        // and shows 3.
        string output = Game.Output(() =>
        {
            scene.Run("click ButtonPlay");
            scene.Wait(60);
            scene.Run("click ButtonPause");
            scene.Run("click ButtonExit");
        });
        Assert.True(sm.CanvasMain.gameObject.activeSelf);
        Assert.Equal("3", sm.TextAdCount.text);
        var counts = new List<string>();
        // Each showCanvas(CanvasMain) call counts as a menu visit. The count falls to 1, then
        // shows 5 on every fifth visit, when one rewarded-video line is printed. For example,
        // visit 5 shows "5" and the ask total becomes 5 / 5 = 1. Visits 3 and 4 give 0, and visit
        // 10 gives 2.
        for (int visit = 3; visit <= 10; visit++)
        {
            output += Game.Output(() =>
            {
                sm.showCanvas(sm.CanvasMain);
                scene.Frame();
            });
            counts.Add(sm.TextAdCount.text);
            // Splitting on the printed phrase gives one more piece than there are matches, hence
            // the minus one.
            Assert.Equal(visit / 5, output.Split("MoPub: rewarded video asked for").Length - 1);
        }
        Assert.Equal(new[] { "2", "1", "5", "4", "3", "2", "1", "5" }, counts);
        // After setPurchase, ten visits must print nothing from the ad service at all.
        sm.setPurchase();
        output = Game.Output(() =>
        {
            for (int visit = 0; visit < 10; visit++)
            {
                sm.showCanvas(sm.CanvasMain);
            }
        });
        Assert.DoesNotContain("MoPub", output);
    }

    [Fact]
    public void MenuPanelsOpenAndCloseAndLinksAndEscapeAskTheSystem()
    {
        Scene scene = Game.Menu();
        SceneManager sm = scene.sceneManager;
        scene.Run("click ButtonSettings");
        Assert.True(sm.SceneMain_Settings.gameObject.activeSelf);
        scene.Run("click ButtonSettingsClose");
        Assert.False(sm.SceneMain_Settings.gameObject.activeSelf);
        scene.Run("click ButtonAbout");
        Assert.True(sm.SceneMain_AboutUsPanel.gameObject.activeSelf);
        scene.Run("click ButtonAboutClose");
        Assert.False(sm.SceneMain_AboutUsPanel.gameObject.activeSelf);
        scene.Run("click ButtonRate");
        Assert.True(sm.CanvasRateUs.gameObject.activeSelf);
        // Rate Now must print the OpenURL line and close the rate canvas. Rate Later closes it
        // without opening anything.
        string output = Game.Output(() => scene.Run("click ButtonRateNow"));
        Assert.Contains("Application.OpenURL: market://details?id=com.example.jumper", output);
        Assert.False(sm.CanvasRateUs.gameObject.activeSelf);
        scene.Run("click ButtonRate");
        output = Game.Output(() => scene.Run("click ButtonRateLater"));
        Assert.DoesNotContain("OpenURL", output);
        Assert.False(sm.CanvasRateUs.gameObject.activeSelf);
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        scene.Run("click ButtonPause");
        Assert.True(sm.SceneMain_PasePanel.gameObject.activeSelf);
        scene.Run("click ButtonResume");
        Assert.False(sm.SceneMain_PasePanel.gameObject.activeSelf);
        // Escape is sent during the running play and must ask the application to quit.
        Assert.Contains("Application.Quit", Game.Output(() => scene.Run("key escape")));
    }

    [Fact]
    public void SavedUnlockFlagsOpenTheirOwnThemesAndPreviewsShowTheirOwnProgress()
    {
        // goals[i - 1] is theme i's goal followed by the progress number saved for it below. The
        // expected text continues with " / " and the goal total, which StartsWith leaves
        // unchecked.
        var goals = new[] { "", "Get 50 Points\n11", "Play 100 Times\n12", "Boost 5 Times\n3", "Get 200 Points\n14",
            "Reach Exact 100 Points\n15", "Reach 50 Points without Boost\n16", "Get 300 Points\n17", "Boost 9 Times in a row\n8" };
        // With odd set, the flags for themes 3, 5, 7 and 9 are saved. Otherwise the flags for 2,
        // 4, 6 and 8 are saved. Each flag sits beside its theme's progress field, so every theme
        // is tested both open and locked.
        foreach (bool odd in new[] { true, false })
        {
            Scene scene = Game.Menu(new SaveData
            {
                unlockScoreN = !odd, pointScoreN = 11, unlockPlayN = odd, pointPlayN = 12,
                unlockBoostNInAGame = !odd, pointBoostNInAGame = 3, unlockScoreN2 = odd, pointScoreN2 = 14,
                unlockExactN = !odd, pointExactN = 15, unlockNoBoostTillN = odd, pointNoBoostTillN = 16,
                unlockScoreN3 = !odd, pointScoreN3 = 17, unlockBoostN2InAGame = odd, pointBoostN2InAGame = 8,
            });
            SceneManager sm = scene.sceneManager;
            for (int i = 2; i <= 9; i++)
            {
                scene.Run("click ButtonTheme" + i);
                // For example, with i = 4 and odd true, (4 % 2 == 1) is false, which differs from
                // odd, so theme 4 is locked. The test then expects TextLockInfo to start with
                // "Boost 5 Times\n3 / ".
                bool unlocked = (i % 2 == 1) == odd;
                Assert.Equal(unlocked ? i : -1, scene.gameManager.theme);
                if (!unlocked)
                {
                    // Themes 8 and 9 report progress on the buy panel's text. Themes 2 to 7 use
                    // the lock panel's text.
                    Assert.StartsWith(goals[i - 1] + " / ", (i < 8 ? sm.TextLockInfo : sm.TextBuyInfo).text);
                }
            }
        }
    }

    [Fact]
    public void GameOverReappliesPlayedThemeAndOpensThemesUnlockedInPlay()
    {
        Scene scene = Game.Menu(new SaveData { unlockPlayN = true });
        SceneManager sm = scene.sceneManager;
        scene.Run("click ButtonTheme3");
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        // The flag is set on the live save data during play, standing in for an unlock earned in
        // the game.
        AchievementManager.saveData.unlockScoreN = true;
        // After the fall the menu must reapply the played theme 3: its background, its song and
        // its selection.
        scene.Run("fall");
        Assert.True(sm.CanvasMain.gameObject.activeSelf);
        Assert.Equal(3, scene.gameManager.theme);
        Assert.Equal("background3", scene.gameManager.BackGround.GetComponent<Image>().sprite.name);
        Assert.Equal("theme3", Song(scene));
        scene.Run("click ButtonTheme4");
        // Theme 4's flag (unlockBoostNInAGame) was never set, so it stays locked. Theme 2 opens
        // from the flag set during play, without any reload.
        Assert.Equal(-1, scene.gameManager.theme);
        Assert.True(sm.SceneMain_StageLockPanel.gameObject.activeSelf);
        scene.Run("click ButtonTheme2");
        Assert.Equal(2, scene.gameManager.theme);
        Assert.False(sm.SceneMain_StageLockPanel.gameObject.activeSelf);
    }
}
