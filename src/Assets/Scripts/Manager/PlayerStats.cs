/*
 * Tracks the player's upgrade levels on three tracks (speed, health and force) and the essence
 * currency spent to raise them. Each level runs from 0 up to maxLevels. Stats such as move speed,
 * max health, dodge chance, mana gain, costs and feature flags are worked out from the current
 * level each time they are read, so changing one level field changes all of them together. The
 * IncreaseX methods check the cost, deduct essence and raise the level; the health and force
 * versions then call LevelInfo.Instance. The get…Desc methods build Unity rich-text strings that
 * describe a level for the upgrade screen.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour
{
    /// <summary>
    /// Shared instance set by Awake; other code reaches the stats through it.
    /// </summary>
    public static PlayerStats Instance;
    /// <summary>
    /// Highest level any track can reach. The cost getters return -1 at this level, and the
    /// Increase methods refuse to go past it.
    /// </summary>
    [SerializeField] private int maxLevels;
    /// <summary>
    /// Unit for every essence cost getter. Each cost is a fixed multiple or half-step of it, using
    /// integer division, so an odd value rounds the halves down.
    /// </summary>
    [SerializeField] private int baseEssenceCost;

    /// <summary>
    /// Essence the player currently holds. The Increase methods subtract from it, and it is
    /// compared against the cost getters.
    /// </summary>
    [field:SerializeField] public int PlayerEssence { get; set; }

    // Force
    public int ForceCost { get; private set; } = 15;
    /// <summary>
    /// Describes a speed level in rich text. Lines for bonuses not yet unlocked are wrapped in a
    /// tag of the given color. Passing 0, the default, means the current speedLevels, so level 0
    /// itself can't be asked for explicitly. Any level outside 1–5 falls to the default text.
    /// </summary>
    public string getSpeedDesc(int lvl = 0, string color = "grey") {
        int level = lvl; if (lvl == 0) {level = speedLevels;}
        switch (level) {
            case 1: return $"Move 15% faster.<color="+color+">\nTeleport is 0x faster.\nGain 0% projectile dodge chance.</color>";
            case 2: return $"Move 25% faster.\nTeleport is 2x faster.<color="+color+">\nGain 0% projectile dodge chance.</color>";
            case 3: return $"Move 35% faster.\nTeleport is 2x faster.<color="+color+">\nGain 0% projectile dodge chance.</color>";
            case 4: return $"Move 50% faster.\nTeleport is 2x faster.\nGain 33% projectile dodge chance.";
            case 5: return $"Move 75% faster.\nTeleport is 3x faster.\nGain 50% projectile dodge chance.";
            default: return "<color="+color+">Move 0% faster.\nTeleport is 0x faster.\nGain 0% projectile dodge chance.</color>";
        }
    }
    /// <summary>
    /// Describes the next speed level, marking the parts that change with color and greying the
    /// still-locked lines with color2.
    /// </summary>
    public string getSpeedUpgradeDesc(int lvl = 0, string color = "green", string color2="grey") {
        // A lvl of 0 means "the level after the current one". For example, at speedLevels 2 this
        // describes level 3.
        int level = lvl; if (lvl == 0) {level = speedLevels+1;}
        // Once the track is maxed there is no next level, so the current-level description (grey
        // default) is returned instead.
        if (level > maxLevels) {return getSpeedDesc();}
        switch (level) {
            case 1: return $"<color="+color+">Move 15% faster.</color><color="+color2+">\nTeleport is 0x faster.\nGain 0% projectile dodge chance.</color>";
            case 2: return $"Move <color="+color+">25%</color> faster.\n<color="+color+">Teleport is 2x faster.</color><color="+color2+">\nGain 0% projectile dodge chance.</color>";
            case 3: return $"Move <color="+color+">35%</color> faster.\nTeleport is 2x faster.<color="+color2+">\nGain 0% projectile dodge chance.</color>";
            case 4: return $"Move <color="+color+">50%</color> faster.\nTeleport is 2x faster.\n<color="+color+">Gain 33% projectile dodge chance.</color>";
            case 5: return $"Move <color="+color+">75%</color> faster.\nTeleport is <color="+color+">3x</color> faster.\nGain <color="+color+">50%</color> projectile dodge chance.";
            default: return "<color="+color2+">Move 0% faster.\nTeleport is 0x faster.\nGain 0% projectile dodge chance.</color>";
        }
    }
    // Speed
    [SerializeField] private int baseSpeed;
    /// <summary>
    /// Current speed level, serialized so a starting level can be set in the Inspector.
    /// </summary>
    [SerializeField] private int speedLevels;
    public int SpeedLevels { get {return speedLevels;} private set {}}
    /// <summary>
    /// Scales baseSpeed by the level's bonus, matching the percentages in the descriptions. For
    /// example, baseSpeed 10 at level 3 gives 13.5. Level 0 or any other value returns baseSpeed
    /// unchanged.
    /// </summary>
    public float PlayerSpeed { get { 
        if (speedLevels == 1) { return baseSpeed * 1.15f;}
        if (speedLevels == 2) { return baseSpeed * 1.25f;}
        if (speedLevels == 3) { return baseSpeed * 1.35f;}
        if (speedLevels == 4) { return baseSpeed * 1.5f;}
        if (speedLevels == 5) { return baseSpeed * 1.75f;}
        return baseSpeed;
    } private set { speedLevels = (int) value; }}
    /// <summary>
    /// Essence needed to go from the current speed level to the next one. For example, with
    /// baseEssenceCost 10 the costs are 5, 10, 15, 20, 50 for levels 0 through 4.
    /// </summary>
    public int SpeedEssenceCost { 
        get {
            // -1 marks a maxed track. IncreaseSpeed still passes its cost check with -1, so its
            // level comparison is what refuses the purchase.
            if (speedLevels == maxLevels) { return -1; }
            switch (speedLevels) {
                case 1: return baseEssenceCost;
                case 2: return baseEssenceCost+baseEssenceCost/2;
                case 3: return baseEssenceCost*2;
                case 4: return baseEssenceCost*5;
                case 5: return baseEssenceCost*6;
                // Level 0 costs half the base, rounded: with base 15, 15/2 is 7, so the cost is 8.
                default: return baseEssenceCost-baseEssenceCost/2;
            }
        } 
        private set {}
    }
    /// <summary>
    /// Value that falls as the level rises: 1 at levels 0–1, 0.5 at 2–4 and 0.33 at 5, matching the
    /// "2x" and "3x faster" teleport text.
    /// </summary>
    public float BlinkSpeed { 
        get {
            if (speedLevels >= 2 && speedLevels < 5) { return 0.5f; }
            if (speedLevels == 5) { return 0.33f; }
            return 1f;
        } 
        private set {}
    }
    /// <summary>
    /// Chance from 0 to 1 to dodge projectiles. It is nonzero only at levels 4 (0.33) and 5 (0.5).
    /// </summary>
    public float DodgeChance { 
        get {
            if (speedLevels == 4) { return 0.33f; }
            if (speedLevels == 5) { return 0.5f; }
            return 0f;
        } 
        private set {}
    }

    // Health
    public string getHealthDesc(int lvl = 0, string color = "grey") {
        int level = lvl; if (lvl == 0) {level = healthLevels;}
        switch (level) {
            case 1: return $"Gain 1 heart.<color="+color+">\nAfter taking damage, release a wave of shots.\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
            case 2: return $"Gain 1 heart.\nAfter taking damage, release a wave of shots.<color="+color+">\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
            case 3: return $"Gain 2 hearts.\nAfter taking damage, release a wave of shots.<color="+color+">\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
            case 4: return $"Gain 3 hearts.\nAfter taking damage, release a wave of shots.\nExcess mana is converted into health.<color="+color+">\nAfter teleporting, release a shockwave where you land.</color>";
            case 5: return $"Gain 5 hearts.\nAfter taking damage, release a wave of shots.\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.";
            default: return "<color="+color+">Gain 0 hearts.\nAfter taking damage, release a wave of shots.\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
        }
    }
    /// <summary>
    /// Same scheme as getSpeedUpgradeDesc for the health track. A lvl of 0 means healthLevels+1,
    /// and a level past maxLevels falls back to getHealthDesc().
    /// </summary>
    public string getHealthUpgradeDesc(int lvl = 0, string color = "green", string color2="grey") {
        int level = lvl; if (lvl == 0) {level = healthLevels+1;}
        if (level > maxLevels) { return getHealthDesc();}
        switch (level) {
            case 1: return $"<color="+color+">Gain 1 heart.</color><color="+color2+">\nAfter taking damage, release a wave of shots.\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
            case 2: return $"Gain 1 heart.\n<color="+color+">After taking damage, release a wave of shots.</color><color="+color2+">\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
            case 3: return $"Gain <color="+color+">2</color> hearts.\nAfter taking damage, release a wave of shots.<color="+color2+">\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
            case 4: return $"Gain <color="+color+">3</color> hearts.\nAfter taking damage, release a wave of shots.\n<color="+color+">Excess mana is converted into health.</color><color="+color2+">\nAfter teleporting, release a shockwave where you land.</color>";
            case 5: return $"Gain <color="+color+">5</color> hearts.\nAfter taking damage, release a wave of shots.\nExcess mana is converted into health.\n<color="+color+">After teleporting, release a shockwave where you land.</color>";
            default: return "<color="+color2+">Gain 1 heart.\nAfter taking damage, release a wave of shots.\nExcess mana is converted into health.\nAfter teleporting, release a shockwave where you land.</color>";
        }
    }
    [SerializeField] private int healthLevels;
    public int HealthLevels { get {return healthLevels;} private set {}}
    /// <summary>
    /// Max health is baseHealth plus a bonus by level: +2 at levels 1 and 2, +4, +6, then +10. The
    /// setter writes baseHealth, so a value read back afterwards includes the bonus again.
    /// </summary>
    public int PlayerHealth { 
        get {
            if (healthLevels==1) { return baseHealth+2; }
            if (healthLevels==2) { return baseHealth+2; }
            if (healthLevels==3) { return baseHealth+4; }
            if (healthLevels==4) { return baseHealth+6; }
            if (healthLevels==5) { return baseHealth+10; }
            return baseHealth;
        } set { baseHealth = value;}
    }
    /// <summary>
    /// Essence for the next health level. With base 10: 10, 15, 20, 25, 30 for levels 0 through 4,
    /// and -1 once maxed.
    /// </summary>
    public int HealthEssenceCost { 
        get {
            if (healthLevels == maxLevels) { return -1; }
            switch (healthLevels) {
                case 1: return baseEssenceCost+(baseEssenceCost/2);
                case 2: return baseEssenceCost*2;
                case 3: return baseEssenceCost*2 + baseEssenceCost/2;
                case 4: return baseEssenceCost*3;
                case 5: return baseEssenceCost*4;
                default: return baseEssenceCost;
            }
        } 
        private set {}
    }

    /// <summary>
    /// Feature gates unlocked by health level, in the same order as the lines in the health
    /// descriptions.
    /// </summary>
    public bool RetaliateEnabled { get {return healthLevels >= 2;} private set {} }
    public bool LifestealEnabled { get {return healthLevels >= 4;} private set {} }
    public bool GroundSlamEnabled { get {return healthLevels >= 5;} private set {} }

    // Force
    public string getForceDesc(int lvl = 0, string color = "grey") {
        int level = lvl; if (lvl == 0) {level = forceLevels;}
        switch (level) {
            case 1: return $"Increase mana gain by 50%.<color="+color+">\nYou have a 0% chance to do double damage.\nYou have a 0% chance to shoot twice.\nGain access to your ultimate ability.</color>";
            case 2: return $"Increase mana gain by 100%.\nYou have a 10% chance to do double damage.<color="+color+">\nYou have a 0% chance to shoot twice.\nGain access to your ultimate ability.</color>";
            case 3: return $"Increase mana gain by 150%.\nYou have a 10% chance to do double damage.\nYou have a 20% chance to shoot twice.<color="+color+">\nGain access to your ultimate ability.</color>";
            case 4: return $"Increase mana gain by 200%.\nYou have a 20% chance to do double damage.\nYou have a 20% chance to shoot twice.<color="+color+">\nGain access to your ultimate ability.</color>";
            case 5: return $"Increase mana gain by 200%.\nYou have a 20% chance to do double damage.\nYou have a 20% chance to shoot twice.\nGain access to your ultimate ability.";
            default: return "<color="+color+">Increase mana gain by 0%.\nYou have a 0% chance to do double damage.\nYou have a 0% chance to shoot twice.\nGain access to your ultimate ability.</color>";
        }
    }
    public string getForceUpgradeDesc(int lvl = 0, string color = "green", string color2="grey") {
        int level = lvl; if (lvl == 0) {level = forceLevels+1;}
        if (level > maxLevels) { return getForceDesc();}
        switch (level) {
            case 1: return $"<color="+color+">Increase mana gain by 50%.</color><color="+color2+">\nYou have a 0% chance to do double damage.\nYou have a 0% chance to shoot twice.\nGain access to your ultimate ability.</color>";
            case 2: return $"Increase mana gain by <color="+color+">100%</color>.\n<color="+color+">You have a 10% chance to do double damage.</color><color="+color2+">\nYou have a 0% chance to shoot twice.\nGain access to your ultimate ability.</color>";
            case 3: return $"Increase mana gain by <color="+color+">150%</color>.\nYou have a 10% chance to do double damage.\n<color="+color+">You have a 20% chance to shoot twice.</color><color="+color2+">\nGain access to your ultimate ability.</color>";
            case 4: return $"Increase mana gain by <color="+color+">200%</color>.\nYou have a <color="+color+">20%</color> chance to do double damage.\nYou have a 20% chance to shoot twice.<color="+color2+">\nGain access to your ultimate ability.</color>";
            case 5: return $"Increase mana gain by 200%.\nYou have a 20% chance to do double damage.\nYou have a 20% chance to shoot twice.\n<color="+color+">Gain access to your ultimate ability.</color>";
            default: return "<color="+color+">Increase mana gain by 0%.\nYou have a 0% chance to do double damage.\nYou have a 0% chance to shoot twice.\nGain access to your ultimate ability.</color>";
        }
    }
    [SerializeField] private int baseHealth;
    public int ForceLevels { get {return forceLevels;} private set {}}
    [SerializeField] private int baseForce;
    /// <summary>
    /// Unlike the other stats, force has no per-level bonus: this reads and writes baseForce
    /// directly.
    /// </summary>
    public int PlayerForce { get { return baseForce;} set { baseForce = value;}}
    [SerializeField] private int forceLevels;
    /// <summary>
    /// Multiplier on mana gain: 1 at level 0, rising by 0.5 per level up to 3.0 at level 4, and
    /// staying at 3.0 for level 5.
    /// </summary>
    public float ForceGainMultiplier { 
        get {
            if (forceLevels == 1) { return 1.50f;}
            if (forceLevels == 2) { return 2.00f;}
            if (forceLevels == 3) { return 2.50f;}
            if (forceLevels == 4) { return 3.00f;}
            if (forceLevels == 5) { return 3.00f;}
            return 1f;
        } 
        private set {}
    }
    /// <summary>
    /// Essence for the next force level. With base 10: 10, 15, 20, 35, 40 for levels 0 through 4,
    /// and -1 once maxed.
    /// </summary>
    public int ForceEssenceCost { 
        get {
            if (forceLevels == maxLevels) { return -1; }
            switch (forceLevels) {
                case 1: return baseEssenceCost+(baseEssenceCost/2);
                case 2: return baseEssenceCost*2;
                case 3: return baseEssenceCost*3 + baseEssenceCost/2;
                case 4: return baseEssenceCost*4;
                case 5: return baseEssenceCost*5;
                default: return baseEssenceCost;
            }
        } 
        private set {}
    }
    /// <summary>
    /// Checks run from the highest level down, so levels 2–3 give 0.1 and level 4 and above give
    /// 0.2.
    /// </summary>
    public float DoubleDamageChance {get{
        if (forceLevels >= 4) { return 0.2f;}
        if (forceLevels >= 2) { return 0.1f;}
        return 0f;
    } private set {}}
    public float DoubleShotChance {get{
        if (forceLevels >= 3) {return 0.2f;}
        return 0f;
    } private set {}}
    public bool ExplosionEnabled { get { return forceLevels >= 4; } private set {}}
    public bool UltEnabled { get { return forceLevels >= 5;} private set {}}
    // ult
    public int UltCost { get { return ForceCost*8; } private set {}}

    // Unlocks
    [field:SerializeField] public bool GodEnabled { get; set;}



    /// <summary>
    /// Keeps the first PlayerStats alive across scene loads and destroys any later copy. This lets
    /// upgrades carry over between floors.
    /// </summary>
    void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        } else if (Instance != this) {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Returns false without changing anything if essence is short or the track is maxed. On
    /// success it also heals the player by the max-health gain.
    /// </summary>
    public bool IncreaseHealth() { // True if successful
        // The cost is read at the current level, before the increment below, so the player pays
        // for the level being bought.
        if (HealthEssenceCost > PlayerEssence) {
            return false;
        } int oldHealth = PlayerHealth;
        // This check catches the maxed case, because the -1 cost lets the check above pass.
        if (healthLevels < maxLevels) {
            PlayerEssence -= HealthEssenceCost;
            healthLevels++;
        } else { return false; }
        // Heals by the difference in max health. For example, going from level 2 to 3 gives +2,
        // while going from 1 to 2 gives 0.
        LevelInfo.Instance.getHealed(PlayerHealth-oldHealth);
        return true;
    }    
    /// <summary>
    /// Returns false if essence is short or speed is maxed. The derived speed stats change only
    /// through speedLevels, so nothing else needs updating.
    /// </summary>
    public bool IncreaseSpeed() { // True if successful
        if (SpeedEssenceCost > PlayerEssence) {
            return false;
        }
        if (speedLevels < maxLevels) {
            PlayerEssence -= SpeedEssenceCost;
            speedLevels++;
            return true;
        } else { return false; }
    }
    /// <summary>
    /// Returns false if essence is short or force is maxed. Otherwise it deducts the cost at the
    /// current level and raises forceLevels.
    /// </summary>
    public bool IncreaseForce() { // True if successful
        if (ForceEssenceCost > PlayerEssence) {
            return false;
        } float oldForce = PlayerForce;
        if (forceLevels < maxLevels) {
            PlayerEssence -= ForceEssenceCost;
            forceLevels++;
        } else { return false; }
        // The ultimate is unlocked at a fixed level of 5, the same threshold UltEnabled uses, not
        // at maxLevels.
        if (forceLevels >= 5) {
            LevelInfo.Instance.enableUlt();
        }
        LevelInfo.Instance.restoreForce(PlayerForce-oldForce);
        return true;
    }
}
