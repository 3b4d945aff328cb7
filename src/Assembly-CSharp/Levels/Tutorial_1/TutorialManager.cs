/*
 * Runs the tutorial as a numbered phase machine. Update polls the current phase every frame for
 * its exit condition: dialogue finished, the player passing an x threshold, enemies destroyed, or
 * barrels placed. When the condition holds, it calls changePhase, which does that phase's one-time
 * setup. Dialogue phases go through setToTextScene, which locks the camera, revokes the player's
 * permissions and starts a text block; the next action phase grants the permissions back. Player
 * scripts read those permissions through the canPlayer... getters. Phase 31 ends the level by
 * fading out with "NEXT", which leads to actuallyNextFloor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialManager : LevelInfo
{
    /// <summary>
    /// Static handle that TutorialShooting and the other tutorial scripts use to reach the
    /// permission getters; Awake sets it alongside LevelInfo.Instance.
    /// </summary>
    public static TutorialManager TutInstance;
    public GameObject cameraPos;
    private CameraTarget cameraTarget;
    public GameObject player;
    public GameObject forceBarUI;
    /// <summary>
    /// The doors, enemies, rooms, barrels and unknowns lists are all used by fixed index, so order
    /// matters. The code needs at least 5 doors, 7 enemies, 5 rooms, 3 barrels and 4 unknowns.
    /// </summary>
    public List<GameObject> doors;
    public List<GameObject> enemies;
    public List<GameObject> barrels;
    public List<GameObject> rooms;
    public GameObject explosiveBarrel;
    public List<GameObject> unknowns;
    public Vector3 exitPos;
    /// <summary>
    /// Stays -1 until startTutorial runs, and Update has no branch for -1, so nothing is polled
    /// during the first 0.4 s.
    /// </summary>
    private int phase = -1;
    /// <summary>
    /// One-shot latch for the door-and-enemy trigger inside a phase; changePhase sets it back to
    /// true on every transition.
    /// </summary>
    private bool firstTime = true;
    private bool playerMobile = false;
    private bool canShoot = false;
    private bool canDrag = false;
    private bool canTeleport = false;
    private bool canRecall = false;
    private bool canWeaponAbility = false;
    private bool canUseAll = false;
    private bool canViewUpgrades = false;
    private bool canLookWhileImmobile = false;
    /// <summary>
    /// One-shot latch for revealing the next room once the player crosses a corridor threshold;
    /// changePhase also resets it.
    /// </summary>
    private bool enteredCorridor = false;
    /// <summary>
    /// Absolute Time.time deadline, set on entering phase 16.
    /// </summary>
    private float waitTime = 0f;
    /// <summary>
    /// Latches to true during phase 25 once the player has bought any upgrade; it is never cleared.
    /// </summary>
    private bool upgraded = false;

    /// <summary>
    /// Claims the LevelInfo and TutorialManager singleton slots independently, and keeps this
    /// object alive across scene loads. Any later copy destroys its own GameObject.
    /// </summary>
    private void Awake()
    {
        if (LevelInfo.Instance == null)
        {
            LevelInfo.Instance = this;
            DontDestroyOnLoad(this);
        }

        else
        {
            if (LevelInfo.Instance != this)
            {
                Destroy(this.gameObject);
            }
        }

        if (TutInstance == null) 
        {
            TutInstance = this;
            DontDestroyOnLoad(this);
        }
        
        else
        {
            if (TutInstance != this)
            {
                Destroy(this.gameObject);
            }
        }
    }
    /// <summary>
    /// Resets the floor to 0 and copies health and force from PlayerStats into the inherited
    /// LevelInfo fields. It locks the camera, seals every door except doors[4], and hides all
    /// enemies and all rooms except rooms[0]. The tutorial itself starts 0.4 s later.
    /// </summary>
    void Start()
    {
        LevelInfo.Instance.floor = 0;
        playerHealth = PlayerStats.Instance.PlayerHealth;
        forceBar = PlayerStats.Instance.PlayerForce;

        SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
        cameraTarget = cameraPos.GetComponent<CameraTarget>();
        cameraTarget.setMovement(false);
        foreach (GameObject door in doors)
        {
            door.GetComponent<Door>().changeState("NEVER");
        }

        doors[4].GetComponent<Door>().changeState("ACTIVE");

        foreach (GameObject enemy in enemies)
        {
            enemy.SetActive(false);
        }

        foreach (var room in rooms)
        {
            room.SetActive(false);
        }

        rooms[0].SetActive(true);
        // The starting room's Filter child stays hidden until startTutorial turns it back on.
        rooms[0].transform.Find("Filter").gameObject.SetActive(false);
        loadFloor();
        // Invoke finds the method by its string name, so renaming startTutorial would quietly stop
        // the tutorial from starting.
        Invoke("startTutorial", 0.4f);
    }

    /// <summary>
    /// Enters phase 0, which opens the first dialogue, and restores the room filter that Start hid.
    /// </summary>
    void startTutorial() {
        changePhase(0);
        rooms[0].transform.Find("Filter").gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        // Every even-looking "wait for text" branch in this method works the same way: it advances
        // as soon as TextManager stops texting.
        if (phase == 0)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(1);
            }
        }

        else if (phase == 1)
        {
            // The thresholds are tested from the farthest down, so only the farthest one passed
            // takes effect. At x = 10.7 the doors close and enemies[0] appears; at x = 12 the
            // phase ends.
            if (player.transform.position.x > 11.5f)
            {
                changePhase(2);
            }

            else if (player.transform.position.x > 10f)
            {
                // Without firstTime, the doors and enemy would be re-activated on every frame the
                // player spends between 10 and 11.5.
                if (firstTime)
                {
                    doors[0].GetComponent<Door>().changeState("ACTIVE");
                    doors[1].GetComponent<Door>().changeState("ACTIVE");
                    enemies[0].SetActive(true);
                    firstTime = false;
                }
            }

            else if (player.transform.position.x > 5.67f)
            {
                // Reveals rooms[1] once the player is past 5.67, and only once per phase thanks to
                // enteredCorridor.
                if (!enteredCorridor)
                {
                    rooms[1].SetActive(true);
                    enteredCorridor = true;
                }
            }
        }
        
        else if (phase == 2)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(3);
            }
        }

        else if (phase == 3)
        {
            // Reaching x 25.85 reveals rooms[2] and moves on to phase 5. Dropping below y -2.5
            // first sends the player to phase 4, which shows a text and then returns to phase 3.
            if (player.transform.position.x > 25.85f)
            {
                if (!enteredCorridor)
                {
                    rooms[2].SetActive(true);
                    enteredCorridor = true;
                }
                changePhase(5);
            }

            else if (player.transform.position.y < -2.5f)
            {
                changePhase(4);
            }
        }

        else if (phase == 4) 
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(3);
            }
        }

        else if (phase == 5) 
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(6);
            }
        }

        else if (phase == 6)
        {
            // Waits for enemies[0] to be Destroyed rather than just deactivated, since Unity's ==
            // null test is only true for destroyed objects. Clearing it rewards 5 essence.
            if (enemies[0] == null) {
                changePhase(7);
                PlayerStats.Instance.PlayerEssence += 5;
            }
        }

        else if (phase == 7) 
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(8);
            }
        }

        else if (phase == 8) 
        {
            // Close doors after triggering
            if (player.transform.position.x > 32f)
            {
                changePhase(9);
            }

            else if (player.transform.position.x > 30.5f)
            {
                // Crossing x 30.5 seals doors[2] and wakes enemies 1 to 3; passing 32 moves on to
                // the dialogue in phase 9.
                if (firstTime)
                {
                    doors[2].GetComponent<Door>().changeState("ACTIVE");
                    enemies[1].SetActive(true);
                    enemies[2].SetActive(true);
                    enemies[3].SetActive(true);
                    firstTime = false;
                }
            }
        }

        else if (phase == 9)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(10);
            }
        }
        
        else if (phase == 10)
        {
            // Walking past 33.5 before the barrels are lined up triggers the phase 11 reminder,
            // which pushes the player back to 33.25.
            if (player.transform.position.x > 33.5f)
            {
                changePhase(11);
            }

            // The barrels count as aligned only if every barrel is within 0.75 of x = 35 and
            // within 1.5 of y = -0.5. For example, (35.5, 0.8) passes and (36, -0.5) fails. If
            // both checks succeed in the same frame, the later changePhase(12) wins.
            bool aligned = true;
            foreach (GameObject barrel in barrels)
            {
                if (Mathf.Abs(barrel.transform.position.x - 35f) > 0.75f || Mathf.Abs(barrel.transform.position.y + 0.5f) > 1.5f)
                {
                    aligned = false;
                }
            }

            if (aligned)
            {
                changePhase(12);
            }
        }

        else if (phase == 11)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(10);
            }
        }

        else if (phase == 12)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(13);
            }
        }

        else if (phase == 13)
        {
            // Waits until TutorialEnemy reports finishedMoving on each of enemies 1 to 3.
            bool finished = true;
            for (int i = 1; i < 4; i++)
            {
                if (!enemies[i].GetComponent<TutorialEnemy>().finishedMoving)
                {
                    finished = false;
                }
            }

            if (finished)
            {
                changePhase(14);
            }
        }

        else if (phase == 14)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(15);
            }
        }

        else if (phase == 15)
        {
            // The condition holds whenever the barrel's x is below 38.5 and its y below 1.0. At
            // that point the barrel explodes, enemies 1 to 3 that still exist take 10 damage,
            // barrels[1] breaks with a glass sound, and the player gains 25 essence.
            if (explosiveBarrel.transform.position.x - 38f < 0.5f && explosiveBarrel.transform.position.y + 0.5f < 1.5f)
            {
                ExplBarrel exp = explosiveBarrel.GetComponent<ExplBarrel>();
                exp.setInvincibility(false);
                exp.getHit(1);

                for (int i = 1; i < 4; i++)
                {
                    if (enemies[i] != null)
                    {
                        enemies[i].GetComponent<Enemy>().getHit(10, true);
                    }
                }    
                
                SoundManager.Instance.playSound(SoundManager.Sound.glassBreak, barrels[1].transform.position);
                barrels[1].SetActive(false);
                
                changePhase(16);
                PlayerStats.Instance.PlayerEssence += 25;
            }
        }

        else if (phase == 16)
        {
            // Delay at beginning before people die
            if (Time.time > waitTime)
            {
                // Phase 16 gives the explosion 1.5 s before the next dialogue starts.
                changePhase(17);
            }
        }

        else if (phase == 17)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(18);
            }
        }

        else if (phase == 18)
        {
            if (player.transform.position.x > 37f)
            {
                changePhase(19);
            }
        }

        else if (phase == 19)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(20);
            }
        }
        
        else if (phase == 20)
        {
            // The thresholds run from the farthest down. Past 68.75, rooms[3] is revealed; past
            // 74, doors[3] seals and enemies 4 to 6 appear; past 75, the dialogue in phase 21
            // starts.
            if (player.transform.position.x > 75f)
            {
                // Run text when player gets a little further
                changePhase(21);
            }

            else if (player.transform.position.x > 74f)
            {
                if (firstTime)
                {
                    doors[3].GetComponent<Door>().changeState("ACTIVE");
                    enemies[4].SetActive(true);
                    enemies[5].SetActive(true);
                    enemies[6].SetActive(true);
                    firstTime = false;
                }
            }

            else if (player.transform.position.x > 68.75f)
            {
                if (!enteredCorridor)
                {
                    rooms[3].SetActive(true);
                    enteredCorridor = true;
                }
            }
        }

        else if (phase == 21)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(22);
            }
        }

        else if (phase == 22)
        {
            // The fight is over only when each of enemies 4 to 6 has been Destroyed; that moves to
            // phase 24 and awards 25 essence.
            bool dead = true;
            for (int i = 4; i < 7; i++)
            {
                if (enemies[i] != null)
                {
                    dead = false;
                }
            }

            if (dead)
            {
                changePhase(24);
                PlayerStats.Instance.PlayerEssence += 25;
            }
            
            // Run text if player hasn't run around enough
            if (player.transform.position.x > 76f && !dead)
            {
                changePhase(23);
            }
        }

        else if (phase == 23)
        {
            if (!TextManager.Instance.texting)
            {   
                changePhase(22);
            }
        }

        else if (phase == 24)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(25);
            }
        }

        else if (phase == 25)
        {
            // The exit at x 80 leads to phase 26 only after an upgrade. Otherwise phase 251 shows
            // a reminder, moves the player back 0.25 and returns here.
            if (player.transform.position.x > 80f)
            {
                if (!upgraded)
                {
                    changePhase(251);
                }

                else
                {
                    changePhase(26);
                }
            }

            else
            {
                // Any purchased health, speed or force level latches upgraded. The check only runs
                // while the player is at or before x 80.
                if (PlayerStats.Instance.HealthLevels + PlayerStats.Instance.SpeedLevels + PlayerStats.Instance.ForceLevels >= 1)
                {
                    upgraded = true;
                }
            }
        }

        else if (phase == 251)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(25);
            }
        }

        else if (phase == 26)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(27);
            }
        }

        else if (phase == 27)
        {
            // Waits for the player to come back into the band where x is between 0.5 and 5 away
            // from 0, on either side.
            if (Mathf.Abs(player.transform.position.x) > 0.5f && Mathf.Abs(player.transform.position.x) < 5f)
            {
                changePhase(28);
            } 
        }

        else if (phase == 28)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(29);
            }
        }

        else if (phase == 29)
        {
            // Going left, passing -5.67 reveals rooms[4] and passing -12 starts the phase 30
            // dialogue.
            if (player.transform.position.x < -12f)
            {
                changePhase(30);
            }

            else if (player.transform.position.x < -5.67f)
            {
                if (!enteredCorridor)
                {
                    rooms[4].SetActive(true);
                    enteredCorridor = true;
                }
            }
        }

        else if (phase == 30)
        {
            if (!TextManager.Instance.texting)
            {
                changePhase(31);
            }
        }

        else if (phase == 31)
        {
            // The vector equals the player's offset from exitPos + (0.5, 0.5); the exit fires
            // within 1 unit of that point. With exitPos (-20, 3) the target is (-19.5, 3.5). The
            // game then pauses and fades to black over 0.5 s, and FadeScreen calls
            // actuallyNextFloor.
            if ((player.transform.position - exitPos + new Vector3(-0.5f, -0.5f)).magnitude < 1f)
            {
                paused = true;
                pause();
                GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f, 0.5f, "NEXT");
            }
        }
    }

    /// <summary>
    /// Sets the new phase and performs its one-time setup. It resets firstTime and enteredCorridor
    /// so each phase's one-shot triggers are fresh. Phase numbers without a branch only change the
    /// value.
    /// </summary>
    void changePhase(int newPhase)
    {
        phase = newPhase;
        firstTime = true;
        enteredCorridor = false;
        
        if (phase == 0)
        {
            setToTextScene(0);
        }

        else if (phase == 1)
        {
            // Phase 1 grants movement only; shooting and abilities stay off until later phases.
            cameraTarget.setMovement(true);
            playerMobile = true;
        }

        else if (phase == 2)
        {
            setToTextScene(1);
            unknowns[1].SetActive(true);
        }

        else if (phase == 3)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
        }

        else if (phase == 4)
        {
            setToTextScene(2);
            // Snaps the player to y -2.25, just above the -2.5 fall threshold, so going back to
            // phase 3 does not immediately fire the fall again.
            player.transform.position = new Vector3(player.transform.position.x, -2.25f, 0f);
        }

        else if (phase == 5)
        {
            setToTextScene(3);
        }

        else if (phase == 6)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            // canShoot only turns true 0.2 s after the phase starts, so shoot input in that window
            // is ignored. TutorialShooting.allowShooting reveals the weapon and its ammo UI.
            Invoke("allowShooting", 0.2f);
            player.GetComponent<TutorialShooting>().allowShooting();
        }

        else if (phase == 7)
        {
            setToTextScene(4);
        }

        else if (phase == 8)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            // Reopens the first two doors that phase 1 sealed.
            doors[0].GetComponent<Door>().changeState("IDLE");
            doors[1].GetComponent<Door>().changeState("IDLE");
        }

        else if (phase == 9)
        {
            setToTextScene(5);
        }

        else if (phase == 10)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            canDrag = true;
            // Shows the force bar and refills force to the PlayerStats maximum before dragging is
            // first allowed.
            enableAbilities();
            player.GetComponent<TutorialAbilities>().allowDragging();
        }

        else if (phase == 11)
        {
            setToTextScene(6);            
            // Puts the player back at x 33.25, just short of the 33.5 line that triggered this
            // reminder.
            player.transform.position = new Vector3(33.25f, player.transform.position.y);
        }

        else if (phase == 12)
        {
            setToTextScene(7);
            // Snaps the three barrels into a fixed wall and freezes their position and rotation,
            // so they stay put during the enemy sequence.
            barrels[0].transform.position = new Vector3(34.5f, 0.25f, 0f);
            barrels[1].transform.position = new Vector3(35.25f, -0.5f, 0f);
            barrels[2].transform.position = new Vector3(34.5f, -1.25f, 0f);
            foreach (GameObject barrel in barrels)
            {
                barrel.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                barrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezePositionX;
            }
        }

        else if (phase == 13)
        {
            // The camera is free but the player stays immobile, because setToTextScene cleared
            // playerMobile. Enemies 1 to 3 are switched on and their position is unfrozen.
            cameraTarget.setMovement(true);
            for (int i = 1; i < 4; i++)
            {
                enemies[i].GetComponent<TutorialEnemy>().turnedOn = true;
                enemies[i].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            }
            canLookWhileImmobile = true;
        }

        else if (phase == 14)
        {
            setToTextScene(8);
        }

        else if (phase == 15)
        {
            cameraTarget.setMovement(true);
            canDrag = true;
            // Unfreezes the explosive barrel's position; dragging is the only permission granted
            // here.
            explosiveBarrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        else if (phase == 16)
        {
            // Sets the deadline that phase 16's Update branch waits for.
            waitTime = Time.time + 1.5f;
        }

        else if (phase == 17)
        {
            setToTextScene(9);
            canLookWhileImmobile = false;
        }

        else if (phase == 18)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            // Reopens doors[2], unfreezes the barrels and shows unknowns[2].
            doors[2].GetComponent<Door>().changeState("IDLE");
            foreach (GameObject barrel in barrels)
            {
                barrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            }
            unknowns[2].SetActive(true);
        }

        else if (phase == 19)
        {
            setToTextScene(10);
        }

        else if (phase == 20)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            player.GetComponent<TutorialAbilities>().allowTeleporting();
        }

        else if (phase == 21)
        {
            setToTextScene(11);
        }

        else if (phase == 22)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            player.GetComponent<TutorialAbilities>().allowWeaponAbility();
        }

        else if (phase == 23)
        {
            setToTextScene(12);
            // Moves the player back 0.25 so they are below the x 76 line again.
            player.transform.position -= new Vector3(0.25f, 0f, 0f);
        }

        else if (phase == 24)
        {
            setToTextScene(13);
        }

        else if (phase == 25)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canViewUpgrades = true;
        }

        else if (phase == 251)
        {
            // Moves the player back 0.25 so they are below the x 80 line that triggered this
            // reminder.
            player.transform.position -= new Vector3(0.25f, 0f, 0f);
            setToTextScene(14);
        }

        else if (phase == 26)
        {
            // Opens doors[3] once the upgrade requirement is met.
            doors[3].GetComponent<Door>().changeState("IDLE");
            setToTextScene(15);
        }

        else if (phase == 27)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canRecall = true;
            canViewUpgrades = true;
            player.GetComponent<TutorialAbilities>().allowRecalling();
            // Opens doors[4], the only door that Start left active.
            doors[4].GetComponent<Door>().changeState("IDLE");
            unknowns[3].SetActive(true);
        }

        else if (phase == 28)
        {
            setToTextScene(16);
        }

        else if (phase == 29)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canRecall = true;
            canViewUpgrades = true;
        }

        else if (phase == 30)
        {
            setToTextScene(17);
        }

        else if (phase == 31)
        {
            cameraTarget.setMovement(true);
            playerMobile = true;
            Invoke("allowShooting", 0.2f);
            canDrag = true;
            canTeleport = true;
            canWeaponAbility = true;
            canRecall = true;
            canViewUpgrades = true;
        }
    }

    /// <summary>
    /// Called only through Invoke by its string name.
    /// </summary>
    void allowShooting()
    {
        canShoot = true;
    }

    /// <summary>
    /// Freezes the camera and clears every permission except canLookWhileImmobile, turns the player
    /// around and starts the dialogue block. ind indexes TextRepository.TutorialText, so it must be
    /// within that array.
    /// </summary>
    private void setToTextScene(int ind)
    {
        cameraTarget.setMovement(false);
        playerMobile = false;
        canShoot = false;
        canDrag = false;
        canTeleport = false;
        canWeaponAbility = false;
        canRecall = false;
        canViewUpgrades = false;
        player.GetComponent<TutorialController>().changeFaceDir(-180f);
        TextManager.Instance.setSentences(TextRepository.TutorialText[ind]);
        TextManager.Instance.startText();
    }

    /// <summary>
    /// Shows the force bar UI and resets the inherited force value to the player's full maximum.
    /// </summary>
    void enableAbilities()
    {
        forceBarUI.SetActive(true);
        forceBar = PlayerStats.Instance.PlayerForce;
    }

    /// <summary>
    /// The getters below are read every frame by the player-side tutorial scripts to decide which
    /// inputs to honour.
    /// </summary>
    public bool isPlayerMobile()
    {
        return playerMobile;
    }

    public bool canPlayerShoot()
    {
        return canShoot;
    }

    public bool canPlayerDrag()
    {
        return canDrag;
    }

    public bool canPlayerTeleport() 
    {
        return canTeleport;
    }

    public bool canPlayerRecall()
    {
        return canRecall;
    }

    public bool canPlayerUseAll()
    {
        return canUseAll;
    }

    public bool canPlayerWeaponAbility()
    {
        return canWeaponAbility;
    }

    public bool canPlayerLookWhileImmobile()
    {
        return canLookWhileImmobile;
    }

    public bool canPlayerViewUpgrades()
    {
        return canViewUpgrades;
    }

    /// <summary>
    /// Loads the next scene by build index, then removes the singleton components and finally this
    /// whole GameObject, which DontDestroyOnLoad had kept alive.
    /// </summary>
    public override void actuallyNextFloor()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        Destroy(TutInstance);
        Destroy(LevelInfo.Instance);
        Destroy(TextManager.Instance);
        Destroy(gameObject);
    }
}
