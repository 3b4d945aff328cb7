/*
 * Runs a boss-fight room as a singleton. On start it sets up pathfinding and the boss's health; it
 * tracks the boss bar through setEnemyHealth; and on defeat it pauses play, pans the camera from
 * the boss back to the player, heals the player and unpauses. After defeat, Update watches the
 * player's position: it activates the exit room once the player moves past y 13 and moves to the
 * next floor when the player reaches the exit. openingSequence, setDefeated, endingPan and the
 * health setters are virtual so subclasses can change the intro and ending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

public class BossManager : MonoBehaviour
{
    public static BossManager Instance;
    public GameObject bossRoom, door, unknown, player, exitRoom;
    public Vector3 exitPos;
    public GameObject boss;
    public Slider bossHealth;
    public GameObject cameraTarget;
    public bool started;
    /// <summary>
    /// Set by setDefeated; Update does nothing until it is true.
    /// </summary>
    protected bool defeated;
    protected bool inCorridor;
    /// <summary>
    /// Guards nextFloor so it runs once, even though the player stays in range for many frames.
    /// </summary>
    protected bool goingNext;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        // The pathfinding grid is built from the room's Minimap tilemap, so that child must exist.
        Pathfinding.Instance.generateArray(bossRoom.transform.Find("Minimap").GetComponent<UnityEngine.Tilemaps.Tilemap>());
        boss.GetComponent<Boss>().setHealth((int)bossHealth.maxValue);

        // Empty here; subclasses override it to play an intro.
        openingSequence();
        bossRoom.transform.Find("Filter").gameObject.SetActive(false);
        SoundManager.Instance.playMusic(SoundManager.Music.boss);

        player.GetComponent<Abilities>().canUseRecall = false;
        if (PlayerStats.Instance.UltEnabled)
        {
            player.GetComponent<Abilities>().enableUlt();
        }
    }

    public virtual void openingSequence()
    {
        
    }


    // Update is called once per frame
    private void Update()
    {
        if (defeated)
        {
            // Measures distance from the point exitPos + (0.5, 0.5), so the player must be within
            // 1 unit of that point.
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
                    // The first time the player passes y 13 the exit room is activated; inCorridor
                    // stops this from repeating.
                    if (player.transform.position.y > 13)
                    {
                        inCorridor = true;
                        exitRoom.SetActive(true);
                    }
                }
            }
        }
    }

    public virtual void setDefeated(bool b)
    {
        defeated = b;
        if (defeated)
        {
            LevelInfo.Instance.setPaused(true);
            player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            SoundManager.Instance.stopMusic();

            cameraTarget.GetComponent<CameraTarget>().enabled = false;
            // The camera's follow script is turned off and the target is placed on the boss, so
            // endingPan starts from there.
            cameraTarget.transform.position = boss.transform.position;

            StartCoroutine(endingPan());
        }
    }

    protected virtual IEnumerator endingPan()
    {
        door.GetComponent<Door>().changeState("IDLE");
        BulletPool.Instance.despawnAll("EnemyBullet");

        Vector3 orig = cameraTarget.transform.position;
        // Unscaled time lets the 2-second pan advance while play is paused; i / 2 goes from 0 to 1
        // over it.
        for (float i = 0f; i < 2f; i += Time.unscaledDeltaTime)
        {
            cameraTarget.transform.position = Vector3.Lerp(orig, player.transform.position, i / 2f);
            yield return null;
        }

        // The heal amount passed is PlayerStats' PlayerHealth value.
        LevelInfo.Instance.getHealed(PlayerStats.Instance.PlayerHealth);
        yield return new WaitForSecondsRealtime(0.8f);

        LevelInfo.Instance.setPaused(false);

        unknown.SetActive(true);
        bossRoom.transform.Find("Filter").gameObject.SetActive(true);

        cameraTarget.GetComponent<CameraTarget>().enabled = true;
    }

    public virtual void setEnemyHealth(int health)
    {
        bossHealth.value = health;

        // Any value at or below 0 ends the fight; the bar is hidden before setDefeated runs.
        if (health <= 0)
        {
            bossHealth.gameObject.SetActive(false);
            setDefeated(true);
        }
    }

    public virtual void setMaxEnemyHealth(int health)
    {
        bossHealth.maxValue = health;
        bossHealth.value = health;
    }
}
