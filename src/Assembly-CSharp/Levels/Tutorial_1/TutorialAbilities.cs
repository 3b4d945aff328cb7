/*
 * Gates each inherited ability behind two checks. The first is an unlock flag, which the matching
 * allow method sets while also showing that ability's object. The second is a TutorialManager
 * permission, asked at every use. Only when both pass does the base Abilities action run, so an
 * ability does nothing before its allow call.
 */
using UnityEngine;

public class TutorialAbilities : Abilities
{
    /// <summary>
    /// The flags start false and nothing here sets them back, so an unlock lasts for the life of
    /// the component.
    /// </summary>
    private bool draggingUnlocked;
    private bool teleportingUnlocked;
    private bool weaponAbilityUnlocked;
    private bool recallingUnlocked;

    public void allowDragging()
    {
        draggingUnlocked = true;
        holdAbility.gameObject.SetActive(true);
    }

    public void allowTeleporting()
    {
        teleportingUnlocked = true;
        blinkAbility.gameObject.SetActive(true);
    }

    public void allowWeaponAbility()
    {
        weaponAbilityUnlocked = true;
        weaponAbility.gameObject.SetActive(true);
    }

    public void allowRecalling()
    {
        recallingUnlocked = true;
        recallAbility.gameObject.SetActive(true);
    }

    protected override void hold(Vector2 mousePos)
    {
        if (draggingUnlocked && TutorialManager.TutInstance.canPlayerDrag())
        {
            base.hold(mousePos);
        }
    }

    protected override void blink()
    {
        if (teleportingUnlocked && TutorialManager.TutInstance.canPlayerTeleport())
        {
            base.blink();
        }
    }

    protected override void useWeaponAbility()
    {
        if (weaponAbilityUnlocked && TutorialManager.TutInstance.canPlayerWeaponAbility())
        {
            base.useWeaponAbility();
        }
    }

    protected override void echo()
    {
        if (recallingUnlocked && TutorialManager.TutInstance.canPlayerRecall())
        {
            base.echo();
        }
    }
}
