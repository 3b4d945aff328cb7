/*
 * Runs the miniboss fight's intro and outro on top of BossManager. Start builds the pathfinding
 * grid from the room's minimap, sets boss health, hides the boss weapon and starts music, then
 * openingSequence raises LevelInfo's paused flag, centres the camera on the boss and starts
 * healthIncrease. That coroutine fills the health bar over three seconds and, halfway through,
 * starts cameraPan, which glides the camera toward the player, then clears the pause, arms the
 * weapon and hands the camera back to CameraTarget. endingPan pans to the player after the fight,
 * refills health and restores the room filter. Its loops step by unscaled time, independent of
 * Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

public class MinibossManager : BossManager {
    public static MinibossManager MiniInstance;

    public GameObject bossWeapon;
    public GameObject upgrade;
    public GameObject upgradeEffectPrefab;
    public GameObject playerWhite;
    /// <summary>
    /// Registers under the base BossManager.Instance, so code reaching the boss manager through
    /// that static gets this object.
    /// </summary>
    void Awake() {
        BossManager.Instance = this;
    }
    void Start() {
        Pathfinding.Instance.generateArray(bossRoom.transform.Find("Minimap").GetComponent<UnityEngine.Tilemaps.Tilemap>());
        boss.GetComponent<Boss>().setHealth((int) bossHealth.maxValue);
        boss.GetComponent<Animator>().SetFloat("faceDir", 1f);
        // The fire object stays inactive until cameraPan finishes, so the boss cannot shoot during
        // the intro.
        bossWeapon = boss.transform.Find("FireObject").gameObject;
        bossWeapon.SetActive(false);

        openingSequence();
        bossRoom.transform.Find("Filter").gameObject.SetActive(false);
        SoundManager.Instance.playMusic(SoundManager.Music.boss);

        player.GetComponent<Abilities>().canUseRecall = false;
        if (PlayerStats.Instance.UltEnabled) {
            player.GetComponent<Abilities>().enableUlt();
        }
    }

    public override void openingSequence() {
        LevelInfo.Instance.setPaused(true);
        cameraTarget.GetComponent<CameraTarget>().enabled = false;
        bossHealth.value = 0f;
        cameraTarget.transform.position = boss.transform.position;
        StartCoroutine(healthIncrease());
    }
    protected virtual IEnumerator cameraPan() {
        CinemachineVirtualCamera vcam = GameObject.Find("Virtual Camera").GetComponent<CinemachineVirtualCamera>();
        for (float i = 0f; i < 3f; i += Time.unscaledDeltaTime) {
            // With a 3-second loop and divisor 4.5 the target stops at 3/4.5, about two thirds of
            // the way to the player; CameraTarget takes over afterwards.
            cameraTarget.transform.position = Vector3.Lerp(boss.transform.position, player.transform.position, (i / 4.5f));
            // The Max holds the size at 2.5 until i reaches 0.75 (Lerp gives 2.5 there), then it
            // grows toward 4.
            vcam.m_Lens.OrthographicSize = Mathf.Max(2.5f, Mathf.Lerp(2f, 4f, i/3));
            yield return null;
        }
        started = true;
        LevelInfo.Instance.setPaused(false);
        vcam.m_Lens.OrthographicSize = 4f;
        cameraTarget.GetComponent<CameraTarget>().enabled = true;
        bossWeapon.SetActive(true);
        boss.GetComponent<Animator>().Play("idle");
    }
    protected virtual IEnumerator healthIncrease() {
        yield return new WaitForSecondsRealtime(1.5f);
        bool panStarted = false;
        boss.GetComponent<Animator>().Play("mb_open");
        // The pan starts 1.5 s into the fill, 3 s after openingSequence; the fill ends at 4.5 s
        // and the pan at 6 s.
        for (float i = 0f; i < 3f; i += Time.unscaledDeltaTime) {
            bossHealth.value = (int)Mathf.Lerp(0f, bossHealth.maxValue, i/3);
            if (!panStarted && i > 1.5f) {
                panStarted = true;
                StartCoroutine(cameraPan());
            }
            yield return null;
        }
        // The last frame's i is below 3, so the loop never reaches the max; this sets it exactly.
        bossHealth.value = bossHealth.maxValue;
    }
    protected override IEnumerator endingPan() {
        door.GetComponent<Door>().changeState("IDLE");
        BulletPool.Instance.despawnAll("EnemyBullet");

        Vector3 orig = cameraTarget.transform.position;
        for (float i = 0f; i < 2f; i += Time.unscaledDeltaTime) {
            cameraTarget.transform.position = Vector3.Lerp(orig, player.transform.position, (i / 2));
            yield return null;
        }
        // getHealed caps at PlayerStats.PlayerHealth, so passing that full value refills health to
        // the maximum.
        LevelInfo.Instance.getHealed(PlayerStats.Instance.PlayerHealth);
        yield return new WaitForSecondsRealtime(0.8f);

        LevelInfo.Instance.setPaused(false);
        unknown.SetActive(true);
        bossRoom.transform.Find("Filter").gameObject.SetActive(true);
        cameraTarget.GetComponent<CameraTarget>().enabled = true;
    }
}
