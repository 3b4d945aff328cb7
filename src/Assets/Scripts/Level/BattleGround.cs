/*
 * Sorts its children into enemies, explosive barrels and other objects at Start. On the player's
 * first entry into its trigger, it keeps only the enemies standing on a tile of the sibling
 * Minimap tilemap, closes every door, builds the pathfinding grid from that tilemap and marks the
 * player as fighting. removeEnemy opens the doors and ends the fight when that list empties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class BattleGround : MonoBehaviour {
    public List<GameObject> doors;
    private List<GameObject> enemies;
    private List<GameObject> barrels;
    private List<GameObject> explBarrels;
    private bool fighting;

    // the room's enemies and objects are children of the battleground
    void Start() {
        enemies = new List<GameObject>();
        barrels = new List<GameObject>();
        explBarrels = new List<GameObject>();
        foreach (Transform child in transform) {
            // The checks are ordered, so a child joins at most one list, and a child with none of
            // these components is ignored.
            if (child.GetComponent<Enemy>() != null) {
                enemies.Add(child.gameObject);
            }
            else if (child.GetComponent<ExplBarrel>() != null) {
                explBarrels.Add(child.gameObject);
            }
            else if (child.GetComponent<Object>() != null) {
                barrels.Add(child.gameObject);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag != "Player" || fighting) {
            return;
        }
        // the fight is with the enemies standing in the room, not those that patrolled out of it
        Tilemap room = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        List<GameObject> inRoom = enemies.FindAll(enemy => room.HasTile(room.WorldToCell(enemy.transform.position)));
        // With no enemy inside, fighting stays false and the next entry checks again.
        if (inRoom.Count == 0) {
            return;
        }
        enemies = inRoom;
        fighting = true;
        foreach (GameObject door in doors) {
            door.GetComponent<Door>().changeState("ACTIVE");
        }
        Pathfinding.Instance.generateArray(room);
        collision.gameObject.GetComponent<PlayerController>().setIsFighting(true);
    }

    public void removeEnemy(GameObject enemy) {
        enemies.Remove(enemy);
        // The fighting check stops enemies removed before the fight from opening doors; fighting
        // is never cleared, so a cleared room doesn't lock again.
        if (enemies.Count == 0 && fighting) {
            foreach (GameObject door in doors) {
                door.GetComponent<Door>().changeState("IDLE");
            }
            GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().setIsFighting(false);
        }
    }

    public void removeBarrel(GameObject barrel) {
        barrels.Remove(barrel);
    }

    public void removeExplBarrel(GameObject explBarrel) {
        explBarrels.Remove(explBarrel);
    }

    public void dropAggro() {
        foreach (GameObject enemy in enemies) {
            enemy.GetComponent<Enemy>().dropAggro();
        }
    }
}
