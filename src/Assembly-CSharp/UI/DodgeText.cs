/*
 * Once setup is given a target, keeps this UI element at that target's screen position, offset 0.3
 * world units up and right, every frame.
 */
using UnityEngine;

public class DodgeText : MonoBehaviour
{
    private Transform target;
    private bool started;

    public void setup(Transform target)
    {
        started = true;
        this.target = target;
    }

    // Update is called once per frame
    void Update()
    {
        if (!started)
        {
            return;
        }

        transform.position = Camera.main.WorldToScreenPoint(target.position + new Vector3(0.3f, 0.3f));
    }
}
