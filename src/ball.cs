/*
 * Drives the player ball as it hops between moving blocks. A touch while resting on a block
 * launches it with a push taken from that block's sway. A touch in the air starts a slow-motion
 * shader, and releasing that touch forces a dive. Landing goes through OnCollisionEnter2D to the
 * block's collision method, which calls back into join or boost here. join parents the ball's
 * container to the block and freezes it; fire and unjoin release it. The flags isLeaving, onFire,
 * hasDown and TouchForJump carry the jump state between touch calls, physics callbacks and Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ball : MonoBehaviour
{
    [SerializeField] private Animator Eff_Action_Ball;
    [SerializeField] private Animator Eff_Action_Canvas;
    [SerializeField] private Transform Sprite_Box;
    [SerializeField] private Transform Crown;
    [SerializeField] private Transform Eff_Booster_force;
    [SerializeField] private Transform Eff_shader_out;
    [SerializeField] private Transform Eff_shader_in;
    [SerializeField] private Transform Sprite_Touch;
    
    public Animator Effect_Action;
    public Transform BallContainer;
    public Sprite MentoDefault;
    public Sprite MentoJump;
    public Transform[] Trails;
    public GameManager gameManager;
    public Text debugText;
    public bool isLeaving;
    public bool hasDown;
    public bool ballFalling;
    public float inital;
    private float direction = 1f;
    public bool checkCollision;
    public bool onFire;
    public bool collisionLeft;
    public bool collisionRight;
    public bool onJoin;
    public bool checkTouched;
    public bool SlowMotionPlayed;
    public bool NoSlow;
    public Quaternion TempRotation;
    public Vector3 TempPosition;
    private bool TouchForJump = true;

    /// <summary>
    /// Collects the children of the child named Trail so activateTrail can switch between them. The
    /// starting flags treat the ball as airborne until a block's collision clears isLeaving.
    /// </summary>
    void Awake()
    {
       
        foreach (Transform child in transform)
        {
            if (child.name=="Trail")
            {
                Trails = child.transform.Cast<Transform>().ToArray();
            }
        }
        isLeaving = true;
        ballFalling = true;
        onJoin = false;
        inital = 1f;
        direction = 1f;
        collisionLeft = false;
        collisionRight = false;
    }

    public void CrownOn()
    {
        Crown.gameObject.SetActive(true);
    }

    public void CrownOff()
    {
        Crown.gameObject.SetActive(false);
    }

    /// <summary>
    /// The index is 1-based: i = 1 shows Trails[0], so i must lie in 1..Trails.Length. Every trail
    /// is hidden first, so only one stays active.
    /// </summary>
    public void activateTrail(int i)
    {
        foreach (Transform item in Trails)
        {
            item.gameObject.SetActive(false);
        }
        Trails[i-1].gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the values 4 and 8 show the touch sprite; any other value hides it.
    /// </summary>
    public void activateShockWave(int i)
    {
        if (i==4 || i==8)
        {
            Sprite_Touch.gameObject.SetActive(true);
        }
        else
        {
            Sprite_Touch.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The wall pushes move a fixed amount each frame and are not scaled by Time.deltaTime. If
        // both flags are set, they cancel out.
        if (collisionLeft)
        {
            transform.Translate(0.05f, 0f, 0f);
        }
        if (collisionRight)
        {
            transform.Translate(-0.05f, 0f, 0f);
        }
        checkBallFalling();
        if (isLeaving)
        {
            GetComponent<SpriteRenderer>().sprite = MentoJump;
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = MentoDefault;
        }        
    }

    public void TouchStart()
    {
        // When the ball rests on a block (not flying, and isLeaving cleared by block.collision), a
        // touch launches it. Setting TouchForJump to true keeps the matching TouchEnd from diving.
        if (!onFire && !isLeaving)
        {
            fire();
            TouchForJump = true;
        }
        else if (isLeaving && SlowMotionPlayed == false)
        {
            // In the air, only the first touch of each jump starts the slow-motion shader, because
            // fire resets SlowMotionPlayed. Clearing TouchForJump arms TouchEnd to dive on
            // release.
            NoSlow = false;
            TouchForJump = false;
            Eff_shader_in.GetComponent<ShaderInScript>().SHADER_CHECK();
            SlowMotionPlayed = true;
        }
    }

    public void TouchEnd()
    {
        // Acts only after a mid-air touch. hasDown, which join clears, limits the dive to one per
        // flight.
        if (isLeaving && !TouchForJump)
        { 
            NoSlow = true;
            SlowMotionPlayed = true;
            TouchForJump = false;
            gameManager.SlowMotionOff();
            gameManager.CameraNegativeOff();
            if (!hasDown)
            {
                Down();
            }
        }

    }

    /// <summary>
    /// The change to Physics2D.gravity is global and affects every body. Each call lowers gravity
    /// by a further 100; join later calls gameManager.setGravityOrigin.
    /// </summary>
    void Down()
    {
        Eff_Atcion_Fall_Ready();
        hasDown = true;
        Effect_Action.Play("Eff_Fall_Ready");
        transform.GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        Physics2D.gravity -= Vector2.up * 100f;
        transform.GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, -1000f));
    }

    void checkBallFalling()
    {
        // ballFalling updates only while onFire; while the ball is joined it keeps its last value.
        if (onFire)
        {
            if (transform.GetComponent<Rigidbody2D>().velocity.y < 0)
            {
                ballFalling = true;
            }
            else
            {
                ballFalling = false;
            }
        }
    }

    void setEffectPosition()
    {
        // Turns the z rotation into a fraction of a turn: z = 0 gives 0, and any z in (0, 360)
        // gives (360 - z) / 360. Example: z = 90 gives 0.75, which Lerp(-10, 0, 0.75) maps to
        // -2.5, and z = 270 gives 0.25, which maps to 2.5. The tilt therefore stays within 5
        // degrees either way; a fraction of exactly 0 or 0.5 is kept unchanged.
        float eulerAngle = ((Mathf.CeilToInt(transform.localRotation.eulerAngles.z / 360) * 360) - transform.localRotation.eulerAngles.z) / 360;
        Debug.Log(eulerAngle);
        if (0<eulerAngle && eulerAngle<0.5)
        {
            eulerAngle = Mathf.Lerp(0, 10, eulerAngle);
        }
        else if (0.5 < eulerAngle && eulerAngle < 1)
        {
            eulerAngle = Mathf.Lerp(-10, 0, eulerAngle);
        }
        Debug.Log(eulerAngle);
        // Keeps the canvas's x and y rotation, takes only the limited z tilt, then moves the
        // canvas to the ball.
        Sprite_Box.transform.localRotation = Quaternion.Euler(Eff_Action_Canvas.transform.rotation.eulerAngles.x, Eff_Action_Canvas.transform.rotation.eulerAngles.y, eulerAngle);
        Eff_Action_Canvas.transform.position = transform.position;
    }

    public void Eff_Atcion_Fall_Shork()
    {
        Eff_Action_Ball.Play("Eff_Atcion_Fall_Shork");
    }

    public void Eff_Atcion_Jump()
    {
        setEffectPosition();
        Eff_Action_Canvas.Play("Eff_Atcion_Jump");
    }

    public void Eff_Atcion_Fall_Ready()
    {
        setEffectPosition();
        Eff_Action_Canvas.Play("Eff_Atcion_Fall_Ready");
    }

    /// <summary>
    /// Markers are detached before unjoin, so the contact markers stay on the block being left.
    /// </summary>
    public void fire()
    {
        Eff_Atcion_Jump();
        gameManager.soundManager.PlaySound_4();
        gameManager.firstClick = true;
        Effect_Action.Play("Eff_Action_Jump");
        transform.parent.GetComponent<Animator>().Play("jump");
        gameManager.getAttchedBlock().GetComponent<block>().markerDetach();
        // This local variable hides the field and holds the block's sway sign. A block moving
        // right (+1) spins the ball with torque -100.
        float direction = gameManager.getAttchedBlock().GetComponent<block>().direction;
        checkCollision = false;
        SlowMotionPlayed = false;
        GetComponent<Rigidbody2D>().gravityScale = 1f;
        onJoin = false;
        onFire = true;
        ballFalling = false;
        isLeaving = true;
        unjoin();
        // The sideways push follows the block's sway. Example: inital 1 and getVelocity 0.8 give a
        // force of (480, 1000). Near the block's turning points getVelocity returns 0, so the jump
        // goes straight up.
        transform.GetComponent<Rigidbody2D>().AddForce(new Vector2(inital * gameManager.getAttchedBlock().GetComponent<block>().getVelocity()*600f, 1000));
        transform.GetComponent<Rigidbody2D>().AddTorque(-100*direction);
    }

    public void join(Transform ballAttcher)
    {
        Eff_Atcion_Fall_Shork();
        gameManager.soundManager.PlaySound_4();
        gameManager.camera.GetComponent<CameraShake>().ShakeBit();
        hasDown = false;
        gameManager.SlowMotionOff();
        gameManager.CameraNegativeOff();
        TouchForJump = false;
        transform.parent.GetComponent<Animator>().Play("fall");
        checkCollision = true;
        onFire = false;
        gameManager.setGravityOrigin();
        GetComponent<Rigidbody2D>().velocity = new Vector2(0f, 0f);
        GetComponent<Rigidbody2D>().angularVelocity = 0f;
        // Gravity scale 0 holds the resting ball in place; block.OnCollisionExit2D sets it back to
        // 1 when the ball leaves.
        GetComponent<Rigidbody2D>().gravityScale = 0f;
        // The ball's parent container, not the ball itself, moves under the block, so the ball
        // rides along with the sway.
        transform.parent.parent = ballAttcher.transform;
        gameManager.setAttchedBlock(ballAttcher.gameObject);
        // onJoin keeps the first resting pose when join is called repeatedly during one landing;
        // fire clears it.
        if (!onJoin)
        {
            TempRotation = transform.localRotation;
            TempPosition = transform.localPosition;
            onJoin = true;
        }        
    }

    /// <summary>
    /// Runs instead of join when a landing hits a boost pad, so the ball is neither parented nor
    /// frozen.
    /// </summary>
    public void boost(Transform ballAttcher)
    {
        gameManager.soundManager.PlaySoundRandom_5();
        checkCollision = true;
        onFire = true;
        ballAttcher.GetComponent<block>().markerDetach() ;
        Debug.Log("join-boost");
        Eff_Booster_force.GetComponent<Animator>().Play("Eff_Booster_force");
        gameManager.boost();
    }

    public void endBoostEffect()
    {
        // Stops every particle system under the booster effect but leaves the objects active.
        foreach (ParticleSystem item in Eff_Booster_force.GetComponentsInChildren<ParticleSystem>())
        {
            item.Stop();
        }
    }

    public void unjoin()
    {
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        transform.parent.parent = null;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.transform.name == "detectBottom")
        {
            gameManager.GameOver();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.transform.name == "Check")
        {
            // Once the ball rises past a block's Check trigger, all of that block's colliders come
            // back on, the Check collider included. This pairs with block.Update, which turns them
            // off while the block is above the ball.
            if (other.transform.position.y<transform.position.y)
            {
                other.transform.parent.GetComponent<BoxCollider2D>().enabled = true;
                foreach (BoxCollider2D item in other.transform.parent.GetComponentsInChildren<BoxCollider2D>())
                {
                    item.enabled = true;
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        
        // Blocks are matched by a substring of their name, and the block itself chooses between
        // join and boost.
        if (other.collider.gameObject.name.Contains("block"))
        {
            other.collider.gameObject.GetComponent<block>().collision(other);
        }
        if (other.collider.gameObject.name.Contains("wall"))
        {
            gameManager.camera.GetComponent<CameraShake>().ShakeBit();
        }
    }
}
