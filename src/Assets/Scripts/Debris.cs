/*
 * A debris piece stays solid for half a second after it spawns or is activated. After that it
 * becomes a trigger and stops moving.
 */
using UnityEngine;

public class Debris : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        Invoke("deactivate", .5f);
    }

    void deactivate()
    {
        GetComponent<BoxCollider2D>().isTrigger = true;
        GetComponent<Rigidbody2D>().velocity = Vector2.zero;
    }

    public void activate(Vector2 force)
    {
        GetComponent<Rigidbody2D>().velocity = force;
        GetComponent<BoxCollider2D>().isTrigger = false;
        // Cancelling first restarts the half-second timer. Without it, an earlier pending
        // deactivate could stop a freshly pushed piece early.
        CancelInvoke("deactivate");
        Invoke("deactivate", .5f);
    }
    
}
