/*
 * Miniboss with two blasters that switches between two states. In ATTACK it fires both guns,
 * sidesteps and closes in. In SPIN it dashes toward the player and sprays shots while its aim
 * rotates. doBehaviour routes each step by state, changeAction sets each state's timers, and
 * nextActionChange decides when to switch. Hits interrupt it with a hurt animation only outside
 * SPIN.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DualieTrooper : Miniboss
{
	private Animator blasterAnimator2;
	private Transform aimObject2;
	/// <summary>
	/// Shots per second during SPIN before the level fire rate is applied; at a rate of 1 this is
	/// one shot every 1/22 s, about 0.045 s.
	/// </summary>
	private float spinShootRate = 22;
	/// <summary>
	/// Delay before the first shot after returning to ATTACK.
	/// </summary>
	private float spinReloadTime = 2;
	private float spinDur = 1f;
	private float spinDashDur = 0.4f;
	private float nextSpinShoot;

	private float attackDashDur = 0.4f;
	private float spinAngle;
	
	private float nextMoveTime;
	
	
	protected override void setIndValues()
	{
		weaponName = "blaster";
		indHealth = 11;
		indSpeed = 2f;
		indFireRate = 1.2f;
		indBulletSpeed = 1.2f;
		// The first action change is due three seconds after these values are set.
		nextActionChange = Time.time + 3f;
		aimObject2 = enemy.transform.Find("FireObject 2");
		blasterAnimator2 = aimObject2.Find("Weapon").GetComponent<Animator>();
		
	}
	protected override void shoot()
    {
        float currSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float deviation = (Random.value - 0.5f)*currSpread*90;
        Quaternion bulletRot = default(Quaternion);
        bulletRot.eulerAngles = aimObject.eulerAngles + new Vector3(0,0,deviation);
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed()*indBulletSpeed, bulletRot);
        GameObject effect = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        effect.transform.Rotate(new Vector3(0,0,90));
        effect.transform.position+= effect.transform.up*-0.1f + effect.transform.right*0.2f;
        Destroy(effect, 0.15f);

        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
		
		// The second gun fires 0.12 s later, called by method name, so each shoot call produces a
		// staggered pair of shots.
		Invoke("shoot2", 0.12f);
    }
	
	private void shoot2()
    {
        float currSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float deviation = (Random.value - 0.5f)*currSpread*90;
        Quaternion bulletRot = default(Quaternion);
        bulletRot.eulerAngles = aimObject2.eulerAngles + new Vector3(0,0,deviation);
        bulletPool.spawnFromPool("EnemyBullet", aimObject2.position, levelInfo.getEnemyBulletSpeed()*indBulletSpeed, bulletRot);
        GameObject effect = Instantiate(blasterEffectPrefab, aimObject2.position, aimObject2.rotation);
        effect.transform.Rotate(new Vector3(0,0,90));
        effect.transform.position+= effect.transform.up*-0.1f + effect.transform.right*0.2f;
        Destroy(effect, 0.15f);

        blasterAnimator2.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }
	
	//two weapon offsets instead of one
	protected override void changeFaceDir(float angle){
        float abs = Mathf.Abs(angle);
        // Within 90 degrees of straight up, both weapons move to z 1; otherwise they move to z -1,
        // which changes their depth relative to the body.
        if(abs < 90)
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1);
			aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, 1);
        }else{
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1);
			aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, -1);
        }
        //aim object flip
        if(angle < 0 && angle > -180)
        {
            // Angles in (-180, 0), the right-hand half, keep normal scale; all other angles mirror
            // both weapons horizontally.
            aimObject.localScale = new Vector3(1f,1f,1f);
			aimObject2.localScale = new Vector3(1f,1f,1f);
        }else{
            aimObject.localScale = new Vector3(-1f,1f,1f);
			aimObject2.localScale = new Vector3(-1f,1f,1f);
        }
        //sprite direction
        if(angle > 30)
        {
            // Angles here run from just above -270 to 90. For example, -120 falls in (-150, -90]
            // and gives faceDir 2, and any angle at or below -210 gives 0.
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

        // Rotating by the difference from the current z sets each weapon's absolute rotation to
        // angle around the body centre.
        aimObject.RotateAround(enemy.transform.position,Vector3.forward, angle - aimObject.eulerAngles.z);
		aimObject2.RotateAround(enemy.transform.position,Vector3.forward, angle - aimObject2.eulerAngles.z);
    }
	
	protected override void changeAction(string newState)
	{
		state = newState;
		if(newState == "SPIN")
		{
			// The dash heads within 45 degrees either side of the current facing, and the first
			// spin shot waits for half the dash.
			float roll = (Random.value-0.5f)*90f;
			dash(roll, spinDashDur);
			nextSpinShoot = Time.time + spinDashDur/2f;
		}else if(newState == "ATTACK")
		{
			nextFireTime = Time.time + spinReloadTime;
		}
	}
	
	private void spinAction(RaycastHit2D sight)
	{
		//dismount from spin to attack
		if(Time.time > nextActionChange){
			nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);
			changeAction("ATTACK");
		}
		
		if(Time.time > nextSpinShoot)
		{
			// Each shot turns the aim 50 degrees and wraps past 360, so 350 becomes 40;
			// subtracting 270 puts the value in the same range as the sight angle.
			spinAngle = spinAngle + 50;
			if(spinAngle > 360){
				spinAngle = spinAngle - 360;
			}
			changeFaceDir(spinAngle - 270);
			shoot();
			
			nextSpinShoot = Time.time + 1/(spinShootRate*levelInfo.getEnemyFireRate());
		}
	}
	
	private void attackAction(RaycastHit2D sight)
	{
		changeFaceDir(angle);
        if(Time.time > nextActionChange && sight.collider.gameObject.tag == "Player")
        {
			// SPIN lasts its dash time plus its spin time, 1.4 s, before spinAction returns to
			// ATTACK with the next change 10 to 15 s away.
			nextActionChange = Time.time + spinDur + spinDashDur;
			changeAction("SPIN");
        }
		else if(Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player")
        {
            shoot();
            nextFireTime = Time.time + 1/(indFireRate*levelInfo.getEnemyFireRate());
        }
		// Gives a small chance on each call, only while the player is visible and no dash is in
		// progress, to sidestep 90 degrees left or right of the facing direction.
		if(Random.value < 0.0291666666f && Time.time > nextMoveTime && sight.collider.gameObject.tag =="Player")
		{
			if(Random.value < 0.5)
			{
				dash(90f,attackDashDur);
			}else
			{
				dash(-90f, attackDashDur);
			}
			nextMoveTime = Time.time + attackDashDur;
		}
		if(Time.time > nextMoveTime){
       		move();
		}
	}
	
	private void dash(float dashAngle, float dashDur)
	{
		// Adding 90 converts the facing angle, where 0 is up, into the standard angle used by Cos
		// and Sin, so a dashAngle of 0 points straight along the facing.
		StartCoroutine(dashing(angle + dashAngle + 90, dashDur));
	}
	
	private IEnumerator dashing(float dashDir, float dashDur)
	{
		float speed = 0.06f*levelInfo.getEnemySpeed();
		Vector2 startPos = enemy.position;
		// The distance is dashDur times speed: 0.4 s at a level speed of 10 covers 0.4*0.06*10 =
		// 0.24 units.
		Vector2 endDash = startPos + new Vector2(Mathf.Cos(dashDir*Mathf.Deg2Rad), Mathf.Sin(dashDir*Mathf.Deg2Rad))*dashDur*speed;
		for(float i = 0; i < dashDur; i+=Time.deltaTime)
		{
			enemy.MovePosition(Vector2.Lerp(startPos, endDash, i/dashDur));
			yield return null;
		}
		enemy.MovePosition(endDash);
	}
	
	protected override void doBehaviour(RaycastHit2D sight)
	{
		if(state == "ALERT")
		{
			alertAction(sight);
			return;
		}
		if(state == "DEFAULT" || state == "ATTACK")
		{
			attackAction(sight);
			return;
		}else if(state == "SPIN")
		{
			spinAction(sight);
		}
	}
	public override void getHit(int amount = 1, bool byPlayer = true)
    {
        if(health <= 0)
        {
            return;
        }
        health-=amount;

        if(amount>0)
        {
			// Outside SPIN, a hit sets dying and plays the hurt animation, followed by timed
			// stopDying and flipBack calls; during SPIN the miniboss takes damage without
			// interruption.
			if(state != "SPIN")
			{
				dying = true;
			}
			if(byPlayer)
			{
				nextPathUpdate = Time.time + 1/pathUpdateSpeed;
				path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
				currNode = 0;
			}
			// A faceDir of 0 or 0.5 flips the sprite horizontally.
			if(faceDir <= 0.5)
			{
				enemy.GetComponent<SpriteRenderer>().flipX = true;
			}
	        if(health <= 0 )
	        {
				dying = true;
	            animator.Play("st_dying");
	            SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
	            levelInfo.restoreForce(20f);
	            PlayerStats.Instance.PlayerEssence+=20;
	            // Removes itself from the parent's BattleGround, so the parent must carry that
	            // component.
	            transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);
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
				if(state != "SPIN")
				{
					Invoke("flipBack", 0.5f);
					Invoke("stopDying", 0.2f);
					animator.Play("st_hurt");
				}
	        }
        }
    }
}
