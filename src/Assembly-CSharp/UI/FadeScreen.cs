/*
 * Fades this Image's alpha toward a target using unscaled time, so Time.timeScale does not slow
 * it. When the fade finishes, the type string picks which LevelInfo transition to run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeScreen : MonoBehaviour
{
    Image screen;
    // Start is called before the first frame update
    void Start()
    {
        screen = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void fadeScreen(float alpha, float time, string type = "DEFAULT")
    {
        StartCoroutine(fade(alpha, time, type));
    }

    IEnumerator fade(float alpha, float time, string type)
    {
        if (type != "DEFAULT")
        {
            // Every non-default fade waits 0.2 s of real time before it starts.
            yield return new WaitForSecondsRealtime(0.2f);
        }

        // The alpha moves 1/time per second. Fading 0 to 1 over 0.5 s moves it by 2 per second, so
        // it reaches within 0.1 of the target in about 0.45 s.
        float fadeSpeed = 1 / time;
        Color newColor = screen.color;

        // The loop stops within 0.1 of the target, and the lines after it snap to the exact value.
        while (Mathf.Abs(newColor.a - alpha) > 0.1f)
        {
            if (newColor.a >= alpha)
            {
                newColor.a -= fadeSpeed * Time.unscaledDeltaTime;
                screen.color = newColor;
            }

            else
            {
                newColor.a += fadeSpeed * Time.unscaledDeltaTime;
                screen.color = newColor;
            }

            yield return null;
        }

        newColor.a = alpha;
        screen.color = newColor;

        LevelInfo levelInfo = LevelInfo.Instance;
        if (type == "NEXT")
        {
            levelInfo.actuallyNextFloor();
        }

        else if (type == "LOAD")
        {
            levelInfo.actuallyLoadFloor();
        }

        else if (type == "DEATH")
        {
            levelInfo.actuallyDie();
        }

        else if (type == "MINIBOSS")
        {
            levelInfo.actuallyLoadMiniboss();
        }

        else if (type == "FINALBOSS")
        {
            levelInfo.actuallyLoadFinalboss();
        }

        else if (type == "DEFAULT")
        {
            ;
        }
    }
}
