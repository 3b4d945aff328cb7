/*
 * A shotgun enemy with a low fire rate and a short sight multiplier. It replaces the base single
 * shot with a five-pellet fan, and each volley shows one muzzle effect and one weapon animation.
 */
using UnityEngine;

public class ShotgunTrooper : Enemy
{
    protected override void setIndValues()
    {
        indFireRate = 0.6f;
        indSight = 0.8f;
        indSpeed = 1f;
        indHealth = 6;
        indBulletSpeed = 1f;
        weaponName = "shotgun";
    }

    protected override void shoot()
    {
        // The offsets -40, -20, 0, 20 and 40 degrees around the aim rotation give five pellets
        // spread across 80°. The laser sound plays once per pellet.
        for (int i = -40; i <= 40; i += 20) {
            Quaternion tiltedAngle = new Quaternion();
            tiltedAngle.eulerAngles = aimObject.eulerAngles + new Vector3(0, 0, i);

            bulletPool.spawnFromPool("EnemyShotgunBullet", aimObject.position,
                levelInfo.getEnemyBulletSpeed() * indBulletSpeed, tiltedAngle);
            SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
        }
        // The muzzle effect is rotated 90°, nudged to sit at the barrel and removed after 0.15 s.
        GameObject blasterEffectInstance = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        blasterEffectInstance.transform.Rotate(new Vector3(0f, 0f, 90f));
        blasterEffectInstance.transform.position += blasterEffectInstance.transform.up * -0.1f + blasterEffectInstance.transform.right* 0.2f;
        Destroy(blasterEffectInstance, 0.15f);
        blasterAnimator.Play(weaponName);
    }
}
