/*
 * Fades out a child "Panel" image when the scene starts and then removes it. The public methods
 * serve buttons: they restart the previous scene, load the main menu, quit, or play a click sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RespawnNav : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(fade());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator fade()
    {
        Image panel = transform.Find("Panel").GetComponent<Image>();
        Color newColor = panel.color;
        float fadeSpeed = 1;
        // Alpha falls by 1 per second, so from full opacity the panel lasts about 0.9 s before
        // being destroyed at alpha 0.1.
        while (newColor.a > 0.1f)
        {
            newColor.a -= fadeSpeed * Time.deltaTime;
            panel.color = newColor;
            yield return null;
        }
        Destroy(transform.Find("Panel").gameObject);
    }

    public void respawnGame()
    {
        // This reloads the scene one build index before the active one, so this screen must follow
        // the game scene in build order.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex - 1);
    }
    public void buttonClick()
    {
        SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
    }

    public void mainMenu()
    {
        SceneManager.LoadScene(0);
    }

    public void quitGame()
    {
        Application.Quit();
    }
}
