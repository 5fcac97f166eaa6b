/*
 * Runs one play session in which a ball climbs blocks stacked 5 units apart. GameStart spawns the
 * first block and the ball; FixedUpdate shapes gravity, tops up the blocks and starts camera
 * coroutines; EndGame destroys everything. buildLevel counts the blocks built, while level tracks
 * progress and sets the camera target through moveCameraUp. A boost raises level by 21, makes the
 * ball kinematic and parents it under the camera until checkBoost sees the camera reach the new
 * level's height. The Play flag gates the per-step game logic, and Pause, UnPause and EndGame
 * change it together with Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using Lib.RapidSheetData.Examples;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameManager : MonoBehaviour
{
    //Variable
    public bool Suffle;
    [SerializeField] private Image SpriteObjectSuffle;
    [SerializeField] private Sprite SpritSuffleOn;
    [SerializeField] private Sprite SpritSuffleOff;
    [SerializeField] private Image SpriteObjectMusic;
    [SerializeField] private Image SpriteObjectSound;
    [SerializeField] private Sprite SpriteMusicOn;
    [SerializeField] private Sprite SpriteMusicOff;
    [SerializeField] private Sprite SpriteSoundOn;
    [SerializeField] private Sprite SpriteSoundOff;
    public List<Collider2D> BlockCollider;
    public Sprite[] blockImages;
    public Button ExitButton;
    public SceneManager sceneManager;
    public EffectManager effectManager;
    public SoundManager soundManager;
    public int theme;
    public Transform BackGround;
    public Transform blockParent;
    public MusicManager musicManager;
    public MusicManager2 musicManager2;
    public GameObject marker;
    public bool Play = false;
    public Transform target1;
    public Transform target2;
    public Vector3 targetVector;
    public float step;
    public bool cameraFallSlow = false;
    public bool cameraFallFast1 = false;
    public bool cameraFallFast2 = false;
    public Camera camera;
    public int score = 0;
    public GameObject ballPrefab;
    public ball ball;
    public int MaxBlockNum;
    public bool fallFast = false;
    public Transform blockPrefab;
    public int level = 0;
    public int VisualLevel = 0;
    public int buildLevel;
    private int buildBlockWidth = 5;
    public int endBoostLevel = 0;
    public List<GameObject> blocks;
    public Text debugText;
    [SerializeField] private GameObject firstClickImage;
    [SerializeField] private GameObject firstClickArrow;
    public bool firstClick = false;
    public Text ScoreText;
    public int boostModifier;
    public bool onBoost = false;
    bool boostMoving = false;
    static System.Random randomSource = new System.Random();
    bool PlayScoreChangeEnable = true;
    public Transform boostDestination;
    public bool ignoreBlock = false;
    private Vector2 GravityOrigin;
    public GameData gameData;


   
    /// <summary>
    /// Replaces the tuning values wholesale; the parameterless overload fills in defaults instead.
    /// </summary>
    public void initReader(GameData gameData)
        {
        this.gameData = gameData;
        }
    public void initReader()
    {
        gameData = new GameData();
        gameData.adTermN = 4;
        gameData.oneWayTimeN = 1;
        gameData.doNotFallBeforeN = 1;
        gameData.disappearInN = 3;
        gameData.fifthBoostN = 50;
        gameData.boostAgainN = 10;
        // buildBlock turns this value into each block's movement increment as a percentage per
        // size step.
        gameData.levelMovementIncrementN = 10;
        gameData.purchase = false;
    }


    //Function
    public void TouchStart()
    {
        // Touches are ignored during a boost, because the ball is then kinematic and carried
        // toward boostDestination.
        if (!onBoost)
        {
            ball.TouchStart();
        }

    }
    public void TouchEnd()
    {
        if (!onBoost)
        {
            ball.TouchEnd();
        }

    }

    //slow + negative visual effect
    public IEnumerator SlowMusic()
    {
        musicManager2.audioData.volume = 0.3f;
        while (musicManager2.audioData.volume > 0.7f)
        {
            musicManager2.audioData.volume -= 0.1f;
            yield return null;
        }
    }
    public bool bgm;
    public void NormalMusic()
    {
        Debug.Log("bgm:" + bgm);
        // bgm is true when the music toggle is on (muted), so muted music stays at volume 0 here.
        if (!bgm)
        {
            musicManager2.audioData.volume = 1;
            musicManager2.audioData.pitch = 1;
        } 
        
    }

    float TempVelocity;
    public void SlowMotionOn()
    {
        Debug.Log("SLOW!");
        StartCoroutine(SlowMusic());
        Time.timeScale = 0.1f;
        // Scaling fixedDeltaTime by timeScale keeps about 50 physics steps per real second: 0.02 ×
        // 0.1 = 0.002 scaled seconds per step.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }
    public void SlowMotionOff()
    {
        NormalMusic();
        Time.timeScale = 0.9f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }
    public void CameraNegativeOn()
    {
        camera.GetComponent<ColorCorrectionCurves>().enabled = true;
    }
    public void CameraNegativeOff()
    {
        camera.GetComponent<ColorCorrectionCurves>().enabled = false;
    }

    public void GameStart()
    {
        // A theme of -1 makes the call do nothing; other values pick sprites and effects, with
        // getRandomBlockImage reading entries (theme-1)*2 and (theme-1)*2+1.
        if (theme != -1)
        {

            VisualLevel = 0;


            effectManager.VisualizerOn();
            soundManager.PlaySoundRandom_1();
            BlockCollider = new List<Collider2D>();
            AchievementManager.saveData.pointPlayN++;
            AchievementManager.BoostCount = 0;

            camera.transform.position = new Vector3(0, 0, -10);

            ignoreBlock = true;
            level = 0;
            buildLevel = 1;
            Play = true;
            onBoost = false;
            cameraFallSlow = false;
            cameraFallFast1 = false;
            cameraFallFast2 = false;

            // The starting block sits at y = -4 and does not move, one 5-unit step below the first
            // built block at y = 1.
            GameObject block = Instantiate(blockPrefab, new Vector3(0, -4, 0), Quaternion.identity).gameObject;
            block.AddComponent<block>().instantiate(this, effectManager, effectManager.getFallEffect(theme), block, level, false, 1f, 1f);



            block.SetActive(true);
            block.GetComponent<block>().move = false;
            block.GetComponent<block>().direction = 0;
            block.transform.parent = blockParent.transform;
            blocks.Add(block.gameObject);

            GameObject Ball = Instantiate(ballPrefab.gameObject, ballPrefab.transform.position, Quaternion.identity);
            Ball.SetActive(true);


            block.GetComponent<SpriteRenderer>().sprite = getRandomBlockImage(theme);
            block.GetComponent<Collider2D>().enabled = true;

            // The ball component sits in a child of the spawned object, and the spawned root is
            // kept as BallContainer.
            ball = Ball.GetComponentInChildren<ball>();
            ball.name = "ball";
            ball.BallContainer = Ball.transform;

            ball.activateTrail(theme);
            ball.activateShockWave(theme);
            ball.CrownOff();

            firstClick = false;
            AchievementManager.AchievedStageScore = false;

            effectManager.Opening();
            AnimatorPlayer.SetTheme(theme + "");
            AnimatorPlayer.Play();

        }
    }
    public void EndGame()
    {
        CameraNegativeOff();
        SlowMotionOff();
        camera.GetComponent<CameraShake>().ShakeOff();

        effectManager.VisualizerOff();
        soundManager.PlaySound_2();

        Debug.Log("game end!!!!!!!!!!!");
        AchievementManager.SaveData();

        level = 0;
        Play = false;

        onBoost = false;
        // All blocks are parented to blockParent, so destroying its children removes the blocks
        // that the cleared list no longer tracks.
        blocks.Clear();
        foreach (Transform go in blockParent.transform)
            Destroy(go.gameObject);
        Destroy(ball.gameObject);
        Time.timeScale = 1;
        musicManager2.unpause();
        sceneManager.setUnlockScene();
        AchievementManager.AchievedStageScore = true;
        effectManager.StopParticle();
    }

    public void Pause()
    {
        soundManager.PlaySound_3();
        // With timeScale 0, FixedUpdate stops being called; setting Play to false also ends a
        // running Move_Boost loop.
        Time.timeScale = 0;
        musicManager2.pause();
        Play = false;
    }

    public void UnPause()
    {
        soundManager.PlaySound_7();
        Time.timeScale = 1;
        musicManager2.unpause();
        Play = true;

    }

    void Start()
    {

        // Captured once, so every later gravity change can be undone by setGravityOrigin.
        GravityOrigin = Physics2D.gravity;
        Play = false;
        targetVector = camera.transform.position;
        cameraFallSlow = false;
        cameraFallFast1 = false;
        level = 0;
        buildLevel = 1;
        MaxBlockNum = 10;

        boostModifier = 1;
        blocks = new List<GameObject>();
    }
    public void GameOver()
    {
        ExitButton.onClick.Invoke();
    }

    public void UpdateScore()
    {
        // The score shows VisualLevel, not level; a VisualLevel of 0 shows "0".
        if (VisualLevel == 0)
        {
            ScoreText.text = 0 + "";
        }
        else
        {
            ScoreText.text = VisualLevel + "";
        }
    }

    public void setGravityOrigin()
    {
        Physics2D.gravity = GravityOrigin;
    }
    void Update()
    {
        UpdateScore();
    }

    void FixedUpdate()
    {
        if (Play)
        {
            
            if (ball.isLeaving)
            {
                // When the vertical velocity changes sign since the last step (the product drops
                // below zero), gravity first snaps back to GravityOrigin.
                if ((TempVelocity * ball.transform.GetComponent<Rigidbody2D>().velocity.y)<0)
                {
                    Physics2D.gravity = GravityOrigin;
                }

                // While the ball is leaving, gravity grows by 50·Δt per step when rising and by
                // 100·Δt when falling. At the default 0.02 s step that is 1 and 2 units/s² per
                // step, and under slow motion it is 0.1 and 0.2.
                if (ball.transform.GetComponent<Rigidbody2D>().velocity.y > 0)
                {
                    Physics2D.gravity -= Vector2.up * Time.deltaTime * 50;

                } 
                else if(ball.transform.GetComponent<Rigidbody2D>().velocity.y < 0)
                {
                    Physics2D.gravity -= Vector2.up * Time.deltaTime * 100;
                }
            }
            else
            {
                setGravityOrigin();
            }

            // Stored after the checks, so the next step compares its velocity against this one.
            TempVelocity = ball.transform.GetComponent<Rigidbody2D>().velocity.y;






            firstClickImage.SetActive(!firstClick);
            firstClickArrow.SetActive(!firstClick);


            

            // Taken together, these two checks leave ignoreBlock equal to !ball.ballFalling after
            // each step.
            if (ignoreBlock && ball.ballFalling)
            {
                ignoreBlock = false;
            }

            if (!ignoreBlock && !ball.ballFalling)
            {
                ignoreBlock = true;
            }
            checkBoost();

            if (cameraFallSlow)
            {
                camera.transform.Translate(new Vector3(0, 0.3f, 0) * Time.deltaTime);
            }

            // At most one block is added per step until four are tracked again.
            if (blocks.Count < 4)
            {
                buildBlock();
            }

            // Each camera move runs as one copy: Move_CameraFast1 clears its flag, and Move_Boost
            // starts again only once its copy has ended, as a pause ends it.
            if (cameraFallFast1 && !onBoost)
                StartCoroutine(Move_CameraFast1());
            if (onBoost && !boostMoving)
                StartCoroutine(Move_Boost());

            if (onBoost)
            {
                // During a boost the ball glides 6 units per scaled second toward boostDestination
                // and turns upright at 500 degrees per second.
                float speed = 6.0f * Time.deltaTime;
                ball.transform.position = Vector3.MoveTowards(ball.transform.position, boostDestination.position, speed);
                ball.transform.rotation = Quaternion.RotateTowards(ball.transform.rotation, Quaternion.identity, 500f * Time.deltaTime);
            }
        }


        for (int i = 0; i < blocks.Count; i++)
        {
            // Half the sprite height is added to the centre to test the block's top edge; once
            // that edge is below the viewport's bottom (y < 0), the block is disabled and dropped
            // from the list.
            if (camera.WorldToViewportPoint(blocks[i].transform.position + new Vector3(0, blocks[i].GetComponent<SpriteRenderer>().bounds.size.y / 2, 0)).y < 0)
            {
                blocks[i].GetComponent<block>().disable();
                blocks.Remove(blocks[i]);

            }
        }
    }
    /// <summary>
    /// Re-enables every collider gathered in BlockCollider; checkBoost calls this when a boost
    /// ends.
    /// </summary>
    void setBlockCollide()
    {
        foreach (Collider2D bc in BlockCollider)
        {
            bc.enabled = true;
        }
    }

    /// <summary>
    /// t grows by 0.3 per scaled second, so the ease reaches Max only near t = 0.5, about 1.7
    /// scaled seconds. Unlike Move_CameraFast1, Max is read once at the start.
    /// </summary>
    IEnumerator Move_Boost()
    {
        boostMoving = true;
        cameraFallFast1 = false;
        float t = 0;
        float Min = camera.transform.position.y;
        float Max = targetVector.y;
        
        while (camera.transform.position.y <= Max - 0.1f && Play)
        {
            t += Time.deltaTime * 0.3f;
            // A cosine ease-in-out: it rises from 0 at t = 0 to 1 at t = 0.5, then falls back.
            float easeInOut = (-Mathf.Cos(Mathf.PI * t * 2) + 1) / 2;
            camera.transform.position = new Vector3(camera.transform.position.x,
                                                       Mathf.Lerp(Min, Max, easeInOut), camera.transform.position.z);
            yield return null;
        }
        boostMoving = false;
    }
    /// <summary>
    /// Moves four times faster than Move_Boost, peaking near t = 0.42 s. Max is re-read each frame,
    /// so a levelUp during the move extends it; on arrival cameraFallSlow starts the 0.3 units/s
    /// drift in FixedUpdate.
    /// </summary>
    IEnumerator Move_CameraFast1()
    {
        cameraFallFast1 = false;
        float t = 0;
        float Min = camera.transform.position.y;
        float Max = targetVector.y;
        while (camera.transform.position.y <= Max - 0.1f)
        {
            t += Time.deltaTime * 1.2f;
            float easeInOut = (-Mathf.Cos(Mathf.PI * t * 2) + 1) / 2;
            camera.transform.position = new Vector3(camera.transform.position.x,
                                                       Mathf.Lerp(Min, Max, easeInOut), camera.transform.position.z);

            Max = targetVector.y;
            yield return null;
        }

        cameraFallFast1 = false;
        cameraFallSlow = true;
    }
    /// <summary>
    /// Eases the camera down toward 2 units below the target and stops once it is within 1 unit of
    /// that point. For example, a target y of 10 gives Max 8, and the loop ends at or below 9.
    /// </summary>
    IEnumerator Move_CameraFast2()
    {
        cameraFallFast2 = false;
        float t = 0;
        float Min = camera.transform.position.y;
        float Max = targetVector.y - 2;
        while (camera.transform.position.y >= Max + 1 && Play)
        {
            t += Time.deltaTime;
            float easeInOut = (-Mathf.Cos(Mathf.PI * t * 2) + 1) / 2;
            camera.transform.position = new Vector3(camera.transform.position.x,
                                                       Mathf.Lerp(Min, Max, easeInOut), camera.transform.position.z);

            Max = targetVector.y - 2;
            yield return null;
        }
        cameraFallSlow = true;
    }

    public void levelUp()
    {

        // Before the first click the camera target still moves, but no fast camera move starts.
        if (firstClick)
        {
            cameraFallFast1 = true;
            cameraFallSlow = false;
        }

        moveCameraUp();
        level++;
        PlayScoreChange();
    }

    public void PlayScoreChange()
    {
        // Suppressed between boost() and the end of Wait, so the boost's level jump plays no score
        // animation.
        if(PlayScoreChangeEnable)
            ScoreText.GetComponent<Animator>().Play("ScoreChange");
    }

    public void moveCameraUp()
    {
        // Reads level before levelUp increments it: at level 3 the target y is 15, and level then
        // becomes 4.
        targetVector = new Vector3(0, level * 5, camera.transform.position.z);
    }

    public void setDefault()
    {
        camera.transform.position = new Vector3(0, 0, -10);
    }


    /// <summary>
    /// Unlike buildBlock, this sets no size, sprite or boost, and leaves buildLevel unchanged.
    /// </summary>
    public void buildStaticBlock()
    {
        GameObject block = Instantiate(blockPrefab, new Vector3(0, 0, 0), Quaternion.identity).gameObject;
        
        block.AddComponent<block>().instantiate(this, effectManager, effectManager.getFallEffect(theme), block, level, false, 1f, 1f);
        blocks.Add(block.gameObject);
        block.transform.parent = blockParent.transform;
    }
    IEnumerator Wait()
    {
        // This delay is in scaled time, and slow motion runs at 0.1, so it lasts about 1.5 real
        // seconds. A play exited meanwhile keeps its normal time and no shake.
        yield return new WaitForSeconds(0.15f);
        if (!Play)
        {
            PlayScoreChangeEnable = true;
            yield break;
        }
        SlowMotionOff();
        PlayScoreChangeEnable = true;

        camera.GetComponent<CameraShake>().ShakeLot(0.5f);
        soundManager.PlaySound_6();
    }
    public void boost()
    {
        PlayScoreChangeEnable = false;

        Debug.Log("boost!!!!!!!!!");
        camera.GetComponent<CameraShake>().ShakeLot(0.5f);

        SlowMotionOn();
        CameraNegativeOn();
        StartCoroutine(Wait());
        AchievementManager.BoostCount++;
        // A kinematic body with zeroed motion stops physics from fighting the MoveTowards in
        // FixedUpdate; reparenting the ball's parent under the camera makes the ball ride along
        // with the camera.
        ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        ball.GetComponent<Rigidbody2D>().angularVelocity = 0f;
        ball.transform.parent.parent = camera.transform;
        ball.ballFalling = false;



        onBoost = true;
        boostModifier = 8;
        // Example: at level 5 the level becomes 26 and endBoostLevel 28, and checkBoost ends the
        // boost once the camera y reaches (26-1)*5 - 0.1 = 124.9.
        level += 21;
        endBoostLevel = level + 2;
    }

    public void checkBoost()
    {
        // Undoes what boost() set up: shake, colour effect, modifier, slow motion, kinematic body
        // and camera parenting.
        if (((level-1) * 5) - 0.1f <= camera.transform.position.y && onBoost)
        {
            camera.GetComponent<CameraShake>().ShakeOff();
            CameraNegativeOff();
            boostModifier = 1;
            onBoost = false;
            SlowMotionOff();

            ignoreBlock = true;
            ball.GetComponentInChildren<PolygonCollider2D>().enabled = true;
            ball.endBoostEffect();
            ball.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            ball.transform.parent.parent = null;
            setBlockCollide();
        }
    }

    /// <summary>
    /// Returns a boost chance in percent for the block numbered buildLevel, the value after
    /// buildBlock's increment. There is never a boost at 10 or below. At 11, 21, 31 and so on, 100
    /// + 50 gives a certain boost; at 16, 26 and so on the chance is 50 out of 0–99, i.e. 50%;
    /// matching endBoostLevel adds 10.
    /// </summary>
    public bool getBoost()
    {
        float probability = 0f;
        if (buildLevel > 10)
        {
            if (endBoostLevel == buildLevel)
            {
                probability += 10f;

            }
            if (buildLevel % 10 == 1)
            {
                probability += 100f;
            }
            if (buildLevel % 5 == 1)
            {
                probability += 50f;
            }
        }

        if (probability >= 100f)
        {
            
            return true;
        }
            if (probability > randomSource.Next(0, 100))
            return true;
        return false;
    }

    /// <summary>
    /// sizeTarget = buildLevel / 50 + 1, using the value before buildBlock's increment. Every level
    /// ending in 1 below 300 returns sizeTarget (151 gives 4). Otherwise, below 30 gives 1, from 30
    /// to 99 gives 1 or 2, and from 100 to 299 gives sizeTarget-2 up to sizeTarget (250 gives 4–6).
    /// Levels of 300 and above give 7.
    /// </summary>
    public int getRandomSize()
    {
        int sizeTarget = buildLevel / 50 + 1;

        if (buildLevel < 300)
        {
            if (buildLevel % 10 == 1)
            {
                if (buildLevel < 300) return sizeTarget;
                else return 7;

            }


            if (buildLevel < 30)
            {
                return 1;
            }
            else if (30 <= buildLevel && buildLevel < 100)
            {
                return randomSource.Next(1, 3);
            }
            else if (100 <= buildLevel && buildLevel < 300)
            {
                return randomSource.Next(sizeTarget - 2, sizeTarget + 1);
            }
        }
        return 7;

    }

    /// <summary>
    /// Returns a value in [-offsetNum/10, offsetNum/10): level 0 gives -0.9 to just under 0.9, and
    /// level 3 gives offsetNum 15, i.e. -1.5 to 1.499.
    /// </summary>
    public float getRandomPosition(int level)
    {
        int offsetNum = 9;
        offsetNum += (level * 2);
        return (new System.Random().Next(offsetNum * -100, offsetNum * 100) / 1000f);
    }

    Sprite getRandomBlockImage(int theme)
    {
        if (randomSource.Next(0, 2) == 0) return blockImages[(theme - 1) * 2];
        else return blockImages[(theme - 1) * 2 + 1];
    }

    public void buildBlock()
    {
        // buildLevel 1 puts the block at y = 1 and names it "block2", since the increment comes
        // after placement.
        GameObject block = Instantiate(blockPrefab, new Vector3(0, buildLevel * 5 - 4, 0), Quaternion.identity).gameObject;
        block.transform.parent = blockParent.transform;
        int blockSize =getRandomSize();
        // Larger sizes make narrower blocks: size 1 is 4.5 units wide and size 7 is 1.5.
        float blockWidth = buildBlockWidth - (blockSize * 0.5f);
        buildLevel++;
        block.name = "block" + buildLevel;
        block.GetComponent<SpriteRenderer>().size = new Vector2(blockWidth, 0.8f);
        block.GetComponent<SpriteRenderer>().sprite = getRandomBlockImage(theme);
        // The thin collider's top edge (0.3467 + 0.0533 = 0.4) lines up with the top of the
        // 0.8-high sprite.
        block.GetComponent<BoxCollider2D>().size = new Vector2(blockWidth, 0.1065944f);
        block.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.3467028f);

        foreach (Transform ch in block.transform)
        {
            if (ch.name == "Collider")
                ch.GetComponent<BoxCollider2D>().size = new Vector2(blockWidth, 0.8f);
        }

        block.AddComponent<block>().instantiate(this, effectManager, effectManager.getFallEffect(theme), block, level, false, 1f, 1f);
        block.SetActive(true);
        
        if (getBoost())
        {
            block.GetComponent<block>().setBoost();
        }
        // The block that ends a boost is centred and held still, with its boost child moved to its
        // centre.
        if (onBoost && endBoostLevel == buildLevel)
        {
            block.GetComponent<block>().direction = 0;
            block.GetComponent<block>().move = false;
            block.transform.position = new Vector2(0, block.transform.position.y);
            foreach (Transform t in block.transform)
            {
                if (t.name == "BoostGameObject")
                {
                    t.localPosition = new Vector3(0, 0, 0);


                }
            }
        }
        
        // With the default value 10, size 3 gives 1.3 and size 7 gives 1.7; the integer product is
        // divided by 100f, so no fraction is lost.
        block.GetComponent<block>().increment = (1 + gameData.levelMovementIncrementN * blockSize / 100f);
        blocks.Add(block.gameObject);
    }



    /// <summary>
    /// Blocks are appended in build order, so the last one is the highest. With an empty list, a
    /// block is created at the origin and tracked.
    /// </summary>
    public GameObject getHighestBlock()
    {
        if (blocks.Count > 0)
            return blocks[blocks.Count - 1];

        GameObject block = Instantiate(blockPrefab, new Vector3(0, 0, 0), Quaternion.identity).gameObject;
        block.AddComponent<block>().instantiate(this, effectManager, effectManager.getFallEffect(theme), block, level, false, 1f, 1f);
        block.transform.parent = blockParent.transform;

        blocks.Add(block.gameObject);
        return (block);
    }



    public void setAttchedBlock(GameObject Block)
    {
        // Clearing every flag first leaves at most one tracked block attached, which
        // getAttchedBlock finds, or it returns null if none is attached.
        foreach (GameObject block in blocks)
        {
            block.GetComponent<block>().attached = false;
        }
        Block.GetComponent<block>().attached = true;
    }
    public GameObject getAttchedBlock()
    {
        return blocks.Find(block => block.GetComponent<block>().attached == true);
    }
    public void MuteMusic(Toggle toggle)
    {
        // A checked toggle means muted; bgm keeps this for NormalMusic and MusicManager2's Play
        // methods.
        bgm = toggle.isOn;
        if (toggle.isOn)
        {
            SpriteObjectMusic.sprite = SpriteMusicOff;
            musicManager2.audioData.volume = 0;
        }

        else
        {
            SpriteObjectMusic.sprite = SpriteMusicOn;
            musicManager2.audioData.volume = 1;
        }
    }
    public void ToggleSuffle(Toggle toggle)
    {
        soundManager.PlaySound_8();
        // A checked toggle turns shuffle off, the inverse of the music and sound toggles' meaning.
        if (toggle.isOn)
        {
            SpriteObjectSuffle.sprite = SpritSuffleOff;
            Suffle = false;
        }
            
        else
        {
            SpriteObjectSuffle.sprite = SpritSuffleOn;
            Suffle = true;
        }
    }
    public void MuteSound(Toggle toggle)
    {
        if (toggle.isOn)
        {
            SpriteObjectSound.sprite = SpriteSoundOff;
            soundManager.Mute();
        }
        else
        {
            SpriteObjectSound.sprite = SpriteSoundOn;
            soundManager.UnMute();
        }
    }
}
