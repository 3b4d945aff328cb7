/*
 * Fires the weapon while Fire1 is held, limited by a fire-rate cooldown and an ammo count, and
 * refills ammo through a timed reload coroutine that starts at zero ammo or on R. swapWeapon
 * replaces the Weapon under FireObject with a new instance, stores the prefab in LevelInfo,
 * refills ammo and updates the UI and ability icon. Start finds the existing Weapon child, then
 * swaps to LevelInfo's current weapon.
 */
using System.Collections;
using UnityEngine;

public class Shooting : MonoBehaviour
{
    protected Weapon weapon;
    protected WeaponUI weaponUI;
    [SerializeField] protected GameObject weaponUIObject;
    protected float nextFireTime;
    protected bool reloading;
    protected int ammo;
    public int maxAmmo;
    private LevelInfo levelInfo;

    // Start is called before the first frame update
    void Start()
    {
        levelInfo = LevelInfo.Instance;
        weapon = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();
        weaponUI = weaponUIObject.GetComponent<WeaponUI>();
        swapWeapon(LevelInfo.Instance.currWeapon);
    }

    // Update is called once per frame
    void Update()
    {
        if (levelInfo.getPaused())
        {
            return;
        }

        if (Time.time >= nextFireTime)
        {
            if (!reloading && ammo > 0)
            {
                if (Input.GetButton("Fire1"))
                {
                    shoot();
                    // The second shot comes 0.1 s later through Invoke and costs no ammo; a chance
                    // of 0.25 doubles about one shot in four.
                    if (Random.value < PlayerStats.Instance.DoubleShotChance)
                    {
                        Invoke("shoot", 0.1f);
                    }
                    ammo--;
                    weaponUI.updateAmmo(ammo);
                    if (ammo == 0)
                    {
                        reload();
                    }

                    // For example, a fire rate of 4 sets the next shot 0.25 s later.
                    nextFireTime = Time.time + 1f / levelInfo.getPlayerFireRate();
                }
            }
        }

        // This sits after the pause check, so R does nothing while paused.
        if (Input.GetKeyDown(KeyCode.R))
        {
            if (ammo < maxAmmo && !reloading)
            {
                reload();
            }
        }
    }

    // TutorialShooting keeps its own levelInfo, so these ask LevelInfo.Instance
    protected void shoot()
    {
        BulletPool.Instance.spawnFromPool("Bullet", weapon.firePoint.position, LevelInfo.Instance.getBulletSpeed(), weapon.firePoint.rotation);
        GameObject blasterEffect = Instantiate(weapon.blasterEffectPrefab, weapon.firePoint.position, weapon.firePoint.rotation);
        blasterEffect.transform.Rotate(new Vector3(0, 0, 90));
        blasterEffect.transform.position += blasterEffect.transform.up * -0.1f + blasterEffect.transform.right * 0.1f;
        Destroy(blasterEffect, 0.15f);
        weapon.blasterAnimator.Play(weapon.weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.laser, transform.position);
    }

    protected void reload()
    {
        reloading = true;
        StartCoroutine(reloadBar(1f / LevelInfo.Instance.playerReloadSpeed));
    }

    private IEnumerator reloadBar(float time)
    {
        weaponUI.readyReloadBar();
        // Each frame adds its share deltaTime / time to the bar, and the shares add up to about
        // one full bar. Ammo returns and reloading clears only after the loop, so firing stays
        // blocked throughout.
        for (float i = 0; i < time; i += Time.deltaTime)
        {
            weaponUI.updateReloadBar(Time.deltaTime / time, false);
            yield return null;
        }
        weaponUI.updateReloadBar(0, true);
        ammo = maxAmmo;
        weaponUI.updateAmmo(ammo);
        reloading = false;
    }

    /// <summary>
    /// Fires one shot without using ammo or checking the cooldown or pause.
    /// </summary>
    public void retaliate()
    {
        shoot();
    }

    public void swapWeapon(GameObject weaponPrefab)
    {
        GameObject newWeapon = Instantiate(weaponPrefab, weapon.transform.position, weapon.transform.rotation);
        newWeapon.transform.SetParent(transform.Find("FireObject"));
        newWeapon.transform.localScale = weapon.transform.localScale;
        Destroy(weapon.gameObject);
        weapon = newWeapon.GetComponent<Weapon>();
        LevelInfo.Instance.currWeapon = weaponPrefab;
        ammo = maxAmmo;
        weaponUI.updateSprite(weapon.weaponSprite);
        GetComponent<Abilities>().updateWeaponAbility(weapon.abilitySprite);
    }
}
