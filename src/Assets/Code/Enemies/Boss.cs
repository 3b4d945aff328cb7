/*
 * Base class for bosses. Start sets up the references and puts the boss in ALERT, Update drives
 * the animator, and FixedUpdate casts a ray at the player and passes it to doBehaviour. Both loops
 * halt while the game is paused or the boss is dying, and nothing acts until BossManager reports
 * started. ALERT holds the boss still, facing the player, until nextAlertTime and then switches to
 * DEFAULT, which shoots and moves. getHit sends health to BossManager and runs the death sequence.
 */
using UnityEngine;

public abstract class Boss : Enemy
{

    protected float nextActionChange;
    protected float[] actionChangeLimits = {10f, 15f};

    protected override void setIndValues()
    {
    }
    private void Start()
    {
        // This is a global setting: rays that start inside a collider ignore it, so the sight ray
        // cast from the boss's own centre does not report the boss itself.
        Physics2D.queriesStartInColliders = false;
        bulletPool = BulletPool.Instance;
        levelInfo = LevelInfo.Instance;
        enemy = GetComponent<Rigidbody2D>();
        aimObject = enemy.transform.Find("FireObject");
        player = GameObject.FindGameObjectWithTag("Player").transform;

        enemySight = levelInfo.getEnemySight();
        
        setIndValues();
        
        animator = GetComponent<Animator>();
        faceDir = 3;
        changeFaceDir(90);
        patrolDir = new Vector2(0,0);

        state = "ALERT";
        blasterAnimator = aimObject.Find("Weapon").GetComponent<Animator>();

        for(int i = 0;i<speedHistory.Length;i++){
            speedHistory[i] = -1;
        }
    }
    protected abstract void changeAction(string newState);
    protected virtual void defaultAction(RaycastHit2D sight)
    {
        if(Time.time >= nextFireTime)
        {
            if(sight.collider.gameObject.tag == "Player"){
                shoot();
                nextFireTime = Time.time + 1/(indFireRate * levelInfo.getEnemyFireRate());
            }
        }
        move();
    }

    protected override void alertAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);
        enemy.velocity = new Vector2(0,0);
        if(Time.time > nextAlertTime)
        {
            state = "DEFAULT";
        }
    }
    private void Update()
    {
        if(levelInfo.getPaused() || dying)
        {
            return;
        }
        if(!mobile){
            // When the immobile period ends, a fresh path to the last known player position is
            // computed before the boss moves.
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
		if(!BossManager.Instance.started){
			return;
		}
        if(Time.time > timeUntilAlert && state == "PATROL")
		{
			state = "ALERT";
			nextAlertTime = alertTime + Time.time;
			
			GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
			alertEffect.transform.SetParent(transform);
			alertEffect.transform.position+=new Vector3(0,1,0);
            Destroy(alertEffect, 1f);
		}

        // X uses a 0.5 dead zone and Y uses 0.1, so a normalized velocity of (0.4, 0.92) gives
        // moveX 0 and moveY 1, while (0.6, 0.8) sets both to 1.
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
    private void FixedUpdate()
    {
        if(levelInfo.getPaused() || dying || !mobile)
        {
            return;
        }
		if(!BossManager.Instance.started){
			return;
		}
        //look direction calculations
        playerPos = player.position;
        lookDir = playerPos - enemy.position;
        // Subtracting 90 makes straight up 0 degrees: a player directly to the right gives a
        // lookDir of (1,0) and an angle of -90.
        angle = Mathf.Atan2(lookDir.y,lookDir.x) * Mathf.Rad2Deg - 90;
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir);
        doBehaviour(sight);
    }
	protected virtual void doBehaviour(RaycastHit2D sight)
	{
		// States other than ALERT and DEFAULT do nothing here.
		if(state  == "ALERT"){
            alertAction(sight);
            return;
        }
        if(state == "DEFAULT"){
            defaultAction(sight);
        }
	}
    /// <summary>
    /// Losing aggro puts the boss back into a 2 second ALERT hold.
    /// </summary>
    public override void dropAggro()
    {
        state = "ALERT";
        nextAlertTime = Time.time + 2;
    }
    public  void setHealth(int newHealth){
		health = newHealth;
	}
    /// <summary>
    /// Left empty, so hits never push a boss.
    /// </summary>
    public override void knockback(Vector2 force){

    }
	public override void getHit(int amount = 1, bool byPlayer = true)
    {
        // Keeps the death sequence from running a second time on a boss that is already dead.
        if(health <= 0)
        {
            return;
        }
        health-=amount;

        // Only positive amounts update the health display, recompute the path, play sounds or kill
        // the boss.
        if(amount>0)
        {
			BossManager.Instance.setEnemyHealth(health);
			if(byPlayer)
			{
				nextPathUpdate = Time.time + 1/pathUpdateSpeed;
				path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
				currNode = 0;
			}
	        if(health <= 0 )
	        {
	            dying = true;
	            SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
	            levelInfo.restoreForce(100f);
				
	            PlayerStats.Instance.PlayerEssence+=100;
	            // Disabling the colliders and stopping invokes, coroutines and enemy bullets ends
	            // the fight at once, while the object stays for 0.8 s as st_dying plays.
	            foreach(CircleCollider2D c in GetComponents<CircleCollider2D>())
	            {
	                c.enabled = false;
	            }
	            foreach(BoxCollider2D b in GetComponents<BoxCollider2D>())
	            {
	                b.enabled = false;
	            }

	            CancelInvoke();
	            StopAllCoroutines();
	            BulletPool.Instance.despawnAll("EnemyBullet");
				Destroy(gameObject, 0.8f);
	            animator.Play("st_dying");
	        }else
	        {
	            SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
	        }
        }
    }
}
