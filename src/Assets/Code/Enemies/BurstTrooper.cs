/*
 * Trooper whose shot is a three-round burst run as a coroutine, with each round aimed and spread
 * on its own.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurstTrooper : Enemy
{
	protected override void setIndValues()
	{
		indSight = 1f;
		indHealth = 6;
		indSpeed = 1f;
		indFireRate = 0.8f;
        indSpread = 0.1f;
        indBulletSpeed = 1.2f;
        weaponName = "burst";
	}
    protected override void shoot()
    {
        // The wait comes before every round, so at a level fire rate of 1 the rounds leave 0.1,
        // 0.2 and 0.3 s after the call.
        StartCoroutine(burstFire(3, 0.1f/levelInfo.getEnemyFireRate()));
    }

    private IEnumerator burstFire(int bullets, float time)
    {
        for (int i = 0; i < bullets; i++)
        {
            yield return new WaitForSeconds(time);
            // The level spread is first clamped to 0..1; with a level spread of 1 and an indSpread
            // of 0.1, the deviation ranges over about ±4.5 degrees.
            float currSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
            float deviation = (Random.value - 0.5f)*currSpread*90;
            Quaternion bulletRot = default(Quaternion);
            // Aim is read for each round, so a burst follows the trooper's current aim.
            bulletRot.eulerAngles = aimObject.eulerAngles + new Vector3(0,0,deviation);
            bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed()*indBulletSpeed, bulletRot);
            GameObject effect = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
            effect.transform.Rotate(new Vector3(0,0,90));
            effect.transform.position+= effect.transform.up*-0.1f + effect.transform.right*0.2f;
            Destroy(effect, 0.15f);

            blasterAnimator.Play(weaponName);
            SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
        }
    }
}
