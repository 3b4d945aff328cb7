/*
 * Turns a state string into collider, animation and sound: ACTIVE enables the collider and plays
 * the close sound, IDLE and NEVER disable it, only IDLE plays the open sound, and any other string
 * changes nothing.
 */
using UnityEngine;

public class Door : MonoBehaviour {
    // "ACTIVE" closed, "IDLE" opened after a fight, "NEVER" open and never closed yet
    public void changeState(string newState) {
        if (newState == "ACTIVE") {
            GetComponent<BoxCollider2D>().enabled = true;
            GetComponent<Animator>().Play("door_close");
            SoundManager.Instance.playSound(SoundManager.Sound.doorClose, transform.position);
        }
        else if (newState == "IDLE") {
            GetComponent<BoxCollider2D>().enabled = false;
            GetComponent<Animator>().Play("door_open");
            SoundManager.Instance.playSound(SoundManager.Sound.doorOpen, transform.position);
        }
        else if (newState == "NEVER") {
            GetComponent<BoxCollider2D>().enabled = false;
            GetComponent<Animator>().Play("door_idle");
        }
    }
}
