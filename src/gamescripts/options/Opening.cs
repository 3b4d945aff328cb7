/*
 * Types a four-line opening text letter by letter in Update, pausing newTextTime between lines,
 * then fades the text out and loads a scene that depends on the first-run flag. letterIndex
 * doubles as a phase marker: a value equal to the line length means the line is complete, and -1
 * means waiting to clear and advance. A Fire1 press completes the current line at once or skips
 * the pause between lines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Opening : MonoBehaviour
{
    Text text;
    string[] openingScrawl;
    string printText;
    int currIndex;
    int letterIndex;
    bool finished;
    float nextLetterTime;
    [SerializeField] public float newTextTime;
    [SerializeField] public float letterSpeed;

    void Start()
    {
        text = GetComponent<Text>();
        openingScrawl = new string[]{"Close your eyes. Breathe in, Breathe out.",
                                    "Free yourself of your worldly tether.",  
                                    "Empty. Peer into the void...",
                                    "...and see the Oneness within."};
        currIndex = 0;
        nextLetterTime = 0;
    }

    void Update()
    {
        if (finished) { return; }
        if (Time.time > nextLetterTime && !finished)
        {
            // A completed line switches to the -1 phase and waits newTextTime before clearing.
            if (letterIndex == openingScrawl[currIndex].Length)
            {
                // go to next line
                letterIndex = -1;
                nextLetterTime = Time.time + newTextTime;
            }
            else if (letterIndex == -1)
            {
                // Advances to the next line with the text cleared. nextLetterTime is already past,
                // so typing resumes on the next frame.
                currIndex += 1;
                text.text = "";
                letterIndex += 1;
            }
            else
            {
                // Each letter waits 1/letterSpeed seconds, for example 0.05 s at letterSpeed 20.
                nextLetterTime = Time.time + 1 / letterSpeed;
                text.text += openingScrawl[currIndex][letterIndex];
                letterIndex += 1;
            }
            // currIndex 4, one past the last line, ends the sequence and starts the fade.
            if (currIndex == openingScrawl.Length)
            {
                finished = true;
                StartCoroutine(fadeToBlack());
            }

        }
        if (Input.GetButtonDown("Fire1") && !finished)
        {
            // During the pause a click jumps straight to the next line. Otherwise it fills in the
            // whole line and sets letterIndex to its length, so Update then starts the pause.
            if (letterIndex == -1)
            {
                currIndex += 1;
                letterIndex = 0;
                text.text = "";
                nextLetterTime = 0;
            }
            else
            {
                text.text = openingScrawl[currIndex];
                letterIndex = openingScrawl[currIndex].Length;
            }
            if (currIndex == openingScrawl.Length)
            {
                finished = true;
                StartCoroutine(fadeToBlack());
            }
        }
    }

    IEnumerator fadeToBlack()
    {
        Color currColor = text.color;
        float fadeSpeed = 5f;
        // Alpha drops by 1/300 each frame, since (1/5)·10/600 = 1/300, so a fully opaque text
        // takes about 297 frames to pass 0.01.
        while(currColor.a > 0.01)
        {
            currColor.a -= 1/fadeSpeed*10/600f;
            text.color = currColor;
            yield return null;
        }
        startGame();
    }
    public void startGame()
    {
        // On the first run it clears the flag and loads the scene right after this one. Later runs
        // skip that scene by loading two ahead.
        if (PlayerPrefs.GetInt("FIRSTTIME", 1) == 1)
        {
            Debug.Log("first time");
            PlayerPrefs.SetInt("FIRSTTIME", 0);
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 2);
        }
    }




}
