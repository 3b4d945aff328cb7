/*
 * Drives the player's active abilities from keyboard and mouse input: dragging physics objects
 * toward the cursor, a radial shockwave, a delayed teleport toward the cursor, a recall move, the
 * equipped weapon's special move and a timed ultimate. Blink, hold, dragging, the weapon ability
 * and the ultimate spend force through LevelInfo.useForce and stop when that call returns false.
 * Update first refreshes the weapon and blink cooldown displays and re-enables each ability once
 * Time.time passes its stored ready time. It then reads input, which it ignores while
 * PlayerController reports the player immobile. Timed follow-ups run as coroutines, so blink and
 * recall finish after the key press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class Abilities : MonoBehaviour
{
    public Camera cam;
    protected Vector2 mousePos;
    protected LevelInfo levelInfo;
    private PlayerController playerController;

    [SerializeField] protected GameObject blinkEffectPrefab;
    [SerializeField] protected GameObject echoEffectPrefab;
    [SerializeField] protected GameObject reEchoEffectPrefab;
    [SerializeField] protected GameObject reverseBlinkEffectPrefab;
    [SerializeField] protected GameObject shockwavePrefab;

    /// <summary>
    /// Scales hold and push: grab radius is forceStrength/1000, push radius /125, push speed /50
    /// and stun time /1000 seconds, so a value of 100 gives 0.1, 0.8, 2 and 0.1.
    /// </summary>
    [SerializeField] public float forceStrength;

    /// <summary>
    /// Blink range in world units; reBlink also derives its 12 (4 × 3) step-back attempts of a
    /// third of a unit from it, which together span the whole range.
    /// </summary>
    protected int maxBlinkDist = 4;
    /// <summary>
    /// Minimum gap in seconds between replays of the hold icon animation while something is being
    /// dragged.
    /// </summary>
    protected float abilityAnimationTimer = 0.5f;
    protected bool canUseWeaponAbility = true;
    protected bool canUseBlink = true;
    protected float blinkCD = 5;
    /// <summary>
    /// Captured in Start so the speed-level halving in blink is always taken from the original
    /// value and never compounds.
    /// </summary>
    private float baseBlinkCD;
    public bool canUseRecall = true;
    public bool canUseHold = true;
    /// <summary>
    /// Bodies being pulled toward the cursor; filled by hold on the Fire2 press and cleared on
    /// release or when force runs out.
    /// </summary>
    protected List<Rigidbody2D> dragging;
    protected GameObject abilityIcons;
    protected Animator recallAbility;
    protected Animator blinkAbility;
    protected Animator holdAbility;
    protected Animator weaponAbility;
    protected Animator ultAbility;
    /// <summary>
    /// These ready times are absolute Time.time values, compared against Time.time each frame.
    /// </summary>
    protected float nextAbilityAnimation;
    protected float nextWeaponAbilityUse;
    /// <summary>
    /// Copied from the weapon on use so the fill amount can be scaled to the full cooldown.
    /// </summary>
    protected float weaponAbilityCD;
    protected GameObject weaponCooldown;
    protected GameObject weaponCooldownFill;
    protected float nextBlinkUse;
    protected GameObject blinkCooldown;
    protected GameObject blinkCooldownFill;

    // Start is called before the first frame update
    void Start()
    {
        playerController = GetComponent<PlayerController>();
        dragging = new List<Rigidbody2D>();
        // The UI lookups below depend on exact object names; Find returns null for a missing child
        // and the chained GetComponent call then throws.
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        baseBlinkCD = blinkCD;

        abilityIcons = GameObject.Find("Ability Icons");
        recallAbility = abilityIcons.transform.Find("Recall Ability").GetComponent<Animator>();
        blinkAbility = abilityIcons.transform.Find("Blink Ability").GetComponent<Animator>();
        holdAbility = abilityIcons.transform.Find("Hold Ability").GetComponent<Animator>();
        weaponAbility = abilityIcons.transform.Find("Weapon Ability").GetComponent<Animator>();
        ultAbility = abilityIcons.transform.Find("Ult Ability").GetComponent<Animator>();
        weaponCooldown = weaponAbility.transform.Find("Cooldown").gameObject;
        weaponCooldownFill = weaponAbility.transform.Find("CooldownFill").gameObject;
        blinkCooldown = blinkAbility.transform.Find("Cooldown").gameObject;
        blinkCooldownFill = blinkAbility.transform.Find("CooldownFill").gameObject;
        // The ult icon starts hidden unless the ult is already unlocked; enableUlt can reveal it
        // later.
        if (PlayerStats.Instance.UltEnabled)
        {
            enableUlt();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Returns before the cooldown display and input handling, so nothing in this method runs
        // while paused.
        if (levelInfo.getPaused())
        {
            return;
        }
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        // Example: 3.4 s left of a 5 s cooldown shows "3" and a fill of 0.68. The else branch
        // fires once, because activateWeaponAbility sets the flag back to true.
        if (Time.time < nextWeaponAbilityUse)
        {
            weaponCooldown.GetComponent<Text>().text = Mathf.RoundToInt(nextWeaponAbilityUse - Time.time).ToString();
            weaponCooldownFill.GetComponent<Image>().fillAmount = (nextWeaponAbilityUse - Time.time) / weaponAbilityCD;
        }
        else if (!canUseWeaponAbility)
        {
            activateWeaponAbility();
        }

        // Same countdown as the weapon ability, scaled by the current blinkCD, which may be the
        // halved value.
        if (Time.time < nextBlinkUse)
        {
            blinkCooldown.GetComponent<Text>().text = Mathf.RoundToInt(nextBlinkUse - Time.time).ToString();
            blinkCooldownFill.GetComponent<Image>().fillAmount = (nextBlinkUse - Time.time) / blinkCD;
        }
        else if (!canUseBlink)
        {
            activateBlink();
        }

        // Being immobile (for example during blink or recall) skips dragging and every ability
        // key, while the cooldowns above keep updating.
        if (!playerController.isMobile())
        {
            return;
        }        

        // On the release frame GetButton is already false, so clearing here ends the drag before
        // the block below.
        if (Input.GetButtonUp("Fire2"))
        {
            dragging.Clear();
        }
        if (Input.GetButton("Fire2"))
        {
            // Dragging drains ForceCost/0.5, i.e. twice ForceCost per second, spread over frames;
            // when force runs out the list is emptied and the loop below does nothing.
            if (dragging.Count > 0 && !levelInfo.useForce(PlayerStats.Instance.ForceCost / 0.5f * Time.deltaTime))
            {
                dragging.Clear();
            }
            for (int i = 0; i < dragging.Count; i++)
            {
                Vector2 force = new Vector2(0, 0);
                // A body destroyed while held throws MissingReferenceException on access; it is
                // skipped but stays in the list until release.
                try
                {
                    force = mousePos - dragging[i].position;
                }
                catch (MissingReferenceException)
                {
                    continue;
                }
                // Re-stunning on every frame keeps held enemies and objects from moving on their
                // own while dragged.
                if (dragging[i].tag == "Enemy")
                {
                    dragging[i].GetComponent<Enemy>().immobilize(forceStrength / 1000);
                }
                else if (dragging[i].tag == "Object")
                {
                    dragging[i].GetComponent<Object>().immobilize(forceStrength / 1000);
                }
                
                // Speed grows with the squared distance to the cursor, capped at 3. Example with
                // forceStrength 100, mass 1, distance 0.5: 100^1.2 ≈ 251, 0.3 × 251 ≈ 75.4, × 0.25
                // ≈ 18.8 along the direction, then each component is clamped to ±40. Past about
                // 1.73 units the distance factor stops growing.
                float mag = force.magnitude;
                force.Normalize();
                float x = Mathf.Clamp(0.3f * force.x * Mathf.Pow(1f, 1f / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(mag * mag, 0f, 3), -40, 40);
                float y = Mathf.Clamp(0.3f * force.y * Mathf.Pow(1f, 1f / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / dragging[i].mass * Mathf.Clamp(mag * mag, 0f, 3), -40, 40);
                dragging[i].velocity = new Vector2(x, y);
            }
            // The icon animation is throttled by abilityAnimationTimer, but the hold sound is
            // requested every frame something is held.
            if (dragging.Count > 0)
            {
                if (Time.time > nextAbilityAnimation)
                {
                    nextAbilityAnimation = Time.time + abilityAnimationTimer;
                    holdAbility.Play("abilityUse");
                }
                SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);
            }
        }
        // God mode sits outside the else-if chain below, so it can fire on the same frame as an
        // ability.
        if (Input.GetKeyDown(KeyCode.I) && PlayerStats.Instance.GodEnabled)
        {
            levelInfo.setGodMode();
        }
        // The else-if chain allows at most one ability per frame, in the priority order recall,
        // weapon, hold, blink, ult.
        if (Input.GetKeyDown(KeyCode.Alpha1) && canUseRecall)
        {
            echo();
        }
        else if (Input.GetKeyDown(KeyCode.Q) && canUseWeaponAbility)
        {
            useWeaponAbility();
        }
        else if (Input.GetButtonDown("Fire2") && canUseHold)
        {
            // Hold starts on the press frame; the GetButton block above has already run that frame
            // with the old, empty list, so pulling begins next frame.
            hold(mousePos);
        }
        else if (Input.GetKeyDown(KeyCode.F) && canUseBlink)
        {
            blink();
        }
        else if (Input.GetKeyDown(KeyCode.X) && PlayerStats.Instance.UltEnabled)
        {
            ult();
        }
    }

    /// <summary>
    /// Costs UltCost; the 2.2 s of invincibility outlasts the 2 s deathBlossom sequence.
    /// </summary>
    protected void ult()
    {
        if (!levelInfo.useForce(PlayerStats.Instance.UltCost))
        {
            return;
        }
        ultAbility.Play("abilityUse");
        LevelInfo.Instance.updateInvincTime(Time.time + 2.2f);
        StartCoroutine(deathBlossom());
    }

    /// <summary>
    /// Ten rounds 0.2 s apart: every round fires retaliate's ring of shots, and rounds 0, 2, 4, 6
    /// and 8 also push, giving five shockwaves.
    /// </summary>
    protected IEnumerator deathBlossom()
    {
        int i = 0;
        while (i < 10)
        {
            if (i % 2 == 0)
            {
                push();
            }
            playerController.retaliate();
            yield return new WaitForSeconds(0.2f);
            i++;
        }
    }

    public void enableUlt()
    {
        ultAbility.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called from Update once the blink ready time passes; hides the countdown overlays and plays
    /// the icon animation as a ready cue.
    /// </summary>
    protected void activateBlink()
    {
        canUseBlink = true;
        blinkCooldown.SetActive(false);
        blinkCooldownFill.SetActive(false);
        blinkAbility.Play("abilityUse");
    }

    /// <summary>
    /// The weapon counterpart of activateBlink, also triggered from Update when the stored ready
    /// time has passed.
    /// </summary>
    protected void activateWeaponAbility()
    {
        canUseWeaponAbility = true;
        weaponCooldown.SetActive(false);
        weaponCooldownFill.SetActive(false);
        weaponAbility.Play("abilityUse");
    }

    /// <summary>
    /// The weapon is looked up each call as the first child of FireObject, so a swapped weapon is
    /// picked up. The ability costs twice ForceCost, and the weapon's own cooldown drives both the
    /// timing and the UI.
    /// </summary>
    protected virtual void useWeaponAbility()
    {
        Weapon wep = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();
        if (!canUseWeaponAbility)
        {
            return;
        }
        if (!levelInfo.useForce(PlayerStats.Instance.ForceCost * 2))
        {
            return;
        }
        weaponAbility.Play("abilityUse");
        wep.uniqueAbility();
        wep.nextUniqueAbilityUse = Time.time + wep.uniqueAbilityCD;
        nextWeaponAbilityUse = wep.nextUniqueAbilityUse;
        weaponAbilityCD = wep.uniqueAbilityCD;
        weaponCooldown.SetActive(true);
        weaponCooldownFill.SetActive(true);
        canUseWeaponAbility = false;
    }

    /// <summary>
    /// Zeroing the ready time makes the countdown branch in Update fail next frame, so a
    /// cooling-down ability is re-activated at once for the new weapon.
    /// </summary>
    public virtual void updateWeaponAbility(Sprite sp)
    {
        weaponAbility.transform.Find("Icon").GetComponent<Image>().sprite = sp;
        nextWeaponAbilityUse = 0;
    }

    /// <summary>
    /// Shockwave around the player: the visual lasts 0.38 s, the overlap uses all layers (-1), and
    /// only Object- or Enemy-tagged colliders are launched away from the player, stunned and hit
    /// once.
    /// </summary>
    void push()
    {
        Destroy(Instantiate(shockwavePrefab, transform.position, Quaternion.identity), 0.38f);
        Collider2D[] objects = Physics2D.OverlapCircleAll(transform.position, forceStrength / 125, -1);
        if (objects.Length == 0)
        {
            return;
        }
        foreach (Collider2D obj in objects)
        {
            if (obj.gameObject.tag == "Object" || obj.gameObject.tag == "Enemy")
            {
                Vector2 objPos = obj.transform.position;
                SoundManager.Instance.playSound(SoundManager.Sound.hold, objPos);
                Vector2 dir = objPos - playerController.getPlayerPos();
                dir.Normalize();
                // Direction is taken from the player to the object, so objects are flung outward
                // at forceStrength/50.
                obj.GetComponent<Rigidbody2D>().velocity = dir * forceStrength / 50;
                if (obj.tag == "Enemy")
                {
                    obj.GetComponent<Enemy>().immobilize(forceStrength / 1000f);
                    obj.GetComponent<Enemy>().getHit(1, true);
                }
                else
                {
                    obj.GetComponent<Object>().immobilize(forceStrength / 1000f);
                    obj.GetComponent<Object>().getHit(1, dir*forceStrength / 50);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing at full health (an exact equality against the maximum); otherwise 5 × ForceCost
    /// buys one health point.
    /// </summary>
    private void heal()
    {
        if (levelInfo.getPlayerHealth() == PlayerStats.Instance.PlayerHealth)
        {
            return;
        }
        if (!levelInfo.useForce(PlayerStats.Instance.ForceCost * 5))
        {
            return;
        }
        SoundManager.Instance.playSound(SoundManager.Sound.heal, playerController.getPlayerPos());
        playerController.getHealed(1);
        return;
    }
    
    /// <summary>
    /// The press charges a single frame's worth of the drag drain before collecting anything.
    /// </summary>
    protected virtual void hold(Vector2 mousePos)
    {
        if (!levelInfo.useForce(PlayerStats.Instance.ForceCost / 0.5f * Time.deltaTime))
        {
            return;
        }
        // With forceStrength 100 the grab radius is only 0.1 units, so the cursor has to be nearly
        // on top of an object. Only Object-tagged bodies are collected.
        Collider2D[] objects = Physics2D.OverlapCircleAll(mousePos, forceStrength / 1000, -1);

        foreach (Collider2D obj in objects)
        {
            if (obj.gameObject.tag == "Object")
            {
                dragging.Add(obj.gameObject.GetComponent<Rigidbody2D>());
            }
        }
    }

    /// <summary>
    /// Refused while fighting, and costs no force. Timeline: the player is immobile for 3 s and
    /// invisible for 2.6 s. They are moved at 1 s and the camera is restored at 2.2 s.
    /// </summary>
    protected virtual void echo()
    {
        if (playerController.getIsFighting())
        {
            return;
        }
        recallAbility.Play("abilityUse");
        // The target stays (0, 0), so recall moves the player to the world origin.
        Vector2 prevPos = new Vector2(0f, 0f);
        playerController.immobilize(3f);
        playerController.vanish(2.6f);
        Destroy(Instantiate(echoEffectPrefab, playerController.getPlayerPos() + new Vector2(0, 0.5f), Quaternion.identity), 1.2f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, playerController.getPlayerPos());
        StartCoroutine(reEcho(prevPos, 1f, 1.2f));
    }

    protected virtual IEnumerator reEcho(Vector2 pos, float delay, float time)
    {
        yield return new WaitForSeconds(delay);
        // The current threshold is saved, zeroed for the move, and put back after the second wait.
        CameraTarget cam = GameObject.Find("CameraPos").GetComponent<CameraTarget>();
        float threshold = cam.threshold;
        cam.setThreshold(0f);
        playerController.changePos(pos);
        yield return new WaitForSeconds(time);
        cam.setThreshold(threshold);
        // The arrival effect and sound use fixed points near the origin, matching the position
        // echo passes in.
        GameObject reEchoEffect = Instantiate(reEchoEffectPrefab, new Vector2(0f, 0.3f), Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, new Vector2(0f, 0f));
        Destroy(reEchoEffect, 0.6f);
        yield break;
    }

    /// <summary>
    /// Costs ForceCost, and the cooldown starts at the press. From speed level 3 the cooldown is
    /// halved (5 → 2.5). Invisibility lasts 0.2 s from level 5, 0.5 s from level 2, otherwise 1 s.
    /// In that last case the player is held 1.3 s, staying put 0.3 s after reappearing.
    /// </summary>
    protected virtual void blink()
    {
        if (!levelInfo.useForce(PlayerStats.Instance.ForceCost))
        {
            return;
        }
        blinkAbility.Play("abilityUse");
        if (PlayerStats.Instance.SpeedLevels >= 3)
        {
            blinkCD = baseBlinkCD/2;
        }
        nextBlinkUse = Time.time + blinkCD;
        blinkCooldown.SetActive(true);
        blinkCooldownFill.SetActive(true);
        canUseBlink = false;
        // Departure point, used for the vanish sound and effect.
        Vector2 prevPos = playerController.getPlayerPos();
        float time = 1f;
        if (PlayerStats.Instance.SpeedLevels >= 5)
        {
            time = 0.2f;
            playerController.immobilize(time);
        }
        else if (PlayerStats.Instance.SpeedLevels >= 2)
        {
            time = 0.5f;
            playerController.immobilize(time);
        }
        else
        {
            playerController.immobilize(time+0.3f);
        }
        playerController.vanish(time);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, prevPos);
        // Aggro is dropped before the teleport, from whatever battle area is within 1 unit of the
        // departure point.
        dropAggro();
        Destroy(Instantiate(blinkEffectPrefab, prevPos + new Vector2(0, 0.25f), Quaternion.identity), 0.6f);
        StartCoroutine(reBlink(time));
        return;
    }

    /// <summary>
    /// Runs after the invisibility time, so the landing point follows wherever the cursor is at
    /// that moment.
    /// </summary>
    protected virtual IEnumerator reBlink(float time)
    {
        yield return new WaitForSeconds(time);
        Vector2 cursorPos = cam.ScreenToWorldPoint(Input.mousePosition);
        Vector2 prevPos = playerController.getPlayerPos();

        Vector2 toCursor = cursorPos - prevPos;
        Vector2 blinkTargetPos = cursorPos;
        // Clamp to range: a cursor 10 units away gives a target 4 units along the same direction.
        if (toCursor.magnitude > maxBlinkDist)
        {
            blinkTargetPos = toCursor.normalized * maxBlinkDist + prevPos;
        }

        bool canBlink = false;
        bool hitCorr = false;
        // Each attempt tests the target cell on every tilemap under "Grid"; on failure the target
        // steps a third of a unit back toward the start, so 12 attempts cover the full 4 units.
        int iters = maxBlinkDist * 3;
        while (!canBlink && iters > 0)
        {
            foreach (Transform layer in GameObject.Find("Grid").transform)
            {
                Tilemap tempGrid = layer.GetComponent<Tilemap>();
                Tile tile = tempGrid.GetTile<Tile>(tempGrid.WorldToCell(blinkTargetPos));
                if (tile != null)
                {
                    // Main maps accept the level floor tile, names starting with "floor", or the
                    // exit tile; corridor maps accept only the floor variants and mark the landing
                    // as a corridor.
                    if (tile.name == levelInfo.getFloorTile().name || tile.name.Substring(0, 5) == "floor" || tile.name == levelInfo.getExitTile().name)
                    {
                        canBlink = true;
                        break;
                    }
                    foreach (Transform child in layer)
                    {
                        if(child.tag == "Corridor")
                        {
                            tempGrid = child.GetComponent<Tilemap>();
                            tile = tempGrid.GetTile<Tile>(tempGrid.WorldToCell(blinkTargetPos));
                            if (tile != null)
                            {
                                if (tile.name == levelInfo.getFloorTile().name || tile.name.Substring(0, 5) == "floor")
                                {
                                    canBlink = true;
                                    hitCorr = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            iters -= 1;
            if (!canBlink)
            {
                blinkTargetPos = blinkTargetPos - (toCursor.normalized/3);
            }
        }
        // A landing found only on a corridor map is refused while fighting, so the player stays
        // where they are.
        if (hitCorr && playerController.getIsFighting())
        {
            canBlink = false;
        }
        if (canBlink)
        {
            playerController.changePos(blinkTargetPos);
        }
        // The arrival effect and sound play at the last tested position even when no move
        // happened.
        GameObject revBlinkEffect = Instantiate(reverseBlinkEffectPrefab, blinkTargetPos + new Vector2(0, 0.25f), Quaternion.identity);
        Destroy(revBlinkEffect, 0.3f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, blinkTargetPos);
        // With ground slam, the shockwave fires immediately and the player gets 1 s of
        // invincibility.
        if (PlayerStats.Instance.GroundSlamEnabled)
        {
            Invoke("push", 0);
            LevelInfo.Instance.updateInvincTime(Time.time + 1);
        }
        yield break;
    }

    /// <summary>
    /// Only the first collider named "BattleGround" within 1 unit of the player is told to drop
    /// aggro.
    /// </summary>
    protected void dropAggro()
    {
        Collider2D[] objects = Physics2D.OverlapCircleAll(transform.position, 1f, -1);
        foreach (Collider2D bG in objects)
        {
            if (bG.name == "BattleGround")
            {
                bG.GetComponent<BattleGround>().dropAggro();
                break;
            }
        }
    }
}
