/*
 * Runs one platform block. After instantiate sets it up, the block sways across the camera's width
 * on an eased cosine path. It turns its colliders off while it is above the ball, so the ball can
 * pass up through it. On landing, the ball's collision handler calls collision here, which records
 * contact markers, captures the block once to level up, and then either joins the ball or, on a
 * boost block whose pad was hit, boosts it once. getVelocity and direction expose the sway to the
 * ball's fire method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class block : MonoBehaviour
{
    /// <summary>
    /// One generator is shared by all blocks, for sway start phases and boost pad offsets.
    /// </summary>
    static Random randomSource = new Random();
    public bool moveSlerp;
    public bool moveNormal;
    public float currentT;
    public float velocity;
    public GameObject FallEffectObject;
    public GameObject DangerGameObject;
    public GameObject BoostGameObject;
    public float boostStartX;
    public float boostEndx;
    public bool boost;
    public bool attached;
    public float inital;
    public float increment;
    public bool activated;
    private GameManager gameManager;
    [SerializeField]private EffectManager effectManager;
    public bool fallSlow;
    public bool button;
    public float preHeight;
    public float fallLimit;
    private GameObject blockObject;
    public int level;
    public bool captured;
    private bool speical;
    private float width;
    private float speed;
    public bool move;
    public bool moving;
    public List<GameObject> markers;
    private bool boostActivated;
    private float startTime;
    public float journeyTime = 1.0f;
    public float currentLerpTime;
    private Vector3 startPos;
    private Vector3 endPos;
    private float moveDistance = 10f;
    public float needToMove;
    public float direction = 1;
    public float T;
    public float lerpTime = 1f;

    /// <summary>
    /// Must run before the first Update, because gameManager is assigned only here.
    /// </summary>
    public void instantiate(GameManager gameManager,EffectManager effectManager, GameObject FallEffect, GameObject blockObject, int level, bool speical, float width, float speed)
    {
        gameManager.BlockCollider.Add(GetComponent<BoxCollider2D>());
        this.gameManager = gameManager;
        this.effectManager = effectManager;
        this.FallEffectObject = FallEffect;
        this.blockObject = blockObject;
        this.level = level;
        this.captured = false;
        this.speical = speical;
        this.width = width;
        this.speed = speed;
        this.boost = false;
        preHeight = transform.position.y;
        fallLimit = -3.5f;
        inital = 0.05f;
        attached = false;
        move = true;
        boostActivated = false;
        // Danger and Boost children are found by exact name among blockObject's children.
        foreach (Transform child in blockObject.transform)
        {
            if (child.name == "DangerGameObject")
            {
                DangerGameObject = child.gameObject;
            }
            if (child.name == "BoostGameObject")
            {
                BoostGameObject = child.gameObject;
            }

        }
    }

    public void capture()
    {
        // captured is a one-way flag; nothing here clears it.
        if (!this.captured)
        {
            this.captured = true;
        }
    }

    void Start()
    {
        // Replaces markers with an empty list, so any markers collected before Start are dropped.
        markers = new List<GameObject>();
        activated = true;
        startTime = Time.time;
        startPos = transform.position;
        endPos = transform.position + transform.up * moveDistance;
    }

    void boostRotation()
    {
        foreach (Transform child in BoostGameObject.transform)
        {
            if (child.name=="boost")
            {
                // Spins the pad 2 degrees clockwise each frame, so the speed depends on frame
                // rate.
                child.Rotate(Vector3.forward *-2f);
            }
        }
    }
    
    void Update()
    {
        if (gameManager.Play)
        {
            // Colliders turn off while the block is above the ball and come back on only once it
            // is more than 1 unit below. In between (block at 2.0, ball at 2.5) they keep their
            // state. Check colliders are skipped, so the ball's OnTriggerExit2D can still detect
            // them.
            if (transform.position.y > gameManager.ball.transform.position.y)
            {
                GetComponent<BoxCollider2D>().enabled = false;
                foreach (BoxCollider2D item in GetComponentsInChildren<BoxCollider2D>())
                {
                    if (item.name!="Check")
                    {
                        item.enabled = false;
                    }
                }
            } else if (transform.position.y+1f < gameManager.ball.transform.position.y)
            {
                GetComponent<BoxCollider2D>().enabled = true;
                foreach (BoxCollider2D item in GetComponentsInChildren<BoxCollider2D>())
                {
                    if (item.name != "Check")
                    {
                        item.enabled = true;
                    }
                }
            }

            // After setVisualLevel, VisualLevel equals buildLevel - 4, which is still below
            // buildLevel - 3, so this runs every frame while the block is captured.
            if (captured && gameManager.VisualLevel < gameManager.buildLevel - 3)
            {
                setVisualLevel();
            }

            if ((gameManager.onBoost && gameManager.VisualLevel < gameManager.buildLevel - 3)
                && (transform.position.y < gameManager.ball.transform.position.y))
            {
                setVisualLevel2();
            }

            if (boost)
            {
                checkBoostCollision();
                boostRotation();
            }
            // moving stays set, so the sway coroutine starts only once per block.
            if (move && !moving)
            {
                StartCoroutine(Move_Routine(GetComponent<SpriteRenderer>().size.x/2));
                moving = true;
            }
        }
    }

    void setVisualLevel()
    {
        // Example: buildLevel 7 sets VisualLevel to 3, and buildLevel 4 sets it to 0.
        if (gameManager.buildLevel-3 == 1)
        {
            gameManager.VisualLevel = 0;
        }
        else
        {
            gameManager.VisualLevel = gameManager.buildLevel - 4;
        }
    }

    void setVisualLevel2()
    {  
        // PlayScoreChange runs on every call, that is, every frame in which the boost condition in
        // Update holds.
        gameManager.PlayScoreChange();
        if (gameManager.buildLevel - 3 == 1)
        {
            gameManager.VisualLevel = 0;
        }
        else
        {
            gameManager.VisualLevel = gameManager.buildLevel - 4;
        }        
    }

    public void markerAttach()
    {
    }

    public void markerDetach()
    {
        // Moves the ball's contact markers under this block so they stay behind when the ball
        // leaves.
        foreach (GameObject item in this.markers)
        {
            item.transform.parent = transform;
        }
    }

    IEnumerator Move_Routine(float halfWidth)
    {
        Camera camera = gameManager.camera;
        // The start phase runs from 0.00 to 0.99 in steps of 0.01. The level-0 block starts at
        // 0.5, which places it at the screen center.
        float t = randomSource.Next(0, 100) / 100.0f;
        if (level == 0)
        {
            t = 0.5f;
        }
        while (move)
        {
            // t grows by 1.5 * increment per second. One full left-right-left cycle takes t up by
            // 2, about 1.33 seconds with increment 1.
            t += Time.deltaTime * 1.5f * increment;
            T = t;
            velocity = getVelocity();
            // (1 - cos(pi t)) / 2 eases between 0 and 1 and slows near the edges. Example: t = 0.5
            // gives 0.5, and t = 1 gives 1.
            currentT = (-Mathf.Cos(Mathf.PI * t) + 1) / 2;
            // direction is the sign of sin(pi T) and is rewritten on every step, so a value set by
            // SetDirectionPlus or SetDirectionMinus lasts only until the next step.
            if (Mathf.Sin(Mathf.PI * T) > 0)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }
            // The bounds are read from the camera each frame and pulled in by half the sprite
            // width, so the whole block stays on screen.
            float xMax = camera.ViewportToWorldPoint(new Vector3(1f, 1 ,camera.nearClipPlane)).x - halfWidth;
            float xMin = camera.ViewportToWorldPoint(new Vector3(0f, 1, camera.nearClipPlane)).x + halfWidth;
            transform.position = new Vector3(Mathf.Lerp(xMin,xMax,currentT), transform.position.y, transform.position.z);
            
            yield return null;
        }
    }

    public float getVelocity()
    {
        // Returns sin(pi T) outside a dead band. T = 0.5 gives 1. T = 0.05 gives about 0.16, which
        // is within 0.2, so it returns 0 and a jump near a turning point gets no sideways push.
        if (Math.Abs(Mathf.Sin(Mathf.PI * T))>0.2)
        {
            return Mathf.Sin(Mathf.PI * T);
        }
        else
        {
            return 0f;
        }
    }

    void checkFallFast()
    {
        if (captured)
        {
            // Compares world y against fallLimit, which instantiate sets to -3.5. A captured block
            // above that line sets fallFast.
            if (this.fallLimit < getHeightDist())
            {
                gameManager.fallFast = true;
            }
            else
            {
                gameManager.fallFast = false;
            }
        }
        else
        {
            gameManager.fallFast = false;
        }
    }

    void checkFallSlow()
    {
        // fallSlow is set only for a captured block below -3.5.
        if (this.fallLimit > getHeightDist() && captured)
        {
            fallSlow = true;
        }
        else
        {
            fallSlow = false;
        }
    }

    void checkInactivate()
    {
        // Below -5.5, two units under fallLimit, the block is marked inactive.
        if (this.fallLimit - 2f > getHeightDist())
        {
            this.inactivate();
        }
    }

    float getHeightDist()
    {
        return transform.position.y;
    }

    void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.name=="ball")
        {
            // When the ball leaves the block it can fall again, because join had set its gravity
            // scale to 0.
            other.gameObject.GetComponent<ball>().isLeaving = true;
            other.gameObject.GetComponent<Rigidbody2D>().gravityScale = 1f;
        }
    }

    public bool checkBoostCollision()
    {
        // With an empty marker list the method returns false.
        foreach (var item in this.markers)
        {
            float ballXpoint = item.transform.position.x;
            // Child index 1 of blockObject is taken as the pad position, so child order
            // matters. A marker within 0.4 units of it on x counts as a hit.
            float padX = blockObject.transform.GetChild(1).position.x;
            if (padX-0.4f <= ballXpoint && ballXpoint <= padX+0.4f)
            {
                return true;
            }
        }
        return false;
    }

    void OnCollisionEnter2D(Collision2D other)
    {      
    }

    public void collision(Collision2D other)
    {
        // Landing clears isLeaving, so the ball's next TouchStart launches instead of starting
        // slow motion.
        gameManager.ball.isLeaving = false;
        bool firstMarked = false;
        if (markers == null)
        {
            markers = new List<GameObject>();
        }
        // Markers are rebuilt from this landing's contacts only.
        markers.Clear();
        foreach (ContactPoint2D point in other.contacts)
        {
            // Only the first contact point gets a fall effect, parented to this block.
            if (!firstMarked)
            {
                var obj = Instantiate(FallEffectObject);
                obj.SetActive(true);
                obj.transform.parent = this.transform;
                obj.transform.position = point.point;
                obj.transform.localScale = new Vector3(1f, 1f, 1f);
                firstMarked = true;
            }
            // Every contact gets a marker cloned from gameManager.marker and parented to the ball,
            // so fire's markerDetach can hand them back to this block.
            GameObject marker = GameObject.Instantiate(gameManager.marker, gameManager.marker.transform);
            markers.Add(marker);
            marker.transform.position = point.point;
            marker.transform.parent = gameManager.ball.transform;
        }
        
        // On a normal block, the first landing captures it and levels up once; later landings only
        // join.
        if (!captured && !boost)
        {
            capture();
            gameManager.levelUp();
            gameManager.ball.join(transform);
        }else if (captured && !boost)
        {
            gameManager.ball.join(transform);
        }

        // A boost block behaves like a normal one unless a marker hit the pad. A hit boosts the
        // ball and levels up once per block, without join or capture; any later hit does neither.
        if (boost)
        {
            bool hit = checkBoostCollision();
            if (!hit && !captured)
            {
                capture();
                gameManager.levelUp();
                gameManager.ball.join(transform);
            }else if(!hit && captured)
            {   
                gameManager.ball.join(transform);
            }
        
            if (hit && !boostActivated)
            {
                boostActivated = true;
                gameManager.ball.boost(transform);
                gameManager.levelUp();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    { 
        if (other.transform.name == "detectLeft")
        {
            SetDirectionPlus();
        }
        if (other.transform.name == "detectRight")
        {
            SetDirectionMinus();
        }
        // The danger effect starts only while gameManager.cameraFallSlow is set, but it stops on
        // leaving the bottom detector in every case.
        if (other.transform.name == "detectBottom" && gameManager.cameraFallSlow)
        {
            effectManager.StartDanger(blockObject);
        }
    }
    
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.transform.name == "detectBottom")
        {
            effectManager.StopDanger();
        }
    }

    public void activate()
    {
        this.activated = true;
    }
    
    public void inactivate()
    {
        this.activated = false;
    }

    public void SetDirectionPlus()
    {
        direction = 1;
    }
    
    public void SetDirectionMinus()
    {
        direction = -1;
    }

    public void disable()
    {
        this.gameObject.SetActive(false);
        effectManager.StopDanger();
    }

    public void setBoost()
    {
        // Width is truncated to whole units. Example: width 4 gives randomSource.Next(-10, 10), an
        // offset in [-1.0, 0.9] in steps of 0.1. Below width 2 the pad is centered.
        int width = (int)this.GetComponent<SpriteRenderer>().size.x;
        float xPos=0f;
        if (width>=2)
        {
             xPos = randomSource.Next(-((width - 2) * 10) / 2, ((width - 2) * 10) / 2)/10f;
        }
        // The stored range is xPos scaled by 0.4 and widened by 0.4 on each side; xPos 0.5 gives
        // -0.2 to 0.6. checkBoostCollision measures from the pad child's position instead.
        boostStartX = xPos*0.4f -0.4f;
        boostEndx = xPos * 0.4f + 0.4f;
        BoostGameObject.SetActive(true);
        BoostGameObject.transform.localPosition = new Vector3(xPos, 0f, 0f);
        boost = true;
    }


    public void StartDanger()
    {
        DangerGameObject.SetActive(true);
        // The shape module is a handle into the particle system, so setting its scale here resizes
        // the emitter to the block's width.
        var shape = DangerGameObject.transform.GetChild(0).GetComponent<ParticleSystem>().shape;
        shape.scale = new Vector3(this.GetComponent<SpriteRenderer>().size.x,1f,0f);
    }
}
