/*
 * Keeps run-wide level state in one object that outlives scene loads: tiles and prefabs for
 * generation, tunable speeds and rates, the player's current health and force, invincibility, the
 * pause flag and the floor counter. Each new scene's copy only triggers loadFloor on the surviving
 * instance and is destroyed, so health, force and difficulty carry from floor to floor. Floor
 * changes and death run in two steps: nextFloor, die and loadFloor set the pause and start a
 * FadeScreen fade, and the separate public actually… methods do the unpause and the scene load or
 * difficulty step. activateSense slows enemies and sound, and deactivateSense later ramps the
 * values back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;

public class LevelInfo : MonoBehaviour {
    public static LevelInfo Instance;
    #region inspector properties
    [SerializeField] public Font font;
    [SerializeField] public UnityEngine.Tilemaps.Tile floorTile;
    [SerializeField] public UnityEngine.Tilemaps.Tile wallTile;
    [SerializeField] public UnityEngine.Tilemaps.Tile minimapTile;
    [SerializeField] public UnityEngine.Tilemaps.Tile exitMinimapTile;
    [SerializeField] public UnityEngine.Tilemaps.Tile exitTile;
    [SerializeField] public GameObject[] enemyPrefabs;
    [SerializeField] public GameObject[] barrelPrefabs;
    public GameObject currWeapon;
    public GameObject spawnEffectPrefab;
    public GameObject dodgeEffectPrefab;
    [Range(0f, 1f)]
    public float barrelSpawnFactor;
    [Range(0f, 1f)]
    public float explBarrelSpawnFactor;
    [Range(0f, 1f)]
    public float enemySpawnFactor;
    [Range(0f, 1f)]
    public float enemySpread;
    [SerializeField] public float enemyFireRate;
    [SerializeField] public float bulletSpeed;
    [SerializeField] public float enemyBulletSpeed;
    [SerializeField] public float enemySight;
    /// <summary>
    /// Only the starting force; restoreForce caps against PlayerStats.PlayerForce instead.
    /// </summary>
    [SerializeField] public int maxForceBar;
    [SerializeField] public float enemySpeed;
    [SerializeField] public float playerSpeed;
    [SerializeField] public float playerFireRate;
    [SerializeField] public float playerReloadSpeed;
    [SerializeField] public int maxRooms;
    [SerializeField] public int bossFloor;
    /// <summary>
    /// Only actuallyNextFloor increments this, so a boss floor keeps the number of the dungeon
    /// floor before it.
    /// </summary>
    public int floor = 1;
    /// <summary>
    /// While either boss flag is set, loadFloor skips the pause, upgradeScreen does nothing and
    /// actuallyLoadFloor skips the difficulty step; actuallyNextFloor clears both.
    /// </summary>
    public bool onMinibossFloor;
    public bool onFinalbossFloor;
    #endregion

    #region protected variables
    protected bool maxRoomsReached = false;
    protected int playerHealth;
    protected float forceBar;
    public bool isInvinc;
    /// <summary>
    /// Compared with scaled Time.time in Update, so invincibility does not run out while
    /// Time.timeScale is 0.
    /// </summary>
    public float nextInvincTime;
    protected bool paused;
    protected bool inUpgradeScreen;
    #endregion
    /// <summary>
    /// Run time in unscaled seconds, counted only while the paused flag is clear.
    /// </summary>
    public float time;

    #region initiatlization
    void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (Instance != this) {
            Destroy(gameObject);
        }
        // Called on Instance rather than this, so the first scene and every later scene are faded
        // in by the surviving object; the duplicate is only removed at the end of the frame.
        Instance.loadFloor();
    }

    // initialize variables after Awake()
    void Start() {
        // Start runs once per object and only the first instance survives, so health and force are
        // read from PlayerStats once per run and then carried between floors.
        playerHealth = PlayerStats.Instance.PlayerHealth;
        forceBar = maxForceBar;
        SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
    }

    void quitGame() {
        Application.Quit();
    }
    #endregion
    void Update() {
        if (!paused) {
            time += Time.unscaledDeltaTime;
        }
        if (isInvinc && Time.time > nextInvincTime) {
            isInvinc = false;
        }
    }
    /// <summary>
    /// Only pushes the end time later; an earlier time leaves both fields unchanged.
    /// </summary>
    public void updateInvincTime(float time) {
        if (nextInvincTime < time) {
            nextInvincTime = time;
            isInvinc = true;
        }
    }
    /// <summary>
    /// Applies the paused flag to Time.timeScale, so callers set the flag first; setPaused alone
    /// stops the run timer but leaves time scale untouched.
    /// </summary>
    protected void pause() {
        if (paused) {
            Time.timeScale = 0f;
        }
        else {
            Time.timeScale = 1f;
        }
    }

    #region Sense
    public void pauseGame() {
        // Closing the upgrade screen clears paused, so the toggle below then opens the pause menu:
        // pausing from the upgrade screen swaps one overlay for the other.
        if (inUpgradeScreen) {
            upgradeScreen();
        }
        paused = !paused;
        if (paused) {
            Time.timeScale = 0f;
            GameObject.Find("Canvas").transform.Find("PauseMenu").gameObject.SetActive(true);
            GameObject.Find("Canvas").transform.Find("PauseMenu").GetComponent<MenuNav>().switchBack();
            SoundManager.Instance.pauseMusic();
        }
        else {
            Time.timeScale = 1f;
            // GameObject.Find only sees active objects, which holds here because pausing activated
            // the menu.
            GameObject.Find("PauseMenu").SetActive(false);
            SoundManager.Instance.unpauseMusic();
        }
    }

    public void upgradeScreen() {
        // Opening is also refused while the pause menu holds the game; closing ignores the pause
        // flag.
        if (onMinibossFloor || onFinalbossFloor) {
            return;
        }
        if (!inUpgradeScreen) {
            if (paused) {
                return;
            }
            paused = true;
            Time.timeScale = 0f;
            GameObject.Find("Canvas").transform.Find("Achievements").gameObject.SetActive(true);
            GameObject.Find("Canvas").transform.Find("Achievements").GetComponent<Achievements>().openUI();
        }
        else {
            paused = false;
            Time.timeScale = 1f;
            GameObject.Find("Achievements").GetComponent<Achievements>().closeUI();
            GameObject.Find("Achievements").SetActive(false);
        }
        inUpgradeScreen = !inUpgradeScreen;
    }

    public bool getPaused() {
        return paused;
    }

    public void setPaused(bool p) {
        paused = p;
    }

    /// <summary>
    /// Waits two thirds of the sense time in scaled seconds, then over time*20 frames moves each
    /// slowed value back by equal steps. changeValues holds the gap from current to original;
    /// factor/factorFull and playerFactor/playerFactorFull both reduce to 1/(time*20). Example:
    /// factor 2, time 3, enemySpeed 4 slowed to 2: wait 2 s, then 60 frames each add 2/60.
    /// </summary>
    protected IEnumerator deactivateSense(float factorFull, float playerEffect, float time, float[] origValues) {
        yield return new WaitForSeconds(time * 2f / 3);

        // gradually change instead of a sudden jump
        float[] changeValues = new float[] { origValues[0] - enemySpeed, origValues[1] - enemyBulletSpeed, origValues[2] - bulletSpeed, origValues[3] - enemyFireRate,
            origValues[4] - playerSpeed, origValues[5] - playerFireRate, 1f-1f/factorFull };
        // The pitch entry is the gap back to 1 after activateSense divided it: factor 2 leaves
        // 0.5, gap 0.5.
        float playerFactorFull = factorFull * playerEffect;
        float factor = 0f, playerFactor = 0f;
        // The step count is in frames, not seconds, so the ramp's duration depends on frame rate.
        for (int i = 0; i < time * 20; i++) {
            factor = factorFull / (time * 20);
            playerFactor = factor * playerEffect;

            enemySpeed += changeValues[0] * factor / factorFull;
            enemyBulletSpeed += changeValues[1] * factor / factorFull;
            bulletSpeed += changeValues[2] * playerFactor / playerFactorFull;
            enemyFireRate += changeValues[3] * factor / factorFull;

            playerSpeed += changeValues[4] * playerFactor / playerFactorFull;
            playerFireRate+= changeValues[5] * playerFactor / playerFactorFull;

            SoundManager.Instance.Pitch += changeValues[6] * factor / factorFull;

            // projectiles have already had their speed increased, so they can't gradually change with playerFactor
            GameObject[] enemyProjs = GameObject.FindGameObjectsWithTag("EnemyProjectile");
            GameObject[] playerProjs = GameObject.FindGameObjectsWithTag("Projectile");

            foreach (GameObject projectile in enemyProjs) {
                Vector2 vel = projectile.GetComponent<Rigidbody2D>().velocity.normalized;
                // Adds speed along the projectile's current direction, keeping its heading while
                // the speed gap closes.
                projectile.GetComponent<Rigidbody2D>().velocity += vel * changeValues[1] * factor / factorFull;
            }
            foreach (GameObject projectile in playerProjs) {
                Vector2 vel = projectile.GetComponent<Rigidbody2D>().velocity.normalized;
                projectile.GetComponent<Rigidbody2D>().velocity += vel * changeValues[2] * playerFactor / playerFactorFull;
            }
            yield return null;
        }
        // The hard reset clears float drift and the overshoot when time*20 is not whole and the
        // loop rounds up.
        enemySpeed = origValues[0];
        enemyBulletSpeed= origValues[1];
        bulletSpeed= origValues[2];
        enemyFireRate= origValues[3];
        playerSpeed= origValues[4];
        playerFireRate = origValues[5];
        SoundManager.Instance.Pitch = 1f;
    }
    #endregion
    #region Stat getters
    public GameObject[] getEnemyPrefabs() {
        return enemyPrefabs;
    }
    public float getBarrelSpawnFactor() {
        return barrelSpawnFactor;
    }
    public float getEnemySpawnFactor() {
        return enemySpawnFactor;
    }
    public float getEnemySpread() {
        return enemySpread;
    }
    public float getEnemyFireRate() {
        return enemyFireRate;
    }
    public float getBulletSpeed() {
        return bulletSpeed;
    }
    public float getEnemyBulletSpeed() {
        return enemyBulletSpeed;
    }
    public float getEnemySight() {
        return enemySight;
    }
    public float getEnemySpeed() {
        return enemySpeed;
    }
    public float getPlayerSpeed() {
        return playerSpeed;
    }
    public float getPlayerFireRate() {
        return playerFireRate;
    }
    public int getPlayerHealth() {
        return playerHealth;
    }
    public float getForceBar() {
        return forceBar;
    }
    /// <summary>
    /// Returns the int floor counter widened to float.
    /// </summary>
    public float getFloor() {
        return floor;
    }
    public UnityEngine.Tilemaps.Tile getExitTile() {
        return exitTile;
    }
    public UnityEngine.Tilemaps.Tile getFloorTile() {
        return floorTile;
    }
    public UnityEngine.Tilemaps.Tile getWallTile() {
        return wallTile;
    }
    public UnityEngine.Tilemaps.Tile getMinimapTile() {
        return minimapTile;
    }
    public UnityEngine.Tilemaps.Tile getExitMinimapTile() {
        return exitMinimapTile;
    }
    public Font getFont() {
        return font;
    }
    public int getMaxRooms() {
        return maxRooms;
    }
    public void setMaxRoomsReached(bool newBool) {
        maxRoomsReached = newBool;
    }
    public bool getMaxRoomsReached() {
        return maxRoomsReached;
    }
    #endregion
    #region Force
    /// <summary>
    /// All-or-nothing: with too little force the bar flashes and nothing is spent; exactly enough
    /// succeeds and leaves 0.
    /// </summary>
    public bool useForce(float amount) {
        if (forceBar < amount) {
            blinkBar();
            return false;
        }
        forceBar -= amount;
        return true;
    }

    public void restoreForce(float amount) {
        // Lifesteal heals 1 only if the bar is already exactly full before this gain: PlayerForce
        // 100, bar 100, amount 5 heals 1 and the bar stays 100; gains that fill it from below
        // never heal.
        if (forceBar == PlayerStats.Instance.PlayerForce && PlayerStats.Instance.LifestealEnabled && amount > 0) {
            getHealed(1);
        }
        // The gain is scaled by the multiplier, then capped at PlayerStats.PlayerForce.
        forceBar += amount * PlayerStats.Instance.ForceGainMultiplier;
        if (forceBar > PlayerStats.Instance.PlayerForce) {
            forceBar = PlayerStats.Instance.PlayerForce;
        }
    }
    #endregion
    #region testing
    public void enableUlt() {
        GameObject.Find("hero1").GetComponent<Abilities>().enableUlt();
    }
    /// <summary>
    /// Sets both the PlayerStats maxima and the live values, since getHealed and restoreForce cap
    /// against the PlayerStats ones.
    /// </summary>
    public void setGodMode() {
        PlayerStats.Instance.PlayerHealth = 9999;
        playerHealth = 9999;
        PlayerStats.Instance.PlayerForce = 9999;
        forceBar = 9999f;
        PlayerStats.Instance.PlayerEssence = 9999;
    }
    #endregion
    protected void blinkBar() {
        GameObject.Find("ForceBar").GetComponent<ForceBar>().flashRed();
    }

    #region Damage/health
    /// <summary>
    /// Each hit costs exactly one point and is ignored while invincible; a surviving hit shakes the
    /// screen and grants 1.5 s of invincibility.
    /// </summary>
    public void takeDamage() {
        if (!isInvinc) {
            playerHealth--;
            SoundManager.Instance.playSound(SoundManager.Sound.playerHit, GameObject.Find("hero1").transform.position);
            if (playerHealth <= 0) {
                die();
            }
            else {
                ScreenShake.Instance.shake(3f, 0.3f);
                StartCoroutine(invincible(1.5f));
            }
        }
    }
    public void getHealed(int amount) {
        playerHealth += amount;
        if (playerHealth > PlayerStats.Instance.PlayerHealth) {
            playerHealth = PlayerStats.Instance.PlayerHealth;
        }
    }

    /// <summary>
    /// Toggles sprite alpha every 0.1 s of scaled time, so blinking halts while paused. Alpha
    /// returns to 1 only when the player is not vanished, so a vanished player stays hidden; the
    /// end always restores alpha 1.
    /// </summary>
    protected IEnumerator invincible(float time) {
        float currTime = 0f;
        isInvinc = true;
        nextInvincTime = Time.time + time;
        float interval = 0.1f;
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        Color newColor = player.color;
        float nextInterval = 0f;
        while (currTime < time) {
            currTime += Time.deltaTime;
            if (currTime > nextInterval) {
                nextInterval = currTime + interval;
                if (newColor.a == 0f && !GameObject.Find("hero1").GetComponent<PlayerController>().isVanished()) {
                    newColor.a = 1f;
                }
                else {
                    newColor.a = 0f;
                }
                player.color = newColor;
            }
            yield return null;
        }
        newColor.a = 1f;
        player.color = newColor;
    }
    #endregion

    #region dungeon loading
    public void nextFloor() {
        paused = true;
        pause();
        // bossFloor/2 uses integer division: bossFloor 5 puts the miniboss after floor 2. On the
        // miniboss floor, whose number is unchanged, the flag check sends the next call to NEXT.
        if (floor == bossFloor/2 && !onMinibossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f, 1f, "MINIBOSS");
        }
        else if (floor == bossFloor && !onFinalbossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f, 1f, "FINALBOSS");
        }
        else {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f, 0.5f, "NEXT");
        }
    }
    /// <summary>
    /// StopAllCoroutines ends only coroutines on this object, such as a running invincibility
    /// blink; the sense ramp runs on SoundManager.
    /// </summary>
    public virtual void actuallyNextFloor() {
        paused = false;
        pause();
        floor += 1;
        isInvinc = false;
        onMinibossFloor = false;
        onFinalbossFloor = false;
        StopAllCoroutines();
        string sceneName = SceneManager.GetActiveScene().name;
        // The scene name needs a space: the part before the first one picks the scene set, so
        // "Cave Miniboss" loads "Cave Dungeon"; without a space IndexOf returns -1 and Substring
        // throws.
        int spaceIndex = sceneName.IndexOf(" ");
        SceneManager.LoadScene(sceneName.Substring(0, spaceIndex) + " Dungeon");
    }
    /// <summary>
    /// Unlike actuallyNextFloor, the floor counter is not incremented here.
    /// </summary>
    public virtual void actuallyLoadMiniboss() {
        paused = false;
        pause();
        isInvinc = false;
        onMinibossFloor = true;
        StopAllCoroutines();
        string sceneName = SceneManager.GetActiveScene().name;
        int spaceIndex = sceneName.IndexOf(" ");
        SceneManager.LoadScene(sceneName.Substring(0, spaceIndex) + " Miniboss");
    }
    public virtual void actuallyLoadFinalboss() {
        paused = false;
        pause();
        isInvinc = false;
        onFinalbossFloor = true;
        StopAllCoroutines();
        string sceneName = SceneManager.GetActiveScene().name;
        int spaceIndex = sceneName.IndexOf(" ");
        SceneManager.LoadScene(sceneName.Substring(0, spaceIndex) + " Finalboss");
    }

    /// <summary>
    /// Boss floors only fade in and leave the time scale as it is; dungeon floors stay paused until
    /// actuallyLoadFloor, and floor 1 also plays the spawn-in.
    /// </summary>
    protected void loadFloor() {
        if (onFinalbossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0f, 2f, "LOAD");
            return;
        }
        else if (onMinibossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0f, 2f, "LOAD");
            return;
        }
        if (floor == 1) {
            StartCoroutine(spawnIn());
        }

        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0f, 2f, "LOAD");
    }

    /// <summary>
    /// Waits in real time, so it proceeds while loadFloor holds time scale at 0.
    /// GetComponentsInChildren includes the player's own renderer, and shooting stays off until
    /// everything is visible again.
    /// </summary>
    IEnumerator spawnIn() {
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        player.GetComponent<Shooting>().enabled = false;

        Color tempColor = player.color;
        tempColor.a = 0;
        player.color = tempColor;
        foreach (SpriteRenderer weapon in player.gameObject.GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color weaponColor = weapon.color;
            weaponColor.a = 0;
            weapon.color = weaponColor;
        }

        yield return new WaitForSecondsRealtime(1.4f);

        GameObject spawnEffect = Instantiate(spawnEffectPrefab, player.transform.position, Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink);

        yield return new WaitForSecondsRealtime(0.5f);
        Destroy(spawnEffect);
        player.GetComponent<Shooting>().enabled = true;

        tempColor.a = 1;
        player.color = tempColor;
        foreach (SpriteRenderer weapon in player.gameObject.GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color weaponColor = weapon.color;
            weaponColor.a = 1;
            weapon.color = weaponColor;
        }
    }

    public void actuallyLoadFloor() {
        if (onMinibossFloor || onFinalbossFloor) {
            return;
        }
        paused = false;
        pause();
        // Difficulty compounds per dungeon floor because this object persists: spawn factor ×1.2
        // capped at 1, maxRooms 10 → 13 → 16.
        enemySpawnFactor = Mathf.Clamp01(enemySpawnFactor * 1.2f);
        maxRooms = (int)(maxRooms *1.2f) +1;
    }
    protected void die() {
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f, 1.5f, "DEATH");
    }
    /// <summary>
    /// Unpauses before loading so the Death scene runs at normal time scale. Destroying Instance
    /// lets the next scene's LevelInfo take over, since Unity's == treats a destroyed object as
    /// null.
    /// </summary>
    public void actuallyDie() {
        paused = false;
        pause();
        Destroy(PlayerStats.Instance.gameObject);
        Destroy(Instance.gameObject);
        Destroy(gameObject);
        SceneManager.LoadScene("Death");
        SoundManager.Instance.stopMusic();
    }
    #endregion
    #region abilities

    public void activateSense(float factor, float time) {
        // player does not change as much during sense so shooting doesn't become much more powerful than normal
        float playerEffect = 1f / 3;
        float[] origValues = new float[] { enemySpeed, enemyBulletSpeed, bulletSpeed, enemyFireRate, playerSpeed, playerFireRate, 1f };
        // Example with factor 2: enemy values and pitch are halved, while player values are
        // divided by 2/3, which raises them by half.
        enemySpeed /= factor;
        enemyBulletSpeed /= factor;
        bulletSpeed /= (factor * playerEffect);
        enemyFireRate /= factor;
        playerSpeed /= (factor * playerEffect);
        playerFireRate /= (factor * playerEffect);
        SoundManager.Instance.Pitch /= factor;

        GameObject[] enemyProjs = GameObject.FindGameObjectsWithTag("EnemyProjectile");
        GameObject[] playerProjs = GameObject.FindGameObjectsWithTag("Projectile");
        foreach (GameObject projectile in enemyProjs) {
            projectile.GetComponent<Rigidbody2D>().velocity /= factor;
        }
        foreach (GameObject projectile in playerProjs) {
            // Player projectiles use the same divisor as the player stats, factor * 1/3.
            projectile.GetComponent<Rigidbody2D>().velocity /= factor * (playerEffect);
        }
        // on the SoundManager, which a floor change does not stop, so the values still come back
        SoundManager.Instance.StartCoroutine(deactivateSense(factor, playerEffect, time, origValues));
    }

    #endregion
}
