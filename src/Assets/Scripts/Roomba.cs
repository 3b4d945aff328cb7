/*
 * A patrolling prop with one health and a random speed between 1 and 5. It drives horizontally and
 * reverses, flipping its sprite, whenever its horizontal speed drops under a third of that speed.
 * While immobilized it does not steer. A lethal hit with a velocity unregisters it, spawns debris
 * and destroys it.
 */
using UnityEngine;

public class Roomba : Object
{
    private int dir = 1;
    private Rigidbody2D rb;
    private float speed;
    
    protected override void setIndValues()
    {
        health = 1;
        rb = GetComponent<Rigidbody2D>();
        speed = Random.Range(1f, 5f);
    }

    void FixedUpdate()
    {
        if (!mobile) { return; }
        
        // With speed 3, horizontal speed below 1, such as when blocked by a wall, turns it around.
        if (Mathf.Abs(rb.velocity.x) < speed / 3)
        {
            dir *= -1;
            if (dir == -1)
                GetComponent<SpriteRenderer>().flipX = false;
            else GetComponent<SpriteRenderer>().flipX = true;
        }

        // Velocity is reset every physics step, so a knockback only lasts if mobile has been
        // cleared.
        rb.velocity = new Vector2(speed, 0) * dir;
    }
    
    public override void getHit(int amount, Vector2 velocity)
    {
        if (invincible) return;
        
        health -= amount;
        
        rb.velocity = velocity / 2;

        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
            {
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            }

            destroySequence(velocity);
            
            Destroy(gameObject);
            SoundManager.Instance.playSound(breakSounds[Random.Range(0, breakSounds.Length)],transform.position);
        }
    }

}
