/*
 * A melee miniboss that alternates between ATTACK and DEFLECT. In ATTACK it swings its staff at
 * anything within 1 unit of the aim point whenever the player is in sight within 2.5 units. In
 * DEFLECT it slows down and sends projectiles near the aim point back as enemy bullets. While
 * deflecting it may randomly throw the staff, a coroutine that moves the aim object out and back
 * along a sine curve and hits whatever it passes. The state switches on nextActionChange, on
 * blocking more than five projectiles, or on a one-in-three chance when the player hits it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StaffTrooper : Miniboss
{
    /// <summary>
    /// Length of a throw in seconds. Starting a throw also sets a cooldown of this length, during
    /// which deflection is suspended.
    /// </summary>
    float staffThrowDur = 2.5f;
    /// <summary>
    /// Maximum distance the thrown staff travels from its rest position.
    /// </summary>
    float staffThrowRange = 6f;
    float nextStaffThrow;
    /// <summary>
    /// Once the count of blocked projectiles exceeds this, DEFLECT ends on the next deflectAction
    /// call.
    /// </summary>
    int maxBlockedNum = 5;
    int blockedNum;

    protected override void setIndValues()
    {
        weaponName = "staff";
        indHealth = 13;
        indSpeed = 3;
        indFireRate = 1.5f;
    }

    protected override void shoot()
    {
        // The melee hit covers radius 1 around the aim object. Objects are pushed along the
        // trooper's own velocity.
        Collider2D[] cols = Physics2D.OverlapCircleAll(aimObject.position, 1);
        foreach(Collider2D col in cols)
        {
            if(col.gameObject.tag == "Player")
            {
                col.gameObject.GetComponent<PlayerController>().getHit();
            }
            else if(col.gameObject.tag == "Object")
            {
                col.gameObject.GetComponent<Object>().getHit(1, enemy.velocity);
            }
        }
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, transform.position);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, transform.position);
    }

    protected override void changeAction(string newState)
    {
        state = newState;
        if (newState == "ATTACK")
        {
            indSpeed = 3f;
        }
        else if (newState == "DEFLECT")
        {
            indSpeed = 1f;
            // blockedNum restarts on every entry to DEFLECT.
            blockedNum = 0;
            blasterAnimator.Play("deflect");
        }
    }

    void deflectAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        // When the DEFLECT period expires, ATTACK gets a fresh random duration in the same timer.
        if (Time.time > nextActionChange)
        {
            nextActionChange = Time.time + Random.Range(actionChangeLimits[0],
                actionChangeLimits[1]);
            changeAction("ATTACK");
        }
        // There is roughly a 1/150 chance per call, and only off cooldown with the player in
        // sight. The sight ray must have hit a collider, because its game object is read here.
        if (Random.value < 1 /150f && Time.time > nextStaffThrow && sight.collider.gameObject.tag == "Player")
        {
            throwStaff(staffThrowDur);
            nextStaffThrow = Time.time + staffThrowDur;
        }

        // No deflecting during a throw, since nextStaffThrow was pushed staffThrowDur ahead when
        // the throw started.
        if (Time.time > nextStaffThrow)
        {
            Collider2D[] cols = Physics2D.OverlapCircleAll(aimObject.position, 1);
            foreach (Collider2D col in cols)
            {
                if(col.gameObject.tag == "Projectile")
                {
                    col.gameObject.GetComponent<Bomb>().spawnEffect();
                    blasterAnimator.Play("staff_deflect");
                    // The returned bullet uses the aim rotation plus a random offset of -30° to
                    // 30°.
                    float diff = (Random.value - 0.5f) * 60;
                    Quaternion tiltedAngle = new Quaternion();
                    tiltedAngle.eulerAngles = aimObject.eulerAngles + new Vector3(0, 0, diff);

                    bulletPool.spawnFromPool("EnemyBullet", aimObject.position,
                        levelInfo.getEnemyBulletSpeed(), tiltedAngle);
                    SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, transform.position);
                    SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, transform.position);
                    blockedNum++;
                    if (blockedNum > maxBlockedNum) {
                        // Setting the timer to now makes the next deflectAction call switch to
                        // ATTACK.
                        nextActionChange = Time.time;
                    }
                }
            }
        }


        move();
    }

    void attackAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);
        // Enters DEFLECT only while the player is in sight, so an expired timer alone keeps it
        // attacking.
        if (Time.time > nextActionChange && sight.collider.gameObject.tag == "Player")
        {
            nextActionChange = Time.time + Random.Range(actionChangeLimits[0],
                actionChangeLimits[1]);
            changeAction("DEFLECT");
        }

        else if (Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player" && sight.distance <= 2.5f)
        {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        move();
    }

    void throwStaff(float dur)
    {
        StartCoroutine(sineThrow(dur));
    }
    IEnumerator sineThrow(float dur)
    {
        // orig is restored after the loop so the staff ends back at its rest position.
        Vector2 orig = aimObject.localPosition;
        Vector2 throwDir = lookDir;
        // One roll covers the whole throw. If the roll is not above the player's DodgeChance,
        // every contact in this throw misses.
        float dodgeRoll = Random.value;
        // The loop runs one iteration per frame for 60*dur frames, for example 150 frames for 2.5
        // s, which equals dur seconds at 60 frames per second.
        for (int i = 0; i < 60*dur; i++)
        {
            if(throwDir.magnitude > staffThrowRange)
            {
                throwDir = throwDir.normalized * staffThrowRange;
            }
            // sin(π·i/N) rises from 0 to 1 at the halfway frame and falls back to 0, so the staff
            // flies out to throwDir and returns.
            aimObject.localPosition = orig + throwDir * Mathf.Sin(Mathf.PI * i / (60 * dur));
            // The swing animation and sound play every 25 frames. Hit checks happen every 10
            // frames.
            if (i % 25 == 0)
            {
                blasterAnimator.Play(weaponName);
                SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, aimObject.position);
                SoundManager.Instance.playSound(SoundManager.Sound.batonSwing, aimObject.position);
            }
            if (i % 10 == 0)
            {
                Collider2D[] cols = Physics2D.OverlapCircleAll(aimObject.position, 1, -1);
                foreach (Collider2D col in cols)
                {
                    if (col.gameObject.tag == "Player")
                    {
                        if (dodgeRoll > PlayerStats.Instance.DodgeChance)
                        {
                            col.gameObject.GetComponent<PlayerController>().getHit();
                        }
                    }
                    else if (col.gameObject.tag == "Object")
                    {
                        // The push follows the cosine of the same phase, so objects are pushed
                        // outward while the staff flies out and inward on its return.
                        col.gameObject.GetComponent<Object>().getHit(1, throwDir * Mathf.Cos(Mathf.PI * i / (60f * dur)) * Mathf.PI * 2f / dur);
                    }
                }
            }

            yield return null;
        }
        aimObject.localPosition = orig;
    }

    protected override void doBehaviour(RaycastHit2D sight)
    {
        if (state == "ALERT")
        {
            alertAction(sight);
        }
        else if (state == "DEFAULT" || state == "ATTACK")
        {
            attackAction(sight);

        }
        else if (state == "DEFLECT")
        {
            deflectAction(sight);
        }
    }
    public override void getHit(int amount = 1, bool byPlayer = true)
    {
        // ignore dead bodies
        if (health <= 0) { return; }
        // A player hit has a one-in-three chance of switching to DEFLECT before damage applies.
        if (byPlayer && Random.value < 0.33)
        {
            changeAction("DEFLECT");
        }
        health -= amount;

        if (amount > 0)
        {
            dying = true;
            if (byPlayer)
            {
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }

            // flipX is set when faceDir is 0.5 or less. flipBack and stopDying are invoked by name
            // after 0.5 s and 0.2 s.
            if (faceDir <= 0.5)
            {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }
            if (health <= 0)
            {
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                levelInfo.restoreForce(20f);
                PlayerStats.Instance.PlayerEssence += 20;
                // The parent object must carry a BattleGround, which is told to drop this enemy.
                transform.parent.GetComponent<BattleGround>().removeEnemy(this.gameObject);
                foreach (CircleCollider2D circleCollider2D in GetComponents<CircleCollider2D>())
                {
                    circleCollider2D.enabled = false;
                }
                foreach (BoxCollider2D boxCollider2D in GetComponents<BoxCollider2D>())
                {
                    boxCollider2D.enabled = false;
                }
                Destroy(gameObject, 0.8f);
            }
            else
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                Invoke("flipBack", 0.5f);
                Invoke("stopDying", 0.2f);
                animator.Play("st_hurt");

            }
        }
    }
}
