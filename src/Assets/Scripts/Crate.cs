using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A crate with four health. It shows the crateBreak sprite once health is at 2 or less. When
/// destroyed it plays a random break sound plus the metal break sound. The velocity overload also
/// knocks it back and spawns debris first.
/// </summary>
public class Crate : Object
{
    protected override void setIndValues()
    {
        health = 4;
    }

    public override void getHit(int amount = 1)
    {
        if (invincible) return;

        health -= amount;
        if (health <= 0)
        {
            if (transform.parent.GetComponent<BattleGround>() != null)
            {
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            }
            Destroy(gameObject);
            SoundManager.Instance.playSound(breakSounds[Random.Range(0, breakSounds.Length)],transform.position);
            SoundManager.Instance.playSound(SoundManager.Sound.metalBreak,transform.position);
            return;
        }
        // From four health, a first single hit leaves 3 with no sprite change, and a second leaves
        // 2 and shows crateBreak.
        if (health <= 2) GetComponent<SpriteRenderer>().sprite = crateBreak;
    }
    
    public override void getHit(int amount, Vector2 velocity)
    {
        if (invincible) return;

        health -= amount;
        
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
            SoundManager.Instance.playSound(SoundManager.Sound.metalBreak,transform.position);
            return;
        }
        if (health <= 2) GetComponent<SpriteRenderer>().sprite = crateBreak;
    }
    
    [SerializeField] private Sprite crateBreak;
}
