/*
 * A breakable barrel with six health. Each hit lowers its health and swaps in a more damaged
 * sprite. At zero health it unregisters from a parent BattleGround, is destroyed and plays a
 * random break sound. Both getHit overloads run in the same order. The overload that takes a
 * velocity also knocks the barrel back at half that velocity and spawns debris through
 * destroySequence before destruction.
 */
using UnityEngine;

public class Barrel : Object
{
    [SerializeField] private Sprite box0;
    [SerializeField] private Sprite box1;
    [SerializeField] private Sprite box2;
    [SerializeField] private Sprite box3;
    [SerializeField] private Sprite box4;

    protected override void setIndValues()
    {
        health = 6;
    }
 
    /// <summary>
    /// Sprites follow the remaining health: 4 shows box1, 3 shows box2, 2 shows box3 and 1 shows
    /// box4, while 5 keeps the current sprite. For example, a hit of 3 from full health leaves 3
    /// and jumps straight to box2.
    /// </summary>
    public override void getHit(int amount = 1)
    {
        if (invincible) return;

        health -= amount;

        if (health <= 0)
        {
            // Only a barrel whose parent has a BattleGround is unregistered; any other barrel is
            // simply destroyed.
            if (transform.parent.GetComponent<BattleGround>() != null)
            {
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            }
            Destroy(gameObject);
            // The sound still gets a valid position because Destroy only takes effect at the end
            // of the frame.
            SoundManager.Instance.playSound(breakSounds[Random.Range(0, breakSounds.Length)],transform.position);
            return;
        }
        if (health == 1)
        {
            GetComponent<SpriteRenderer>().sprite = box4;
            return;
        }
        if (health == 2)
        {
            GetComponent<SpriteRenderer>().sprite = box3;
            return;
        }
        if (health == 3)
        {
            GetComponent<SpriteRenderer>().sprite = box2;
            return;
        }
        if (health == 4) GetComponent<SpriteRenderer>().sprite = box1;
    }

    public override void getHit(int amount, Vector2 velocity)
    {
        if (invincible) return;
        
        health -= amount;
        
        // Knockback is applied before the health check, so non-lethal hits also push the barrel.
        // destroySequence then reads this halved velocity.
        GetComponent<Rigidbody2D>().velocity = velocity / 2;

        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
            {
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            }

            destroySequence(velocity);
            
            Destroy(gameObject);
            SoundManager.Instance.playSound(breakSounds[Random.Range(0, breakSounds.Length)],transform.position);
            return;
        }
        if (health == 1)
        {
            GetComponent<SpriteRenderer>().sprite = box4;
            return;
        }
        if (health == 2)
        {
            GetComponent<SpriteRenderer>().sprite = box3;
            return;
        }
        if (health == 3)
        {
            GetComponent<SpriteRenderer>().sprite = box2;
            return;
        }
        if (health == 4) GetComponent<SpriteRenderer>().sprite = box1;
    }
    
    
}
