/*
 * The abstract base for destructible props. In Start, a subclass sets its health through
 * setIndValues, and makeValid is scheduled 0.3 s later. Until then, touching a "Map"-tagged object
 * destroys the prop. getHit lowers health, and at zero it unregisters the prop from a parent
 * BattleGround, destroys it and plays a break sound. destroySequence swaps in a random broken
 * prefab and scatters its pieces. immobilize and makeMobile toggle the mobile flag for subclasses
 * that check it.
 */
using UnityEngine;

public abstract class Object : MonoBehaviour
{
    /// <summary>
    /// This default is overwritten by setIndValues in Start.
    /// </summary>
    protected int health = 6;

    public bool mobile = true;
    
    protected bool valid;
    
    protected bool destroyed;
    
    [SerializeField] protected bool invincible;

    public SoundManager.Sound[] breakSounds;
    public GameObject[] brokenPrefabs;

    protected abstract void setIndValues();


    private void Start()
    {  
        Invoke("makeValid", 0.3f);
        setIndValues();
    }

    private void makeValid()
    {
        valid = true;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        onCollision(collision);
    }

    protected virtual void onCollision(Collision2D collision)
    {
        if (collision.gameObject.tag == "Map" && !valid)
        {
            Destroy(gameObject);
        }
    }
 
    public virtual void getHit(int amount = 1)
    {
        // destroyed stops repeated hits in the same frame from unregistering the prop or playing
        // the sound twice before Destroy takes effect.
        if (invincible || destroyed) return;
        
        health -= amount;

        if (health <= 0)
        {
            destroyed = true;
            if (transform.parent.GetComponent<BattleGround>() != null)
            {
                transform.parent.GetComponent<BattleGround>().removeBarrel(gameObject);
            }
            Destroy(gameObject);
            SoundManager.Instance.playSound(breakSounds[Random.Range(0, breakSounds.Length)],transform.position);
        }
    }
    
    public virtual void getHit(int amount, Vector2 velocity)
    {
        // Damage is applied first and the velocity set after it, and this base version spawns no
        // debris.
        getHit(amount);
        GetComponent<Rigidbody2D>().velocity = velocity / 2;
    }

    protected virtual void destroySequence(Vector2 velocity)
    {
        // Marking destroyed here means a second lethal hit never spawns a second set of debris.
        if (brokenPrefabs.Length == 0 || destroyed) return;
        destroyed = true;
        
        int randomInd = Random.Range(0, brokenPrefabs.Length);
        GameObject debris = Instantiate(brokenPrefabs[randomInd], transform.position, transform.rotation);
        Vector2 crateVel = GetComponent<Rigidbody2D>().velocity;

        foreach (Transform child in debris.transform)
        {
            // Spread is biased along the hit direction: with velocity.x = 6, a falls in [-4, 12].
            float a = Random.Range(-velocity.x / 1.5f, velocity.x * 2);
            float b = Random.Range(-velocity.y / 1.5f, velocity.y * 2);
            // Half the prop's current velocity, which callers have already set to half the hit
            // velocity, is added to every piece.
            child.GetComponent<Rigidbody2D>().velocity = new Vector2(a,b) + crateVel / 2;

            float angVel = Random.Range(-velocity.magnitude, velocity.magnitude);
            child.GetComponent<Rigidbody2D>().angularVelocity = angVel * 10;
        }
        
        // One random piece is removed so the debris looks different each time.
        int randomDot = Random.Range(0, debris.transform.childCount);
        Destroy(debris.transform.GetChild(randomDot).gameObject);
    }

    public void setInvincibility(bool invinc)
    {
        invincible = invinc;
    }

    public void immobilize(float time = 1)
    {
        mobile = false;
        // Calling this again before the time is up queues another makeMobile, and the earlier one
        // still fires.
        Invoke("makeMobile", time);
    }

    public void makeMobile()
    {
        mobile = true;
    }
}
