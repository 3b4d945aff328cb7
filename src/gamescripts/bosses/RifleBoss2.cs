/*
 * A slower, higher-health variant of the rifle boss bound to the final boss manager's second
 * health bar. It inherits the shooting, reload and spray logic and overrides the stat multipliers,
 * the per-state tuning, the spin attack and damage handling. Hits update the second health bar. On
 * death it awards force and essence, disables its colliders and cancels pending invokes, and the
 * object is removed after 0.8 s.
 */
using UnityEngine;

public class RifleBoss2 : RifleBoss
{
    protected override void setIndValues()
    {
        indFireRate = 8f;
        indSight = 25f;
        indSpeed = 0.7f;
        indHealth = 75;
        indSpread = 1f;
        indBulletSpeed = 0.8f;
        weaponName = "rifle";

        actionChangeLimits[0] = 2.5f;
        actionChangeLimits[1] = 4.0f;

        // Reads the maximum from the second health bar, so it must be set up before this runs.
        maxHealth = (int)FinalbossManager.FinInstance.bossHealth2.maxValue;
    }

    protected override void changeAction(string newState)
    {
        state = newState;
        if (newState == "SHOOT")
        {
            indSpeed = 0.5f;
            indSpread = 1f;
            indBulletSpeed = 0.8f;
        }
        else if (newState == "RELOAD")
        {
            indSpeed = 1.5f;
        }
        else if (newState == "SPRAY")
        {
            indSpeed = 0f;
            indBulletSpeed = 0.5f;
        }
        else if (newState == "SPIN")
        {
            indSpeed = 0f;
            indSpread = 0f;
            indBulletSpeed = 0.4f;
        }
    }

    protected override void spinAction(RaycastHit2D sight)
    {
        if (numSpins == maxSpins)
        {
            numSpins = 0;
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }
        if (Time.time > nextSpinShoot)
        {
            // Unlike the parent, this fires before the wrap check. Each completed turn adds a 0.5
            // s pause before the next spin shot.
            spinAngle += 22f;
            changeFaceDir(spinAngle-270f);
            shoot();

            nextSpinShoot = Time.time + 1 / (spinShootRate * levelInfo.getEnemyFireRate());
            if (spinAngle > 360f)
            {
                spinAngle -= 360f;
                numSpins++;
                nextSpinShoot += 0.5f;
            }
        }
    }
    public override void getHit(int amount = 1, bool byPlayer = true)
    {
        // ignore dead bodies
        if (health <= 0) { return; }
        health -= amount;

        // Amounts of zero or less still change health but trigger none of the bar, sound or death
        // reactions below.
        if (amount > 0)
        {
            FinalbossManager.FinInstance.setEnemyHealth2(health);

            if (byPlayer)
            {
                // A player hit recomputes the path toward playerPos immediately, restarts the walk
                // at node 0 and delays the next scheduled path update by one interval.
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }

            if (health <= 0)
            {
                dying = true;
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                levelInfo.restoreForce(100f);
                PlayerStats.Instance.PlayerEssence += 100;
                // Disabling every circle and box collider stops further hits and contacts while
                // the body lingers for the dying animation.
                foreach (CircleCollider2D circleCollider2D in GetComponents<CircleCollider2D>())
                {
                    circleCollider2D.enabled = false;
                }
                foreach (BoxCollider2D boxCollider2D in GetComponents<BoxCollider2D>())
                {
                    boxCollider2D.enabled = false;
                }
                // Cancels any pending Invoke calls on this component so nothing scheduled runs
                // during the 0.8 s before Destroy.
                CancelInvoke();
                Destroy(gameObject, 0.8f);
                animator.Play("st_dying");
            }
            else
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
            }
        }
    }
}
