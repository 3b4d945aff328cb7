/*
 * Tutorial version of Shooting. It fires and reloads only while TutorialManager reports that the
 * player is mobile and allowed to shoot, and keeps the weapon hidden until the manager calls
 * allowShooting.
 */
using UnityEngine;

public class TutorialShooting : Shooting
{
    private LevelInfo levelInfo;

    // Start is called before the first frame update
    void Start()
    {
        levelInfo = LevelInfo.Instance;
        // The weapon is the first child of FireObject.
        weapon = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();
        weaponUI = weaponUIObject.GetComponent<WeaponUI>();
        swapWeapon(LevelInfo.Instance.currWeapon);
        // Hidden until TutorialManager's phase 6 calls allowShooting.
        weapon.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (!TutorialManager.TutInstance.isPlayerMobile() || !TutorialManager.TutInstance.canPlayerShoot())
        {
            return;
        }

        if (Time.time >= nextFireTime)
        {
            if (!reloading && ammo > 0)
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    shoot();
                    ammo--;
                    weaponUI.updateAmmo(ammo);
                    if (ammo == 0)
                    {
                        // Emptying the magazine starts a reload automatically.
                        reload();
                    }

                    // The fire rate is in shots per second: a rate of 4 puts the next shot 0.25 s
                    // later.
                    nextFireTime = Time.time + 1f / levelInfo.getPlayerFireRate();
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            if (ammo < maxAmmo && !reloading)
            {
                reload();
            }
        }
    }
    public void allowShooting()
    {
        weaponUIObject.SetActive(true);
        weapon.gameObject.SetActive(true);
    }
}
