/*
 * Abstract base for enemies that patrol, become alerted on seeing the player, then chase and shoot
 * along a computed path. A string state steers the flow: "PATROL" and "ALERT" have their own
 * actions, and any other value, including "CHASE", runs chaseAction, which subclasses override.
 * Update handles the pause, the hurt freeze and immobilization, and feeds the animator.
 * FixedUpdate aims at the player, casts a sight ray and dispatches to the current state's action.
 * getHit ends a life by rewarding force and essence, and Start expects setIndValues to set
 * per-enemy multipliers and indHealth first.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Enemy : MonoBehaviour
{
    /// <summary>
    /// Per-enemy multipliers applied on top of the level-wide values from LevelInfo. For example,
    /// indFireRate 1 with a level fire rate of 0.5 gives a shot interval of 1/(1*0.5) = 2 seconds.
    /// </summary>
    protected float indFireRate = 1f;
    protected float indSight = 1f;
    protected float indSpeed = 1f;
    protected float indBulletSpeed = 1f;
    protected float indSpread = 1f;
    /// <summary>
    /// Starting health set by setIndValues. Start copies it into health only after that call.
    /// </summary>
    protected int indHealth;
    protected int health;
    protected string weaponName;
    /// <summary>
    /// Handled values are "PATROL" and "ALERT"; FixedUpdate sends every other value to chaseAction.
    /// </summary>
    protected string state;

    protected LevelInfo levelInfo;
    protected BulletPool bulletPool;
    protected Rigidbody2D enemy;
    protected Transform aimObject;
    protected Transform player;
    protected Animator animator;
    protected Animator blasterAnimator;
    [SerializeField] protected GameObject alertEffectPrefab;
    [SerializeField] protected GameObject blasterEffectPrefab;

    protected float enemySight;
    protected float nextFireTime;
    protected float angle;
    protected float faceDir;
    protected float patrolTime;
    /// <summary>
    /// Seconds spent in ALERT before alertAction switches to CHASE.
    /// </summary>
    protected float alertTime = 1f;
    protected float nextAlertTime;
    /// <summary>
    /// Infinity means no timed re-alert. dropAggro sets it five seconds ahead.
    /// </summary>
    protected float timeUntilAlert = float.PositiveInfinity;
    protected float nextMobile;
    protected float nextPathUpdate;
    /// <summary>
    /// Path recomputations per second: 2 means a new path every 0.5 seconds.
    /// </summary>
    protected float pathUpdateSpeed = 2f;
    protected Vector2 patrolDir;
    protected Vector2 playerPos;
    protected Vector2 lookDir;
    protected bool mobile = true;
    protected bool dying;

    /// <summary>
    /// The last ten measured speeds, newest at index 0. A value of -1 marks an empty slot.
    /// </summary>
    protected float[] speedHistory = new float[10];
    /// <summary>
    /// Waypoints from Pathfinding. currNode is the index of the waypoint being walked to.
    /// </summary>
    protected List<Vector2> path;
    protected int currNode;
    private Vector2 lastPos;

    /// <summary>
    /// Must set indHealth and the other ind values before Start copies health.
    /// </summary>
    protected abstract void setIndValues();

    protected void Start()
    {
        // Without this, the sight ray cast from the enemy's own position would report the enemy's
        // own collider as its first hit.
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;
        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        // Requires a child named "FireObject" holding a "Weapon" child. Otherwise the later Find
        // or GetComponent calls throw.
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;

        enemySight = levelInfo.getEnemySight();

        setIndValues();
        health = indHealth;

        animator = GetComponent<Animator>();
        faceDir = 3;
        // An angle of 90 is above 30, so this overwrites faceDir with 0.5. It also puts the aim
        // object at z -1 with its x scale mirrored.
        changeFaceDir(90);
        patrolDir = new Vector2(0,0);

        state = "PATROL";
        blasterAnimator = aimObject.Find("Weapon").GetComponent<Animator>();

        // Empty slots count as "not stuck" in move, so ten real samples are needed before stuck
        // can trigger.
        for(int i = 0;i<speedHistory.Length;i++){
            speedHistory[i] = -1;
        }
    }

    protected void Update()
    {
        // While paused or frozen by a hit, the animator parameters keep their last values.
        if(levelInfo.getPaused() || dying)
        {
            return;
        }
        if(!mobile){
            // When immobilization ends, the route is replanned from the current position to the
            // last seen player position and restarts at the first waypoint.
            if(Time.time > nextMobile){
                mobile = true;
                nextPathUpdate = Time.time + 1/pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }else{
                animator.SetFloat("speed",0);
                return;
            }
        }
        // Only reachable after dropAggro: five seconds back in PATROL, the enemy re-alerts even
        // without sight.
        if(Time.time > timeUntilAlert && state == "PATROL")
        {
            alert();
        }

        // The x threshold is 0.5 and the y threshold is 0.1. For example, a velocity of (1,1)
        // normalizes to (0.707,0.707) and sets both moveX and moveY to 1. A zero velocity sets
        // both to 0.
        if(Mathf.Abs(enemy.velocity.normalized.x) <= 0.5){
            animator.SetFloat("moveX", 0);
        }else if(enemy.velocity.normalized.x > 0){
            animator.SetFloat("moveX",1);
        }else if(enemy.velocity.normalized.x < 0){
            animator.SetFloat("moveX",-1);
        }
        if(Mathf.Abs(enemy.velocity.normalized.y) <= 0.1){
            animator.SetFloat("moveY", 0);
        }else if(enemy.velocity.normalized.y > 0){
            animator.SetFloat("moveY",1);
        }else if(enemy.velocity.normalized.y < 0){
            animator.SetFloat("moveY",-1);
        }
        animator.SetFloat("faceDir", faceDir);
        animator.SetFloat("speed", Mathf.Abs(enemy.velocity.magnitude));
    }

    protected void FixedUpdate()
    {
        // Immobile enemies skip every state action, so nothing here changes their velocity.
        if(levelInfo.getPaused() || dying || !mobile)
        {
            return;
        }
        //look direction calculations
        playerPos = player.position;
        lookDir = playerPos - enemy.position;
        // The 90 subtraction makes 0 mean facing +y. A player straight to the right gives -90, and
        // one straight below gives -180.
        angle = Mathf.Atan2(lookDir.y,lookDir.x) * Mathf.Rad2Deg - 90;
        // The ray has no length limit. Sight range is checked later against sight.distance.
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir);
        if(state == "PATROL")
        {
            patrolAction(sight);
        }else if(state == "ALERT")
        {
            alertAction(sight);
        }else
        {
            chaseAction(sight);
        }
    }

    protected virtual void patrolAction(RaycastHit2D sight)
    {
        // A new direction is picked every 4 to 10 seconds. The integer Range gives -1, 0 or 1 per
        // axis, so (0,0) can occur. It stays zero after Normalize, and the slow-speed check below
        // then forces another pick on the next step.
        if(Time.time > patrolTime)
        {
            patrolTime = Time.time + Random.Range(4f, 10f);
            patrolDir = new Vector2(Random.Range(-1,2), Random.Range(-1,2));
            patrolDir.Normalize();

            angle = Mathf.Atan2(patrolDir.y,patrolDir.x) * Mathf.Rad2Deg - 90;

            changeFaceDir(angle);

            // Speed is scaled by the step time. With an enemy speed of 120 and a 1/60 s step, the
            // velocity magnitude is 2.
            enemy.velocity = new Vector2(patrolDir.x*levelInfo.getEnemySpeed(), patrolDir.y*levelInfo.getEnemySpeed())*Time.deltaTime;
        }
        // Below 20% of the expected speed, for example when blocked or given a zero direction, the
        // enemy picks a new direction on the next step. Otherwise the velocity is reapplied so
        // that collisions do not slow it for good.
        if(enemy.velocity.magnitude < levelInfo.getEnemySpeed()*0.2f*Time.deltaTime)
        {
            patrolTime = 0;
        }else
        {
            enemy.velocity = new Vector2(patrolDir.x*levelInfo.getEnemySpeed(), patrolDir.y*levelInfo.getEnemySpeed())*Time.deltaTime;
        }

        // Alerts only when the ray's first hit is the player within enemySight*indSight.
        if(sight.collider != null && (sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight*indSight))
        {
            alert();
        }
    }

    private void alert()
    {
        state = "ALERT";
        nextAlertTime = alertTime + Time.time;

        // The "!" effect is parented to the enemy so it follows it, placed one unit up, and
        // removed after a second.
        GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
        alertEffect.transform.SetParent(transform);
        alertEffect.transform.position+=new Vector3(0,1,0);
        Destroy(alertEffect, 1f);
    }

    protected virtual void alertAction(RaycastHit2D sight)
    {
        // While alerted, the enemy stands still and turns toward the player.
        changeFaceDir(angle);
        enemy.velocity = new Vector2(0,0);
        if(Time.time > nextAlertTime)
        {
            state = "CHASE";
        }
    }

    protected virtual void chaseAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);
        // Fires only when the ray's first hit is the player. Movement along the path continues
        // whether or not it fired.
        if(Time.time >= nextFireTime)
        {
            if(sight.collider != null && sight.collider.gameObject.tag == "Player"){
                shoot();
                nextFireTime = Time.time + 1/(indFireRate*levelInfo.getEnemyFireRate());
            }
        }
        move();
    }

    protected virtual void shoot()
    {
        // Level spread is clamped to 0..1, then the deviation is uniform within ±45*currSpread
        // degrees. For example, currSpread 1 gives -45 to 45.
        float currSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float deviation = (Random.value - 0.5f)*currSpread*90;
        Quaternion bulletRot = default(Quaternion);
        bulletRot.eulerAngles = aimObject.eulerAngles + new Vector3(0,0,deviation);
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed()*indBulletSpeed, bulletRot);
        GameObject effect = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        effect.transform.Rotate(new Vector3(0,0,90));
        // Places the muzzle flash slightly off the aim point after a 90 degree turn. It lasts 0.15
        // s.
        effect.transform.position+= effect.transform.up*-0.1f + effect.transform.right*0.2f;
        Destroy(effect, 0.15f);

        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    protected void move()
    {
        float speed = indSpeed * levelInfo.getEnemySpeed() * Time.deltaTime;

        //newest speed first; stuck when every sample is too slow
        for(int i = speedHistory.Length - 1; i > 0; i--)
        {
            speedHistory[i] = speedHistory[i - 1];
        }
        // A sample is the distance moved since the last call divided by the step time.
        speedHistory[0] = (enemy.position - lastPos).magnitude / Time.deltaTime;
        lastPos = enemy.position;
        bool stuck = true;
        foreach(float s in speedHistory)
        {
            if(s == -1 || s >= speed * 0.2f)
            {
                stuck = false;
            }
        }

        // Replans every 1/pathUpdateSpeed seconds, or at once when stuck. The history is cleared
        // so a fresh route is not judged stuck by old samples.
        if(Time.time > nextPathUpdate || stuck)
        {
            nextPathUpdate = Time.time + 1/pathUpdateSpeed;
            path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
            currNode = 0;
            for(int i = 0;i<speedHistory.Length;i++){
                speedHistory[i] = -1;
            }
        }

        // Skips waypoints already within 0.2 units. When none remain, the enemy stops.
        while(currNode < path.Count && (path[currNode] - enemy.position).magnitude < 0.2f)
        {
            currNode++;
        }
        if(currNode >= path.Count)
        {
            enemy.velocity = new Vector2(0,0);
            return;
        }
        enemy.velocity = (path[currNode] - enemy.position).normalized * speed;
    }

    protected virtual void changeFaceDir(float angle)
    {
        // An upward-facing angle (|angle| < 90) sets the aim object to z 1; any other angle sets z
        // -1.
        float abs = Mathf.Abs(angle);
        if(abs < 90)
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1);
        }else{
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1);
        }
        //aim object flip
        if(angle < 0 && angle > -180)
        {
            aimObject.localScale = new Vector3(1f,1f,1f);
        }else{
            aimObject.localScale = new Vector3(-1f,1f,1f);
        }
        //sprite direction
        if(angle > 30)
        {
            faceDir = 0.5f;
        }else if(Mathf.Abs(angle) <= 30)
        {
            faceDir = 1;
        }else if(angle > -90)
        {
            faceDir = 1.5f;
        }else if(angle > -150)
        {
            faceDir = 2;
        }else if(angle > -210)
        {
            faceDir = 3;
        }else
        {
            faceDir = 0;
        }

        // Rotates the aim object around the enemy by the difference, so its z rotation ends at
        // angle.
        aimObject.RotateAround(enemy.transform.position,Vector3.forward, angle - aimObject.eulerAngles.z);
    }

    public virtual void getHit(int amount = 1, bool byPlayer = true)
    {
        // Hits on an enemy at zero or less health are ignored.
        if(health <= 0)
        {
            return;
        }
        health-=amount;

        // A positive hit freezes Update and FixedUpdate through dying. Non-lethal hits clear it
        // again after 0.2 s through stopDying.
        if(amount>0)
        {
            dying = true;
            if(byPlayer)
            {
                nextPathUpdate = Time.time + 1/pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }
            // When facing left (faceDir 0.5 or 0), the sprite is mirrored for the hurt pose.
            // flipBack undoes this.
            if(faceDir <= 0.5)
            {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }
            if(health <= 0 )
            {
                // Cancels pending stopDying and flipBack calls so dying stays true until the
                // object is destroyed.
                CancelInvoke();
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                // Each kill restores 10 force and grants 5 essence.
                levelInfo.restoreForce(10f);
                PlayerStats.Instance.PlayerEssence+=5;
                // Expects a parent transform. A BattleGround parent is told the enemy is gone.
                if(transform.parent.GetComponent<BattleGround>() != null)
                {
                    transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);
                }
                // Disables the colliders so the corpse neither blocks nor takes hits during the
                // 0.8 s before it is destroyed.
                foreach(CircleCollider2D c in GetComponents<CircleCollider2D>())
                {
                    c.enabled = false;
                }
                foreach(BoxCollider2D b in GetComponents<BoxCollider2D>())
                {
                    b.enabled = false;
                }
                Destroy(gameObject, 0.8f);
            }else
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                Invoke("flipBack", 0.5f);
                Invoke("stopDying", 0.2f);
                animator.Play("st_hurt");
            }
        }
    }

    public virtual void knockback(Vector2 force)
    {
        // The velocity lasts until a state action or move sets it again.
        enemy.velocity = force;
    }

    public void immobilize(float time)
    {
        mobile = false;
        // Update resumes movement and replans the path once Time.time passes nextMobile.
        nextMobile = Time.time + time;
    }

    public virtual void dropAggro()
    {
        state = "PATROL";
        // The enemy re-alerts by itself after five seconds, even without seeing the player.
        timeUntilAlert = Time.time + 5f;
    }

    protected void flipBack()
    {
        enemy.GetComponent<SpriteRenderer>().flipX = false;
    }

    protected void stopDying()
    {
        dying = false;
    }
}
