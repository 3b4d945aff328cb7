/*
 * When changeLocation is called, moves this object to the player's x and y while keeping its own
 * z.
 */
using UnityEngine;

public class Minimap : MonoBehaviour
{
    [SerializeField] public Transform player;

    public void changeLocation()
    {
        Vector3 newPos = player.position;
        newPos.z = transform.position.z;
        transform.position = newPos;    
    }
}
