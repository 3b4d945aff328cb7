/*
 * Moves and animates the player from WASD or arrow keys and aims the FireObject weapon holder at
 * the mouse. Update turns input into movement and animator floats, while FixedUpdate applies it as
 * Rigidbody velocity and rotates, flips and layers the weapon toward the cursor. Other scripts
 * steer the player through immobilize, vanish, changePos and getHit. nextMobileTime and the
 * reappear coroutine time mobility and visibility. The pause and upgrade keys are read before the
 * mobility check, so they still work while the player is immobile.
 */
using System.Collections;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private float xMove;
    private float yMove;
    private Vector2 mousePos;

    protected Vector2 movement;
    public Rigidbody2D player;
    public Camera cam;
    private LevelInfo levelInfo;

    protected Animator animator;
    /// <summary>
    /// False until Time.time passes nextMobileTime; a nextMobileTime of -1 keeps it false until
    /// mobilize is called.
    /// </summary>
    private bool mobile = true;
    Transform aimObject;
    /// <summary>
    /// While true, getHit ignores damage.
    /// </summary>
    private bool vanished;
    private float nextMobileTime;
    private bool isFighting;

    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Rigidbody2D>();
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        animator = GetComponent<Animator>();
        aimObject = player.transform.Find("FireObject");
    }

    // Update is called once per frame
    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape)) 
        {
            levelInfo.pauseGame();
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            levelInfo.upgradeScreen();
        }
        // Zeroing movement while immobile makes FixedUpdate stop the body instead of continuing
        // the last input.
        if (!mobile)
        {
            if (nextMobileTime == -1f)
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }
            if (Time.time > nextMobileTime)
            {
                mobile = true;
            }
            else
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }
        }
        // -209 falls in changeFaceDir's (-210, -150] band, so the paused player faces direction 3.
        if (levelInfo.getPaused())
        {
            animator.SetFloat("speed", 0);
            changeFaceDir(-209);
            return;
        }
        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            xMove = 1;
        }
        else if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            xMove = -1;
        }
        else
        {
            xMove = 0;
        }

        if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
        {
            yMove = 1;
        }
        else if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
        {
            yMove = -1;
        }
        else
        {
            yMove = 0;
        }

        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        //movement
        movement = new Vector2(xMove, yMove);
        // A diagonal normalizes to about 0.707 per axis, which passes both thresholds; moveX needs
        // more than 0.5, while moveY reacts to any vertical input above 0.1.
        if (Mathf.Abs(movement.normalized.x) <= 0.5)
        {
            animator.SetFloat("moveX", 0);
        }
        else if (movement.normalized.x > 0)
        {
            animator.SetFloat("moveX", 1);
        }
        else if (movement.normalized.x < 0)
        {
            animator.SetFloat("moveX", -1);
        }
        if (Mathf.Abs(movement.normalized.y) <= 0.1)
        {
            animator.SetFloat("moveY", 0);
        }
        else if (movement.normalized.y > 0)
        {
            animator.SetFloat("moveY", 1);
        }
        else if (movement.normalized.y < 0)
        {
            animator.SetFloat("moveY", -1);
        }
        
        animator.SetFloat("speed", movement.magnitude);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
    }

    /// <summary>
    /// Damage is skipped while vanished or invincible; otherwise it is applied and, if unlocked,
    /// answered with a retaliation ring.
    /// </summary>
    public void getHit()
    {
        if (!vanished && !levelInfo.isInvinc)
        {
            levelInfo.takeDamage();
            if (PlayerStats.Instance.RetaliateEnabled)
            {
                retaliate();
            }
        }
    }

    /// <summary>
    /// Spawns floating dodge text under the "Canvas" object, tied to this transform and removed
    /// after 0.7 s.
    /// </summary>
    public void dodge()
    {
        GameObject dodgeText = Instantiate(LevelInfo.Instance.dodgeEffectPrefab);
        dodgeText.transform.SetParent(GameObject.Find("Canvas").transform);
        dodgeText.GetComponent<DodgeText>().setup(transform);
        Destroy(dodgeText, 0.7f);
    }

    /// <summary>
    /// Fires in 18 directions (0, 20, …, 340 degrees), turning the face and the aim object to each
    /// before Shooting fires; the aim stays at 340 until the next FixedUpdate re-aims it.
    /// </summary>
    public void retaliate()
    {
        for (int i = 0; i < 360; i = i + 20)
        {
            changeFaceDir(i);
            aimObject.RotateAround(player.transform.position, Vector3.forward, i - aimObject.eulerAngles.z);
            GetComponent<Shooting>().retaliate();
        }
    }

    public void getHealed(int amount)
    {
        levelInfo.getHealed(amount);
    }

    public Vector2 getPlayerPos()
    {
        return player.transform.position;
    }
    public void changePos(Vector2 pos)
    {
        player.transform.position = pos;
    }

    /// <summary>
    /// A later call overwrites the previous end time; for example, 1.3 at Time.time 10 makes the
    /// player mobile after 11.3.
    /// </summary>
    public void immobilize(float time)
    {
        mobile = false;
        if (time == -1f)
        {
            nextMobileTime = -1;
            return;
        }
        nextMobileTime = Time.time + time;
    }

    /// <summary>
    /// Clears both an indefinite (-1) and a timed immobilization.
    /// </summary>
    public void mobilize()
    {
        mobile = true;
        nextMobileTime = 0f;
    }

    public bool isVanished()
    {
        return vanished;
    }

    public bool getIsFighting()
    {
        return isFighting;
    }

    public void setIsFighting(bool fight)
    {
        isFighting = fight;
    }

    //vanish is required for purposes where we dont destroy the player record, only its appearance
    public void vanish(float time)
    {
        // Hiding moves the player to the "Ignore Raycast" layer, disables its circle colliders and
        // sets every sprite's alpha to 0; reappear undoes all three after the given time.
        vanished = true;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
        {
            col.enabled = false;
        }

        Color col2d = spriteRenderer.color;
        col2d.a = 0f;
        spriteRenderer.color = col2d;
        foreach (SpriteRenderer child in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color childCol2d = child.color;
            childCol2d.a = 0f;
            child.color = childCol2d;
        }
        StartCoroutine(reappear(time));
    }

    /// <summary>
    /// Always restores the "Default" layer and full alpha, whatever they were before vanish.
    /// </summary>
    IEnumerator reappear(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(true);
        gameObject.layer = LayerMask.NameToLayer("Default");

        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
        {
            col.enabled = true;
        }
        vanished = false;
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        Color col2d = spriteRenderer.color;
        col2d.a = 1f;
        spriteRenderer.color = col2d;
        foreach (SpriteRenderer child in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color childCol2d = child.color;
            childCol2d.a = 1f;
            child.color = childCol2d;
        }
    }

    public bool isMobile()
    {
        return mobile;
    }

    /// <summary>
    /// While paused, the body's velocity and aim are left unchanged.
    /// </summary>
    protected void FixedUpdate()
    {
        if (levelInfo.getPaused())
        {
            return;
        }

        // Normalizing keeps diagonal movement as fast as straight movement; the speed scales with
        // PlayerSpeed and the frame's delta time.
        movement.Normalize();
        player.velocity = new Vector2(movement.x, movement.y) * PlayerStats.Instance.PlayerSpeed * Time.deltaTime;
        if (player.velocity.magnitude > 0.5f)
        {
            SoundManager.Instance.playSound(SoundManager.Sound.step1, player.position);
        }

        Vector2 lookDir = mousePos - player.position;
        // Subtracting 90 makes a cursor straight above read 0. Right reads -90, left 90 and below
        // -180, so the range is (-270, 90].
        float anglePrev = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;

        //weapon z position change
        if (Mathf.Abs(anglePrev) < 90f)
        {
            // A cursor in the upper half gives z 1, the lower half z -1.
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1f);
        }
        else
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1f);
        } 

        //weapon upside down
        if (anglePrev < 0 && anglePrev > -180)
        {
            // Cursors on the right side, (-180, 0), keep the normal scale; the left side mirrors
            // the weapon on x.
            aimObject.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            aimObject.localScale = new Vector3(-1f, 1f, 1f);
        }

        // player facing direction definition
        changeFaceDir(anglePrev);

        //weapon direction change
        aimObject.RotateAround(player.transform.position, Vector3.forward, anglePrev - aimObject.eulerAngles.z);
    }

    /// <summary>
    /// Maps the aim angle to a facing value: above 30 → 0.5, within ±30 → 1, down to -90 → 1.5,
    /// down to -150 → 2, down to -210 → 3, lower → 0. For example, a cursor directly below (-180)
    /// gives 3.
    /// </summary>
    public void changeFaceDir(float angle)
    {
        float faceDir;
        if (angle > 30f)
        {
            faceDir =  0.5f;
        }
        else if (Mathf.Abs(angle) <= 30f)
        {
            faceDir =  1;
        }
        else if (angle > -90)
        {
            faceDir =  1.5f;
        }
        else if (angle > -150f)
        {
            faceDir = 2;
        }
        else if (angle > -210f)
        {
            faceDir =  3;
        }
        else
        {
            faceDir = 0;
        }
        animator.SetFloat("faceDir", faceDir);
    }
}
