/*
 * Checks a play from start to game over. Game.Play leaves a play running with the ball not yet
 * landed. Scene.Run then sends "land", "tap", "hold", "release", "fall" and clicks, Scene.Land
 * lands the ball on the next block with or without a boost pad, and Frame and Wait step time.
 * Climb and ToBlock10 walk the ball up block by block to reach the boost. Static values such as
 * Time.timeScale, AchievementManager.BoostCount and saveData carry across steps, so several tests
 * check that they are put back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>
/// A play through the scene: start, jumps and landings, slow motion, boosts, danger, game over,
/// achievements, pause, shake, effects and sounds.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Passing true also finds inactive children. The root itself can match, and First throws when
    /// no name matches.
    /// </summary>
    static GameObject Child(Component root, string name) =>
        root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    /// <summary>
    /// Steps at most frames frames and stops as soon as done holds. The final assert turns a
    /// timeout into a test failure rather than an endless loop.
    /// </summary>
    static void WaitFor(Scene scene, Func<bool> done, int frames = 1500)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            scene.Frame();
        }
        Assert.True(done());
    }

    /// <summary>
    /// Tap and land on the next block up, rounds times, letting the camera follow each landing.
    /// </summary>
    static void Climb(Scene scene, int rounds)
    {
        // Every landing in the climb is expected to return null from Scene.Land.
        for (int i = 0; i < rounds; i++)
        {
            scene.Run("tap");
            Assert.Null(scene.Land(false));
            scene.Wait(41);
        }
    }

    /// <summary>
    /// On block10 after a landing on each block from the first, the ball's next block being block11.
    /// </summary>
    static Scene ToBlock10()
    {
        Scene scene = Game.Play();
        // The first land puts the ball on block1, so nine climbs end on block10.
        scene.Run("land");
        Climb(scene, 9);
        return scene;
    }

    [Fact]
    public void PlayButtonStartsThroughTitleAndFadeWithTheThemesBall()
    {
        // unlockBoostNInAGame opens theme 4. The saved play count of 7 must become 8 when the play
        // starts.
        Scene scene = Game.Menu(new SaveData { unlockBoostNInAGame = true, pointPlayN = 7 });
        GameManager gm = scene.gameManager;
        SpriteRenderer fade = scene.sceneManager.Screen.GetComponent<SpriteRenderer>();
        scene.Run("click ButtonTheme4");
        // A leftover boost count is set before Play, and the play start must reset it to 0.
        AchievementManager.BoostCount = 3;
        // Ani_Title_Start calls StartGame2 at 0.5 s; FadeOut calls StartGame3 at 0.5 s, ScreenOff at 1 s.
        scene.Run("click ButtonPlay");
        // At 25 frames the menu is still up. At 35 it is gone but play has not begun. At 65 play
        // and the fade are on, and at 95 the fade is off.
        scene.Wait(25);
        Assert.True(scene.sceneManager.CanvasMain.gameObject.activeSelf);
        scene.Wait(10);
        Assert.False(scene.sceneManager.CanvasMain.gameObject.activeSelf);
        Assert.False(gm.Play);
        scene.Wait(30);
        Assert.True(gm.Play);
        Assert.True(scene.sceneManager.CanvasInGame.gameObject.activeSelf);
        Assert.True(fade.enabled);
        scene.Wait(30);
        Assert.False(fade.enabled);
        Assert.Equal(new Vector3(0, -4, 0), gm.blocks[0].transform.position);
        // Only the trail matching the theme number is active, and theme 4's ball also shows
        // Sprite_Touch.
        Assert.Equal(new[] { "Trail4" }, gm.ball.Trails.Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.True(Child(gm.ball, "Sprite_Touch").activeSelf);
        Assert.True(Child(scene.sceneManager.SceneInGame, "firstClickImage").activeSelf);
        Assert.Equal(8, AchievementManager.saveData.pointPlayN);
        Assert.Equal(0, AchievementManager.BoostCount);

        // A fresh folder with no unlocks makes theme 2 locked. Clicking Play must then start
        // nothing and leave the play count at 0.
        scene = Game.Menu();
        gm = scene.gameManager;
        scene.Run("click ButtonTheme2");
        scene.Run("click ButtonPlay");
        scene.Wait(90);
        Assert.False(gm.Play);
        // Unity's object truth test counts a null or destroyed ball as false.
        Assert.False(gm.ball);
        Assert.True(scene.sceneManager.CanvasMain.gameObject.activeSelf);
        Assert.Equal(0, AchievementManager.saveData.pointPlayN);
        scene.Run("click ButtonTheme1");
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        Assert.True(gm.Play);
        Assert.Equal(new[] { "Trail1" }, gm.ball.Trails.Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.False(Child(gm.ball, "Sprite_Touch").activeSelf);
    }

    [Fact]
    public void TapJumpsWithTheSlideAndLandingCapturesTheNextBlock()
    {
        Scene scene = Game.Play();
        GameManager gm = scene.gameManager;
        GameObject first = gm.blocks[0];
        Rigidbody2D body = gm.ball.GetComponent<Rigidbody2D>();
        Animator score = gm.ScoreText.GetComponent<Animator>();
        scene.Run("land");
        // The first land captures block1 and makes the level 1.
        Assert.True(first.GetComponent<block>().captured);
        Assert.Equal(1, gm.level);
        Assert.Same(first, gm.getAttchedBlock());
        scene.Run("tap");
        // Vectors are compared as formatted strings, so differences below the printed precision do
        // not fail. On the first block the jump is straight up.
        Assert.Equal((new Vector2(0, 1000) * Time.fixedDeltaTime).ToString(), body.velocity.ToString());
        Assert.False(Child(scene.sceneManager.SceneInGame, "firstClickImage").activeSelf);
        scene.Wait(40);

        scene.Run("land");
        block second = gm.getAttchedBlock().GetComponent<block>();
        Assert.Equal("block2", second.name);
        Assert.True(second.captured);
        Assert.Equal(2, gm.level);
        // targetVector.y is (level - 1) * 5: level 2 gives 5, and level 3 below gives 10.
        Assert.Equal(5f, gm.targetVector.y);
        Assert.Equal("ScoreChange", score.currentState);
        Assert.InRange(score.GetCurrentAnimatorStateInfo(0).normalizedTime, 0f, 0.1f);
        // The test waits until block2 is sliding, because the next tap takes the slide into its
        // sideways speed as inital * slide * 600.
        WaitFor(scene, () => second.getVelocity() != 0);
        float slide = second.getVelocity();
        scene.Run("tap");
        Assert.Equal((new Vector2(gm.ball.inital * slide * 600, 1000) * Time.fixedDeltaTime).ToString(), body.velocity.ToString());

        scene.Run("land");
        scene.Wait(40);
        Assert.Equal(3, gm.level);
        Assert.Equal(10f, gm.targetVector.y);
        // After the third landing, block1 is deactivated and removed from the list, leaving four
        // blocks. The score shows 1.
        Assert.Equal(4, gm.blocks.Count);
        Assert.False(first.activeSelf);
        Assert.DoesNotContain(first, gm.blocks);
        Assert.Equal("1", gm.ScoreText.text);

        // The ball comes back down on the block it jumped from, which Scene.Land never reports.
        GameObject third = gm.getAttchedBlock();
        scene.Run("tap");
        // The contact point is 0.4 above the block's centre. The collision is delivered by
        // SendMessage, so the ball's own handler runs as if it had touched down.
        var contact = new ContactPoint2D { point = third.transform.position + new Vector3(0, 0.4f, 0) };
        gm.ball.SendMessage("OnCollisionEnter2D", new Collision2D { collider = third.GetComponent<BoxCollider2D>(), contacts = new[] { contact } });
        scene.Frame();
        Assert.Equal(3, gm.level);
        Assert.False(gm.ball.isLeaving);
        // The ball must be re-parented under the block it left, two levels up, with the level
        // unchanged.
        Assert.Same(third.transform, gm.ball.transform.parent.parent);
    }

    [Fact]
    public void HoldInTheAirSlowsUntilReleaseOrTheClipsEndThenSlams()
    {
        Scene scene = Game.Play();
        GameManager gm = scene.gameManager;
        AudioSource song = scene.musicManager2.audioData;
        ColorCorrectionCurves negative = scene.camera.GetComponent<ColorCorrectionCurves>();
        SpriteRenderer shader = Child(gm.ball, "Eff_shader_in").GetComponent<SpriteRenderer>();
        Rigidbody2D body = gm.ball.GetComponent<Rigidbody2D>();
        scene.Run("land");
        scene.Run("tap");
        scene.Run("hold");
        Assert.True(shader.enabled);
        // Holding sets the time scale to 0.9 at once. Ten frames later it is 0.1, with the
        // negative colour curves on and the song at 0.3.
        Assert.Equal(0.9f, Time.timeScale);
        scene.Wait(10);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(negative.enabled);
        Assert.Equal(0.3f, song.volume);

        scene.Run("release");
        Assert.Equal(0.9f, Time.timeScale);
        Assert.False(negative.enabled);
        Assert.Equal(1f, song.volume);
        Assert.True(gm.ball.hasDown);
        // Release restores time and volume and slams the ball straight down under strong gravity.
        Assert.Equal((new Vector2(0, -1000) * Time.fixedDeltaTime).ToString(), body.velocity.ToString());
        Assert.True(Physics2D.gravity.y < -100);

        scene.Run("land");
        Assert.False(gm.ball.hasDown);
        scene.Run("tap");
        scene.Run("hold");
        scene.Wait(10);
        Assert.Equal(0.1f, Time.timeScale);
        // If the hold is never released, the slow motion ends by itself once Eff_shader_in's
        // renderer turns off, within 400 frames. The slam follows as after a release.
        WaitFor(scene, () => !shader.enabled, 400);
        Assert.Equal(0.9f, Time.timeScale);
        Assert.False(negative.enabled);
        Assert.True(gm.ball.hasDown);
    }

    [Fact]
    public void PadLandingBoostsOnceAndLetsTheBallGoWhenTheCameraArrives()
    {
        Scene scene = ToBlock10();
        GameManager gm = scene.gameManager;
        Rigidbody2D body = gm.ball.GetComponent<Rigidbody2D>();
        scene.Run("tap");
        // A landing on a pad from block10 starts the boost. Within one frame the level jumps to
        // 32, time slows to 0.1 and the ball rides under the camera as a kinematic body.
        Assert.Null(scene.Land(true));
        scene.Frame();
        Assert.True(gm.onBoost);
        Assert.Equal(1, AchievementManager.BoostCount);
        Assert.Equal(32, gm.level);
        Assert.Equal(0.1f, Time.timeScale);
        Assert.Equal(RigidbodyType2D.Kinematic, body.bodyType);
        Assert.Same(scene.camera.transform, gm.ball.transform.parent.parent);
        // The saved record stays 9 (level 10 minus one) during the boost, although the level is
        // already 32.
        Assert.Equal(9, AchievementManager.saveData.MaxLevel);
        // A second pad landing during the boost must not count a second boost or add levels.
        Assert.Null(scene.Land(true));
        scene.Frame();
        Assert.Equal(1, AchievementManager.BoostCount);
        Assert.Equal(32, gm.level);
        // A pause ends the camera's climb; a resume starts it again.
        scene.Run("click ButtonPause");
        scene.Wait(30);
        scene.Run("click ButtonResume");

        WaitFor(scene, () => !gm.onBoost);
        // The camera stops near (32 - 1) * 5 = 155, in line with the 5 units per level of
        // targetVector.
        Assert.InRange(scene.camera.transform.position.y, 31 * 5 - 0.1f, 31 * 5 + 0.5f);
        Assert.Equal(0.9f, Time.timeScale);
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        Assert.Null(gm.ball.transform.parent.parent);
        Assert.InRange((gm.ball.transform.position - gm.boostDestination.position).magnitude, 0f, 0.1f);
        // After the boost the record catches up to 31, which is the level 32 minus one.
        Assert.Equal(31, AchievementManager.saveData.MaxLevel);

        scene.Run("land");
        Assert.Equal("block33", gm.getAttchedBlock().name);
        // The climb lands normally on block41. It is a boost block, yet a non-pad landing captures
        // it without boosting.
        Climb(scene, 8);
        block beside = gm.getAttchedBlock().GetComponent<block>();
        Assert.Equal("block41", beside.name);
        Assert.True(beside.boost);
        Assert.True(beside.captured);
        Assert.Equal(41, gm.level);
        Assert.Equal(1, AchievementManager.BoostCount);
        Assert.False(gm.onBoost);
    }

    [Fact]
    public void BlockSinkingIntoTheBottomShowsDangerAsWideAsTheBlock()
    {
        Scene scene = Game.Play();
        GameManager gm = scene.gameManager;
        scene.Run("land");
        // After two climbs the ball is on block3. The camera's slow fall then sinks that block
        // into the bottom.
        Climb(scene, 2);
        block below = gm.blocks.First(b => b.name == "block2").GetComponent<block>();
        block on = gm.getAttchedBlock().GetComponent<block>();
        Assert.True(gm.cameraFallSlow);
        Assert.False(below.DangerGameObject.activeSelf);

        // If the block is destroyed first, on turns false, the wait times out and the assertion
        // fails.
        WaitFor(scene, () => on && on.DangerGameObject.activeSelf);
        Assert.True(gm.Play);
        // The danger particles' shape is as wide as the block's sprite, 4.5 here.
        Assert.Equal(4.5f, on.GetComponent<SpriteRenderer>().size.x);
        Assert.Equal(4.5f, Child(on, "DangerParticle").GetComponent<ParticleSystem>().shape.scale.x);
        // Nothing in the scene starts Eff_Danger; it is started here to see the exit stop it.
        scene.effectManager.Eff_Danger.Play();
        on.SendMessage("OnTriggerExit2D", scene.detectBottom);
        Assert.False(scene.effectManager.Eff_Danger.isPlaying);
    }

    [Fact]
    public void BallInTheBottomEndsThePlayAndSavesAndShowsTheMenu()
    {
        Scene scene = Game.Play();
        GameManager gm = scene.gameManager;
        AudioSource song = scene.musicManager2.audioData;
        scene.Run("land");
        Climb(scene, 1);
        scene.Run("tap");
        string data = Path.Combine(Application.persistentDataPath, "data.json");
        // The save file is deleted first, so its existence after the fall shows that the fall
        // itself saved.
        File.Delete(data);
        float played = song.time;
        scene.Run("fall");
        Assert.True(File.Exists(data));
        Assert.Equal(1, new DataSaveManager().LoadGameData().pointPlayN);
        Assert.False(gm.Play);
        Assert.Empty(gm.blocks);
        Assert.Equal(0, gm.blockParent.childCount);
        Assert.False(gm.ball);
        // Game over must clear every block and the ball, put time back to 1, show the menu and
        // restart the song.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(scene.sceneManager.CanvasMain.gameObject.activeSelf);
        Assert.False(scene.sceneManager.CanvasInGame.gameObject.activeSelf);
        Assert.True(song.isPlaying);
        Assert.True(song.time < played);
    }

    [Fact]
    public void RecordsAndThemeUnlocksAreCheckedEachFrameAndSaved()
    {
        var save = new SaveData();
        // Theme 1's stage record starts at 5, so a record beats it only from level 7, which is 6
        // points.
        save.StageScore[0] = 5;
        Scene scene = Game.Play(save);
        GameManager gm = scene.gameManager;
        EffectManager fx = scene.effectManager;
        SaveData Saved() => new DataSaveManager().LoadGameData();
        scene.Run("land");
        // Points are level minus one. Level 3 gives 2 points: the max-level record is 2, but it
        // does not beat the stage record of 5, so no banner shows.
        gm.level = 3;
        scene.Frame();
        Assert.Equal(2, Saved().MaxLevel);
        Assert.Equal("2", scene.sceneManager.TextMaxScore.text);
        Assert.Null(fx._Achieve.currentState);
        Assert.Equal("", fx.AchieveText.text);
        gm.level = 7;
        scene.Frame();
        Assert.Equal("New Stage Record!", fx.AchieveText.text);
        Assert.Equal("Eff_New_Score", fx._Achieve.currentState);
        Assert.True(Child(gm.ball, "Crown").activeSelf);
        Assert.Equal(6, Saved().StageScore[0]);
        fx.AchieveText.text = "";
        // The banner text was cleared by hand, and it must stay empty while the record still rises
        // to 7. This shows the stage record banner appears once per play.
        gm.level = 8;
        scene.Frame();
        Assert.Equal("", fx.AchieveText.text);
        Assert.Equal(7, Saved().StageScore[0]);

        void Expect(string banner, Action change)
        {
            change();
            scene.Frame();
            Assert.Equal(banner, fx.AchieveText.text);
        }
        // Each step changes one value, so only one goal is newly met and its banner is the one
        // shown. For example, level 51 is 50 points, and level 101 is exactly 100 points.
        Expect("Boost 5 Times", () => AchievementManager.BoostCount = 5);
        Expect("Boost 9 Times in a row", () => AchievementManager.BoostCount = 9);
        Expect("Get 50 Points", () => gm.level = 51);
        // With 51 levels reached and the boost count set back to zero, the no-boost goal is met.
        Expect("Reach 50 Points without Boost", () => AchievementManager.BoostCount = 0);
        Expect("Get 200 Points", () => gm.level = 201);
        Expect("Reach Exact 100 Points", () => gm.level = 101);
        Expect("Get 300 Points", () => gm.level = 301);
        Expect("Play 100 Times", () => AchievementManager.saveData.pointPlayN = 100);
        SaveData saved = Saved();
        // Every unlock flag must be saved to disk, not just set in memory.
        Assert.True(saved.unlockScoreN && saved.unlockPlayN && saved.unlockBoostNInAGame && saved.unlockScoreN2
            && saved.unlockExactN && saved.unlockNoBoostTillN && saved.unlockScoreN3 && saved.unlockBoostN2InAGame);

        scene.Run("fall");
        // After game over, both the lock-panel theme 2 and the buy-panel theme 9 open with no
        // preview.
        scene.Run("click ButtonTheme2");
        Assert.Equal(2, gm.theme);
        Assert.False(scene.sceneManager.SceneMain_StageLockPanel.gameObject.activeSelf);
        scene.Run("click ButtonTheme9");
        Assert.Equal(9, gm.theme);
        Assert.Equal(Vector3.zero, scene.sceneManager.SceneMain_StageBuyPanel.localScale);
    }

    [Fact]
    public void PauseStopsTimeSongAndPlayAndResumeRestoresThem()
    {
        Scene scene = Game.Play();
        GameManager gm = scene.gameManager;
        AudioSource song = scene.musicManager2.audioData;
        scene.Run("land");
        scene.Run("click ButtonPause");
        // Pause sets the time scale to 0, so over 30 frames neither the song's position nor the
        // sliding block moves.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(song.isPlaying);
        Assert.False(gm.Play);
        float at = song.time;
        Vector3 slide = gm.blocks[1].transform.position;
        scene.Wait(30);
        Assert.Equal(at, song.time);
        Assert.Equal(slide, gm.blocks[1].transform.position);
        scene.Run("click ButtonResume");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(song.isPlaying);
        Assert.True(gm.Play);
    }

    [Fact]
    public void CameraShakesABitOnLandingAndALotOnABoost()
    {
        Scene scene = Game.Play();
        GameManager gm = scene.gameManager;
        Vector3 rest = scene.shake.localPosition;
        scene.Run("land");
        // A landing must move the shake transform a little, at most 0.2, while the camera itself
        // stays at its start position.
        Assert.InRange((scene.shake.localPosition - rest).magnitude, 1e-5f, 0.2f);
        Assert.Equal(new Vector3(0, 0, -10), scene.camera.transform.position);
        scene.Run("click ButtonPause");
        Vector3 held = scene.shake.localPosition;
        scene.Wait(20);
        // The shake offset holds still while paused and has settled back to rest ten frames after
        // resume.
        Assert.Equal(held, scene.shake.localPosition);
        scene.Run("click ButtonResume");
        scene.Wait(10);
        Assert.Equal(rest, scene.shake.localPosition);

        Climb(scene, 9);
        scene.Run("tap");
        Assert.Null(scene.Land(true));
        float most = 0;
        // The largest offset seen while boosting must fall in 0.2 to 0.5, and the offset is back
        // at rest once the boost ends.
        WaitFor(scene, () =>
        {
            most = Math.Max(most, (scene.shake.localPosition - rest).magnitude);
            return !gm.onBoost;
        });
        Assert.InRange(most, 0.2f, 0.5f);
        Assert.Equal(rest, scene.shake.localPosition);
    }

    [Fact]
    public void ExitDuringABoostLeavesNoShakeOrSlowTimeForTheMenuAndTheNextPlay()
    {
        Scene scene = ToBlock10();
        Vector3 rest = scene.shake.localPosition;
        scene.Run("tap");
        // The play is exited in the middle of a boost, which had set slow time and shaking.
        Assert.Null(scene.Land(true));
        scene.Run("click ButtonPause");
        scene.Run("click ButtonExit");
        scene.Wait(120);
        // The menu must run at normal time, and the next play's landing must settle the shake back
        // to rest.
        Assert.Equal(1f, Time.timeScale);
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        scene.Run("land");
        scene.Wait(30);
        Assert.Equal(rest, scene.shake.localPosition);
    }

    [Fact]
    public void EffectsFollowTouchesLandingsAchievementsAndTheTheme()
    {
        Scene scene = Game.Menu(new SaveData { unlockScoreN = true });
        GameManager gm = scene.gameManager;
        EffectManager fx = scene.effectManager;
        // Every AnimatorPlayer in the scene must be in the selected theme's state.
        void Coloured() => Assert.All(UnityEngine.Object.FindObjectsOfType<AnimatorPlayer>(),
            p => Assert.Equal("theme2", p.GetComponent<Animator>().currentState));
        scene.Run("click ButtonTheme2");
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        Assert.True(fx.Eff_Title_Opening.isPlaying);
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<VisualizerScript>());
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<AnimatorPlayer>());
        Coloured();

        scene.Run("land");
        GameObject fall = Child(gm.blocks[0].transform, "Eff_Fall_2(Clone)");
        Assert.True(fall.activeSelf);
        // The landing puts a fall effect under block1 at y = -3.6.
        Assert.Equal(new Vector3(0, -3.6f, 0), fall.transform.position);
        Assert.False(fx.Eff_Title_Lock_Off.isPlaying);
        Climb(scene, 1);
        // With no stage record saved, level 2 (1 point) already beats 0 and sets off the record
        // banner and the lock-off title effect.
        Assert.Equal("New Stage Record!", fx.AchieveText.text);
        Assert.True(fx.Eff_Title_Lock_Off.isPlaying);

        scene.Touch(true);
        // Touch effects are placed at the camera's height, with x and z at zero.
        Assert.Equal(new Vector3(0, scene.camera.transform.position.y, 0), fx.Eff_Touch_On.transform.localPosition);
        Assert.True(fx.Eff_Touch_On.GetComponent<Animation>().isPlaying);
        scene.Touch(false);
        Assert.Equal(new Vector3(0, scene.camera.transform.position.y, 0), fx.Eff_Touch_Off.transform.localPosition);
        Assert.True(fx.Eff_Touch_Off.GetComponent<Animation>().isPlaying);

        // The ball is turned 90 degrees, but its label and crown stay upright. The label sits one
        // unit to the left of the ball in world space.
        gm.ball.transform.rotation = Quaternion.Euler(0, 0, 90);
        scene.Frame();
        Transform label = Child(gm.ball, "TextBall").transform;
        Assert.Same(gm.ball.transform, label.parent);
        Assert.InRange(Quaternion.Angle(label.rotation, Quaternion.identity), 0f, 1f);
        Assert.InRange(Quaternion.Angle(Child(gm.ball, "Crown").transform.rotation, Quaternion.identity), 0f, 1f);
        Assert.Equal(gm.ball.transform.position - new Vector3(1, 0, 0), label.position);

        scene.Run("fall");
        // Game over removes the visualizers and stops both title effects, while the theme's
        // colours stay.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<VisualizerScript>());
        Assert.False(fx.Eff_Title_Opening.isPlaying);
        Assert.False(fx.Eff_Title_Lock_Off.isPlaying);
        Coloured();
    }

    [Fact]
    public void SoundsPlayOnTheirSlotsWithoutCuttingInAndNotWhenMuted()
    {
        Scene scene = Game.Menu();
        AudioSource[] slots = scene.soundManager.GetComponentsInChildren<AudioSource>();
        // The slots are read by index, sound1 to sound8 on slots 0 to 7. A slot that is not
        // playing reads as null.
        string Playing(int slot) => slots[slot].isPlaying ? slots[slot].clip.name : null;
        scene.Run("click ButtonTheme1");
        Assert.Equal("sound8", Playing(7));
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        Assert.Contains(Playing(0), new[] { "sound1_1", "sound1_2", "sound1_3" });
        scene.Run("land");
        Assert.Equal("sound4", Playing(3));
        scene.Wait(5);
        float at = slots[3].time;
        scene.Run("tap");
        // A tap must not restart slot 3: its time keeps rising from where the landing sound had
        // got to.
        Assert.True(slots[3].time > at);
        scene.Run("click ButtonPause");
        Assert.Equal("sound3", Playing(2));
        scene.Run("click ButtonResume");
        Assert.Equal("sound7", Playing(6));
        scene.Run("fall");
        Assert.Equal("sound2", Playing(1));

        var variants = new HashSet<string>();
        for (int i = 0; i < 60; i++)
        {
            // Stopping first means isPlaying reflects only this call. Sixty calls must produce all
            // three variants and nothing else.
            slots[4].Stop();
            scene.soundManager.PlaySoundRandom_5();
            variants.Add(Playing(4));
        }
        Assert.Equal(new[] { "sound5_1", "sound5_2", "sound5_3" }, variants.OrderBy(v => v));

        scene.Run("click ButtonSettings");
        scene.Run("toggle ToggleSound");
        scene.Run("click ButtonSettingsClose");
        scene.Wait(60);
        scene.Run("click ButtonPlay");
        scene.Wait(60);
        scene.Run("land");
        // With sound toggled off, a new play's start and landing must leave every slot silent.
        Assert.All(slots, s => Assert.False(s.isPlaying));
    }
}
