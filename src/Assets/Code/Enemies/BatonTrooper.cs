/*
 * Melee enemy. Its attack damages everything tagged Player or Object within 0.5 units of the
 * weapon point, it wanders in random directions while patrolling, and once it has seen the player
 * it chases and swings at close range.
 */
using UnityEngine;

public class BatonTrooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 1f;
        indSight = 1.5f;
        indSpeed = 2.5f;
        indHealth = 8;
        weaponName = "baton";
    }
    protected override void shoot()
    {
		// A layer mask of -1 checks every layer.
		Collider2D[] hits = Physics2D.OverlapCircleAll(aimObject.position, 0.5f, -1);
		foreach(Collider2D h in hits){
			if(h.gameObject.tag == "Player"){
				h.gameObject.GetComponent<PlayerController>().getHit();
			}else if(h.gameObject.tag == "Object"){
				h.gameObject.GetComponent<Object>().getHit(1, enemy.velocity);
			}
		}
		blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, transform.position);
    }
     protected override void patrolAction(RaycastHit2D sight)
    {
        if(Time.time > patrolTime)
        {
            patrolTime = Time.time + Random.Range(4f, 10f);
            // The integer Range(-1,2) yields -1, 0 or 1 on each axis, which gives one of eight
            // directions or (0,0); a zero direction produces near-zero velocity, and the check
            // below then forces a new pick.
            patrolDir = new Vector2(Random.Range(-1,2), Random.Range(-1,2));
            patrolDir.Normalize();

            angle = Mathf.Atan2(patrolDir.y,patrolDir.x) * Mathf.Rad2Deg - 90;

            changeFaceDir(angle);

            enemy.velocity = new Vector2(patrolDir.x*levelInfo.getEnemySpeed(), patrolDir.y*levelInfo.getEnemySpeed())*Time.deltaTime;
        }
        // A blocked or stalled trooper falls below 20% of its set speed, which resets patrolTime
        // so the next call picks a new direction.
        if(enemy.velocity.magnitude < levelInfo.getEnemySpeed()*0.2f*Time.deltaTime)
        {
           patrolTime = 0;
        }else
        {
            enemy.velocity = new Vector2(patrolDir.x*levelInfo.getEnemySpeed(), patrolDir.y*levelInfo.getEnemySpeed())*Time.deltaTime;
        }
        
		if(sight.collider != null && (sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight*indSight))
		{
			state = "ALERT";
			nextAlertTime = alertTime + Time.time;
			
			GameObject alertEffect = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
			alertEffect.transform.SetParent(transform);
			alertEffect.transform.position+=new Vector3(0,1,0);
            Destroy(alertEffect, 1f);
		}
    }
    protected override void chaseAction(RaycastHit2D sight)
    { 
        changeFaceDir(angle);
        if(Time.time >= nextFireTime)
        {
            // Swings only when the player is less than 2 units away, and the cooldown uses only
            // the level fire rate.
            if(sight.distance < 2 && sight.collider.gameObject.tag == "Player"){
                shoot();
                nextFireTime = Time.time + 1/levelInfo.getEnemyFireRate();
            }
        }
        move();
    }
}
