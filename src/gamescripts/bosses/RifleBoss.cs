/*
 * A boss that cycles through aimed shooting, reloading, a sinusoidal spray burst and a full-circle
 * spin shot, choosing among them by timers and random rolls. doBehaviour recomputes the reload
 * pause from remaining health and dispatches on the state string. Each action sets
 * nextActionChange and calls changeAction, which also retunes the speed, spread and bullet-speed
 * multipliers. sprayAction and the doSpray coroutine share the spraying flag and nextFireTime, so
 * only one burst runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RifleBoss : Boss
{
    /// <summary>
    /// Taken from the boss health bar's maximum. It is the denominator of the health fraction that
    /// scales reloadTime.
    /// </summary>
    protected int maxHealth;
    [SerializeField] protected float reloadTime;
    /// <summary>
    /// Bursts left in the current SPRAY state. It is rolled on entry and counted down once per
    /// burst.
    /// </summary>
    int numSprays;
    [SerializeField] int maxSprays;
    /// <summary>
    /// True while doSpray runs. sprayAction returns early until the coroutine clears it.
    /// </summary>
    bool spraying;
    float nextSprayTime;
    [SerializeField] float sprayReloadTime;
    [SerializeField] float sprayShootRate;
    [SerializeField] int sprayBullets;
    [SerializeField] protected float spinShootRate;
    protected float nextSpinShoot;
    /// <summary>
    /// Accumulated spin aim in degrees, wrapped when it passes 360. Each wrap counts one full turn
    /// in numSpins.
    /// </summary>
    protected float spinAngle;
    protected int numSpins;
    [SerializeField] protected int maxSpins;


    protected override void setIndValues()
    {
        indFireRate = 10f;
        indSight = 25f;
        indSpeed = 1f;
        indHealth = 50;
        indSpread = 1f;
        indBulletSpeed = 1f;
        weaponName = "rifle";

        // Lower and upper bounds in seconds for the random SHOOT duration chosen in reloadAction.
        actionChangeLimits[0] = 2.5f;
        actionChangeLimits[1] = 6.0f;

        maxHealth = (int)BossManager.Instance.bossHealth.maxValue;
    }

    protected override void changeAction(string newState)
    {
        state = newState;
        if (newState == "SHOOT")
        {
            indSpeed = 0.7f;
            indSpread = 1f;
            indBulletSpeed = 1f;
        }
        else if (newState == "RELOAD")
        {
            indSpeed = 2f;
        }
        else if (newState == "SPRAY")
        {
            indSpeed = 0f;
            indBulletSpeed = 0.8f;
        }
        else if (newState == "SPIN")
        {
            indSpeed = 0f;
            indSpread = 0f;
            indBulletSpeed = 0.6f;
        }
    }

    protected override void doBehaviour(RaycastHit2D sight)
    {
        // The reload pause shrinks as health drops: 1 s at full health, 0.65 s at half, and close
        // to 0.3 s near death.
        reloadTime = Mathf.Lerp(0.3f, 1f, (1f*health)/maxHealth);
        if (state == "ALERT")
        {
            alertAction(sight);
        }
        else if (state == "DEFAULT" || state == "SHOOT")
        {
            shootAction(sight);
        }
        else if (state == "RELOAD")
        {
            reloadAction(sight);
        }
        else if (state == "SPRAY")
        {
            sprayAction(sight);
        }
        else if (state == "SPIN")
        {
            spinAction(sight);
        }
    }

    void reloadAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);
        if (Time.time > nextActionChange)
        {
            // Above 0.75 (25%) it sprays 1 to maxSprays bursts, from 0.4 to 0.75 (35%) it shoots
            // for a random duration, and otherwise (40%) it spins. SPRAY and SPIN end by counts,
            // not by this timer. The +1 is needed because the int Range excludes its top.
            float rand = Random.value;
            if (rand > 0.75f)
            {
                changeAction("SPRAY");
                numSprays = Random.Range(1, maxSprays + 1);
            }
            else if (rand > 0.4f)
            {
                changeAction("SHOOT");
                nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);
            }
            else
            {
                changeAction("SPIN");
            }
        }
        move();
    }

    void shootAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);
        if (Time.time > nextActionChange)
        {
            // When the SHOOT duration expires, the reload pause goes into the same
            // nextActionChange timer that reloadAction checks.
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }
        else if (Time.time >= nextFireTime)
        {
            shoot();
            // The interval is the inverse of the combined rate. For example, indFireRate 10 with a
            // level multiplier of 1 fires every 0.1 s.
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }
        
        move();
    }

    void sprayAction(RaycastHit2D sight)
    {
        if (spraying) { return; }
        // nextSprayTime leaves a sprayReloadTime gap between bursts.
        if (Time.time < nextSprayTime) { return; }
        if (numSprays == 0)
        {
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }
        else
        {
            spraying = true;
            numSprays--;

            // angle is captured at the start of the burst, so the whole sweep swings around one
            // fixed direction.
            StartCoroutine(doSpray(sight, angle));
        }
        move();
    }

    IEnumerator doSpray(RaycastHit2D sight, float origAngle)
    {
        int shotBullets = 0;
        while (shotBullets < sprayBullets)
        {
            // The loop yields once per frame and fires only when the fire timer has elapsed, so it
            // fires at most one bullet per frame.
            if (Time.time >= nextFireTime)
            {
                sineShoot(shotBullets, origAngle);
                shotBullets++;
                nextFireTime = Time.time + 1 / (sprayShootRate * levelInfo.getEnemyFireRate());
            }

            yield return null;
        }

        nextSprayTime = Time.time + sprayReloadTime;
        spraying = false;
        indSpread = 1f;
    }

    void sineShoot(int num, float origAngle)
    {
        // The offset is sin(num) in radians times num/sprayBullets times 45°, so the swing grows
        // along the burst up to ±45°. With sprayBullets 10, shot 1 gives about 3.8° and shot 5
        // about -21.6°.
        float angleShift = Mathf.Sin(num) * num / sprayBullets * 45f;
        changeFaceDir(origAngle + angleShift);

        Quaternion tiltedAngle = new Quaternion();
        // The bullet copies the aim object's rotation after changeFaceDir has turned it.
        tiltedAngle.eulerAngles = aimObject.eulerAngles;

        bulletPool.spawnFromPool("EnemyBullet", aimObject.position,
        levelInfo.getEnemyBulletSpeed() * indBulletSpeed, tiltedAngle);
        GameObject blasterEffectInstance = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        blasterEffectInstance.transform.Rotate(new Vector3(0f, 0f, 90f));
        blasterEffectInstance.transform.position += blasterEffectInstance.transform.up * -0.1f + blasterEffectInstance.transform.right* 0.2f;
        Destroy(blasterEffectInstance, 0.15f);
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    protected virtual void spinAction(RaycastHit2D sight)
    {
        // After maxSpins full turns the boss returns to RELOAD, and numSpins resets so the next
        // SPIN starts counting from zero.
        if (numSpins == maxSpins)
        {
            numSpins = 0;
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }
        if (Time.time > nextSpinShoot)
        {
            // Steps of 22°. Passing 360 wraps the angle and counts a turn: for example, 352 + 22 =
            // 374 becomes 14.
            spinAngle += 22f;
            if (spinAngle > 360f)
            {
                spinAngle -= 360f;
                numSpins++;
            }
            changeFaceDir(spinAngle-270f);

            shoot();
            // The spin fire rate is scaled by the level multiplier in the same way as aimed shots.
            nextSpinShoot = Time.time + 1 / (spinShootRate * levelInfo.getEnemyFireRate());
        }
    }
}
