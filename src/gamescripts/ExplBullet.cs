/*
 * An exploding projectile that blows up once on touching an enemy, the player, a wall or corridor,
 * an object or a boss. explode hides the projectile, shakes the screen, plays the blast sound and
 * spawns a short-lived effect, then schedules scanHits 0.2 s later. scanHits damages enemies,
 * knocks back objects and debris within radius 2, drops a random soot decal and destroys the
 * projectile. The exploded flag ensures that several contacts still produce only one blast.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplBullet : Bomb
{
    public GameObject[] sootPrefabs;
    bool exploded;
    // hit enemy, gameover, or wall
    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            explode();
        }
        else if (collision.gameObject.tag == "Player")
        {
            explode();
        }
        else if ((collision.gameObject.tag == "Map") || (collision.gameObject.tag == "Corridor"))
        {
            explode();
        }
        else if (collision.gameObject.tag == "Object")
        {
            explode();
        }
        else if(collision.gameObject.tag == "Boss")
        {
            explode();
        }
    }
    void explode()
    {
        // Only the first contact gets past this guard, so later trigger calls before destruction
        // return without a second blast.
        if (!exploded)
        {
            exploded = true;
        }
        else
        {
            return;
        }
        ScreenShake.Instance.shake(6f, 0.3f);
        gameObject.SetActive(false);
        SoundManager.Instance.playSound(SoundManager.Sound.explosion,transform.position);
        // The area damage is deferred through Invoke by method name, so renaming scanHits stops it
        // without a compile error.
        Invoke("scanHits", 0.2f);
        GameObject effectInstance = Instantiate(hitEffect, transform.position, Quaternion.identity);
        effectInstance.transform.position += new Vector3(0, 0.5f);
        Destroy(effectInstance, 0.6f);
    }
    protected void scanHits()
    {
        // Tracks handled game objects so that one with several colliders inside the circle is hit
        // only once.
        List<GameObject> alreadyDefeated = new List<GameObject>();
        // A layer mask of -1 includes every layer. The radius of 2 matches the 2 that scales
        // dirOnCircle below.
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, 2, -1);
        foreach (Collider2D col in cols)
        {
            // The player is never damaged or pushed by the blast area.
            if (alreadyDefeated.IndexOf(col.gameObject) != -1|| col.gameObject.tag == "Player") { continue; }
            if (col.gameObject.tag == "Object")
            {
                if(col.gameObject != gameObject) {
                    // dir points from the target to the blast centre, and dirOnCircle - dir is the
                    // leftover distance to the circle edge along that line. Multiplying by -40
                    // pushes away with strength 40*(2-|dir|). For example, a target 0.5 away gets
                    // a push of 60, and one 1.9 away gets 4.
                    Vector2 dir = transform.position- col.transform.position;
                    Vector2 dirOnCircle = dir.normalized * 2;
                    col.gameObject.GetComponent<Object>().getHit(5, (dirOnCircle-dir)*-40);
                    alreadyDefeated.Add(col.gameObject);
                }
            }
            else if (col.gameObject.CompareTag("Enemy"))
            {
                col.gameObject.GetComponent<Enemy>().getHit(5);
                alreadyDefeated.Add(col.gameObject);
            }
            else if(col.gameObject.CompareTag("Debris"))
            {
                if (col.gameObject != gameObject)
                {
                    Vector2 dir = transform.position - col.transform.position;
                    Vector2 dirOnCircle = dir.normalized * 2;
                    col.gameObject.GetComponent<Debris>().activate((dirOnCircle - dir) * -40);
                    alreadyDefeated.Add(col.gameObject);
                }
            }

        }
        // With int bounds Random.Range excludes the upper bound, so any index from 0 to Length-1
        // can be picked. sootPrefabs must not be empty.
        Instantiate(sootPrefabs[Random.Range(0, sootPrefabs.Length)], transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
