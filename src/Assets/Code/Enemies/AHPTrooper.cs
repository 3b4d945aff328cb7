/*
 * Enemy type with slow fire and no spread; it shoots whenever its sight ray hits the player and
 * keeps advancing until the player is seen within indSight times the level sight range.
 */
using UnityEngine;

public class AHPTrooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 0.4f;
        indSight = 1.5f;
        indSpeed = 0.8f;
        indHealth = 5;
        indBulletSpeed = 2;
        indSpread = 0f;
        weaponName = "AHP";
    }
    protected override void chaseAction(RaycastHit2D sight)
    { 
        changeFaceDir(angle);
        if(Time.time >= nextFireTime)
        {
            if(sight.collider.gameObject.tag == "Player"){
                shoot();
                // At a level fire rate of 1, the gap between shots is 1/(0.4*1) = 2.5 s.
                nextFireTime = Time.time + 1/(indFireRate*levelInfo.getEnemyFireRate());
            }
        }
        if(sight.collider.gameObject.tag != "Player" || (sight.collider.gameObject.tag == "Player" && sight.distance > indSight*enemySight)){
            move();
        }
    }
}
