/*
 * An explosive barrel with one health. It explodes when hit, or when a collision happens after
 * moving faster than 7 units per second in the previous frame. explode hides it, unregisters it,
 * shakes the screen, plays a sound and shows a short-lived effect. It then schedules scanHits 0.2
 * s later to damage everything within radius 2, leave soot and destroy the barrel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExplBarrel : Object
{
    private float prevSpeed;

    private bool exploded = false;
    
    [SerializeField] protected GameObject explosionPrefab;
    public GameObject[] sootPrefabs;

    private void Update()
    {
        // Speed is sampled every frame so the collision check uses the speed from before the
        // impact rather than the velocity during the collision callback.
        prevSpeed = transform.GetComponent<Rigidbody2D>().velocity.magnitude;
    }

    protected override void setIndValues()
    {
        health = 1;
    }

    protected override void onCollision(Collision2D collision)
    {
        if (prevSpeed > 7)
        {
            explode();
        }
    }
    
    public override void getHit(int amount = 1)
    {
        if (invincible) return;
        // A chain reaction also lands here: another barrel's scanHits calls getHit(5, velocity),
        // and the base overload forwards that call to this override.
        explode();
    }

    protected virtual void explode()
    {
        if (invincible) return;
        
        // The flag makes explode run once, even if a fast collision and a hit arrive together.
        if (!exploded)
        {
            exploded = true;
        }
        else
        {
            return;
        }
        
        ScreenShake.Instance.shake(6, 0.3f);
        if (transform.parent.GetComponent<BattleGround>() != null)
        {
            transform.parent.GetComponent<BattleGround>().removeExplBarrel(gameObject);
        }
        gameObject.SetActive(false);
        SoundManager.Instance.playSound(SoundManager.Sound.explosion, transform.position);
        Invoke("scanHits", 0.2f);
        GameObject partExpl = Instantiate(explosionPrefab, transform.position, transform.rotation);
        partExpl.transform.position += new Vector3(0, 0.5f, 0);
        Destroy(partExpl, 0.6f);
    }

    protected void scanHits()
    {
        List<GameObject> affectedObjects = new List<GameObject>();
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, 2, ~0);//detecting all colliders in the radius
        foreach (Collider2D col in hits)
        {
            // One object can own several colliders in the circle. The list makes sure each object
            // is affected only once.
            if (affectedObjects.IndexOf(col.gameObject) != -1) continue;// Check if already there

            if (col.gameObject.tag == "Player")
            {
                col.gameObject.GetComponent<PlayerController>().getHit();
                affectedObjects.Add(col.gameObject);
            }
            else if (col.gameObject.tag == "Object")
            {
                if (col.gameObject != gameObject)
                {
                    // dir points from the target to the barrel, and dirOnCircle stretches it to
                    // the radius of 2. Their difference times -40 pushes outward with strength 40
                    // × (2 − distance). For example, a target 0.5 away gets a push of 60, and
                    // Object halves it to 30. A target 1.5 away gets only 20.
                    Vector2 dir = transform.position - col.transform.position;
                    Vector2 dirOnCircle = dir.normalized * 2;
                    col.gameObject.GetComponent<Object>().getHit(5, (dirOnCircle - dir) * -40);
                    affectedObjects.Add(col.gameObject);
                }
            }
            else if (col.gameObject.CompareTag("Enemy"))
            {
                col.gameObject.GetComponent<Enemy>().getHit(5, true);
                affectedObjects.Add(col.gameObject);
            }
            else if (col.gameObject.CompareTag("Debris"))
            {
                if (col.gameObject != gameObject)
                {
                    Vector2 dir = transform.position - col.transform.position;
                    Vector2 dirOnCircle = dir.normalized * 2;
                    col.gameObject.GetComponent<Debris>().activate((dirOnCircle - dir) * -40);
                    affectedObjects.Add(col.gameObject);
                }
            }
            
           
        }

        // The soot is left at the barrel's position with no rotation, after all damage is dealt.
        Instantiate(sootPrefabs[Random.Range(0,sootPrefabs.Length)], transform.position, Quaternion.identity);
        
        Destroy(gameObject);
    }
    
}
