/*
 * An empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class RifleBoss3 : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
