/*
 * Holds the fire point, effect, animator, name and sprites that Shooting reads, and declares each
 * weapon's unique ability.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
    public Transform firePoint;
    public GameObject blasterEffectPrefab;
    public Animator blasterAnimator;
    public string weaponName;
    public float uniqueAbilityCD;
    public float nextUniqueAbilityUse;
    public Sprite weaponSprite;
    public Sprite abilitySprite;

    public abstract void uniqueAbility();
}
