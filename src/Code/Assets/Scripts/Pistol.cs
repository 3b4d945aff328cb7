/*
 * Pistol's special ability fires one explosive projectile along the fire point's facing at 60% of
 * the level bullet speed, with a brief offset muzzle flash, the firing animation and a laser
 * sound; Abilities triggers it and runs its cooldown.
 */
using UnityEngine;

public class Pistol : Weapon
{
    public GameObject explBullet;
    public override void uniqueAbility()
    {
        Rigidbody2D expl = Instantiate(explBullet, firePoint.position, firePoint.rotation).GetComponent<Rigidbody2D>();
        expl.velocity = expl.transform.up * LevelInfo.Instance.getBulletSpeed() * .6f;
        GameObject blasterEffect = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
        blasterEffect.transform.Rotate(new Vector3(0, 0, 90));
        blasterEffect.transform.position += blasterEffect.transform.up * -0.1f + blasterEffect.transform.right * 0.1f;
        Destroy(blasterEffect, 0.15f);
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.laser, transform.position);
    }
}
