using UnityEngine;

/// <summary>
/// Removed on its first physical collision with anything.
/// </summary>
public class Orb : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D collision)
    {
        Destroy(gameObject);
    }
}
