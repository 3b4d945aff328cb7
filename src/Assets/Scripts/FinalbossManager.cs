/*
 * Runs a fight against two bosses, reusing the room logic of the base classes but doubling the
 * setup: each boss gets its own health bar, animator facing and weapon, and both weapons stay
 * hidden until the intro ends. openingSequence pauses play and starts healthIncrease, which fills
 * both bars and, partway through, starts cameraPan. That pan unpauses play, enables the weapons
 * and sets started. The fight ends only when both bars reach 0. After defeat, Update adds a
 * one-time dialogue scene near the exit on top of the base exit handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

public class FinalbossManager : MinibossManager
{
    public static FinalbossManager FinInstance;
    public Slider bossHealth2;
    public GameObject boss2;
    public GameObject bossWeapon2;
    private bool textScened;

    private void Awake()
    {
        // Sets the shared Instance used by base-class callers, and FinInstance for typed access to
        // this class.
        Instance = this;
        FinInstance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        Pathfinding.Instance.generateArray(bossRoom.transform.Find("Minimap").GetComponent<UnityEngine.Tilemaps.Tilemap>());
        boss.GetComponent<Boss>().setHealth((int)bossHealth.maxValue);
        boss.GetComponent<Animator>().SetFloat("faceDir", 1f);

        // Each weapon is found as a FireObject child and kept off until cameraPan turns it on.
        bossWeapon = boss.transform.Find("FireObject").gameObject;
        bossWeapon.SetActive(false);

        boss2.GetComponent<Boss>().setHealth((int)bossHealth2.maxValue);
        boss2.GetComponent<Animator>().SetFloat("faceDir", 1f);

        bossWeapon2 = boss2.transform.Find("FireObject").gameObject;
        bossWeapon2.SetActive(false);

        openingSequence();
        bossRoom.transform.Find("Filter").gameObject.SetActive(false);
        SoundManager.Instance.playMusic(SoundManager.Music.boss);

        Debug.Log("hello");
        player.GetComponent<Abilities>().canUseRecall = false;
        if (PlayerStats.Instance.UltEnabled)
        {
            player.GetComponent<Abilities>().enableUlt();
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (defeated)
        {
            if ((player.transform.position - exitPos + new Vector3(-0.5f, -0.5f, 0f)).magnitude < 1f)
            {
                if (!goingNext)
                {
                    LevelInfo.Instance.nextFloor();
                    goingNext = true;
                    SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
                }
            }
            else
            {
                if (!inCorridor)
                {
                    if (player.transform.position.y > 13)
                    {
                        inCorridor = true;
                        exitRoom.SetActive(true);
                    }
                }
                else if ((player.transform.position - exitPos).magnitude < 3f && !textScened)
                {
                    textScened = true;
                    player.GetComponent<PlayerController>().immobilize(-1f);
                    TextManager.Instance.setSentences(TextRepository.DevText[0]);
                    TextManager.Instance.startText();
                    cameraTarget.GetComponent<CameraTarget>().setMovement(false);
                }
            }

            // This check repeats on every frame after the text ends, mobilizing the player and
            // resuming the camera each time.
            if (textScened && !TextManager.Instance.texting)
            {
                player.GetComponent<PlayerController>().mobilize();
                cameraTarget.GetComponent<CameraTarget>().setMovement(true);
            }
        }
    }

    public override void openingSequence()
    {
        LevelInfo.Instance.setPaused(true);
        cameraTarget.GetComponent<CameraTarget>().enabled = false;
        // Both bars start empty so healthIncrease can fill them.
        bossHealth.value = 0;
        bossHealth2.value = 0;
        
        // The camera starts at the midpoint between the two bosses.
        cameraTarget.transform.position = (boss.transform.position + boss2.transform.position) / 2;

        StartCoroutine(healthIncrease());
    }

    protected override IEnumerator cameraPan()
    {
        CinemachineVirtualCamera vcam = GameObject.Find("Virtual Camera").GetComponent<CinemachineVirtualCamera>();
        // The loop runs for 3 seconds but the position uses i / 4.5, so the target covers about
        // two thirds of the way to the player before CameraTarget takes over.
        for (float i = 0; i < 3f; i += Time.unscaledDeltaTime)
        {
            cameraTarget.transform.position = Vector3.Lerp((boss.transform.position + boss2.transform.position) / 2, player.transform.position, i / 4.5f);
            // Zoom lerps from 2 to 4 over 3 seconds but is held at 2.5 or more. It stays at 2.5
            // until i reaches 0.75, where the lerp itself gives 2.5.
            vcam.m_Lens.OrthographicSize = Mathf.Max(2.5f, Mathf.Lerp(2f, 4f, i / 3));
            yield return null;
        }

        started = true;
        LevelInfo.Instance.setPaused(false);
        // Snaps to the final size, since the loop stops just short of i = 3.
        vcam.m_Lens.OrthographicSize = 4f;
        cameraTarget.GetComponent<CameraTarget>().enabled = true;

        bossWeapon.SetActive(true);
        boss.GetComponent<Animator>().Play("idle");
        bossWeapon2.SetActive(true);
        boss2.GetComponent<Animator>().Play("idle");
    }

    protected override IEnumerator healthIncrease()
    {
        // Uses a realtime wait because play is paused during the intro.
        yield return new WaitForSecondsRealtime(1.5f);
        bool panStarted = false;
        boss.GetComponent<Animator>().Play("mb_open");
        boss2.GetComponent<Animator>().Play("mb_open");
        for (float i = 0; i < 3f; i += Time.unscaledDeltaTime)
        {
            // Values are truncated to whole numbers; with maxValue 100, i = 1.5 gives 50.
            bossHealth.value = (int)Mathf.Lerp(0, bossHealth.maxValue, i / 3);
            bossHealth2.value = (int)Mathf.Lerp(0, bossHealth2.maxValue, i / 3);
            // The camera pan starts once, halfway through the fill, and runs alongside the rest of
            // it.
            if (!panStarted && i > 1.5f)
            {
                panStarted = true;
                StartCoroutine(cameraPan());
            }
            yield return null;
        }

        // Sets the exact maxima, since the loop ends before i reaches 3.
        bossHealth.value = bossHealth.maxValue;
        bossHealth2.value = bossHealth2.maxValue;
    }

    public override void setDefeated(bool b)
    {
        defeated = b;
        if (defeated)
        {
            LevelInfo.Instance.setPaused(true);
            player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            SoundManager.Instance.stopMusic();

            cameraTarget.GetComponent<CameraTarget>().enabled = false;
            // A destroyed Unity object compares equal to null, so the camera goes to boss2 once
            // the first boss is gone.
            if (boss != null)
            {
                cameraTarget.transform.position = boss.transform.position;
            }
            else
            {
                cameraTarget.transform.position = boss2.transform.position;
            }

            StartCoroutine(endingPan());
        }
    }

    protected override IEnumerator endingPan()
    {
        door.GetComponent<Door>().changeState("IDLE");
        BulletPool.Instance.despawnAll("EnemyBullet");

        Vector3 orig = cameraTarget.transform.position;
        for (float i = 0f; i < 2f; i += Time.unscaledDeltaTime)
        {
            cameraTarget.transform.position = Vector3.Lerp(orig, player.transform.position, i / 2f);
            yield return null;
        }

        // upgrade is inherited; when it is set, the player's weapon is swapped before the heal.
        if (upgrade != null)
        {
            player.GetComponent<Shooting>().swapWeapon(upgrade);
        }

        LevelInfo.Instance.getHealed(PlayerStats.Instance.PlayerHealth);
        yield return new WaitForSecondsRealtime(0.8f);

        LevelInfo.Instance.setPaused(false);

        unknown.SetActive(true);
        bossRoom.transform.Find("Filter").gameObject.SetActive(true);

        cameraTarget.GetComponent<CameraTarget>().enabled = true;
    }

    public override void setEnemyHealth(int health)
    {
        bossHealth.value = health;
        // Defeat needs both bars at 0; otherwise a bar at 0 is only hidden. Slider clamps values
        // into its range, so with a minimum of 0 a negative health reads as 0 and still counts.
        if (bossHealth.value == 0 && bossHealth2.value == 0)
        {
            setDefeated(true);
            bossHealth.gameObject.SetActive(false);
        }
        else
        {
            if (bossHealth.value == 0)
            {
                bossHealth.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Mirror of setEnemyHealth for the second boss's bar.
    /// </summary>
    public void setEnemyHealth2(int health)
    {
        bossHealth2.value = health;
        if (bossHealth.value == 0 && bossHealth2.value == 0)
        {
            setDefeated(true);
            bossHealth2.gameObject.SetActive(false);
        }
        else
        {
            if (bossHealth2.value == 0)
            {
                bossHealth2.gameObject.SetActive(false);
            }
        }
    }

    public override void setMaxEnemyHealth(int health)
    {
        // Only the first bar changes; the second keeps whatever maximum it already has.
        bossHealth.maxValue = health;
        bossHealth.value = health;
    }
}
