/*
 * Button handlers for the main and pause menus. Start applies the saved volume, finds the player
 * so UI sounds can be positioned, and on the main menu rearranges the buttons to show a tutorial
 * option once the first-run flag is cleared. The start and tutorial buttons load the next build
 * scene after 0.4 s. Quitting to the menu or restarting destroys the LevelInfo and PlayerStats
 * objects before loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MenuNav : MonoBehaviour
{
    protected GameObject player;

    private void Start()
    {
        // Volume defaults to 1 when no preference is saved.
        SoundManager.Instance.volume = PlayerPrefs.GetFloat("Volume", 1);
        player = GameObject.Find("hero1");
        // FIRSTTIME defaults to 1. Opening sets it to 0 after the first run, so the tutorial
        // button appears only afterwards.
        if (PlayerPrefs.GetInt("FIRSTTIME", 1) == 0)
        {
            if (SceneManager.GetActiveScene().name == "Menu")
            {
                RectTransform tutorialButton = transform.Find("Main Menu/Tutorial Button").GetComponent<RectTransform>();
                tutorialButton.gameObject.SetActive(true);
                // The four buttons are restacked 30 units apart to make room for the tutorial
                // button.
                tutorialButton.anchoredPosition = new Vector2(-228, -12);
                transform.Find("Main Menu/Start Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(-228, 18);
                transform.Find("Main Menu/Options").GetComponent<RectTransform>().anchoredPosition = new Vector2(-228, -42);
                transform.Find("Main Menu/Quit Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(-228, -72);
                return;
            }
        }
        Debug.Log("first time");
    }

    public void startGame()
    {
        // The delay uses Invoke by method name, so renaming actuallyStartGame breaks it without a
        // compile error.
        Invoke("actuallyStartGame", 0.4f);
    }
    void actuallyStartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void startTutorial()
    {
        Invoke("actuallyStartTutorial", 0.4f);
    }
    void actuallyStartTutorial()
    {
        // Resetting FIRSTTIME to 1 makes Opening.startGame take its first-run branch again.
        PlayerPrefs.SetInt("FIRSTTIME", 1);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void quitGame()
    {
        Application.Quit();
    }

    public void buttonHover()
    {
        // player is null when no hero1 object exists, and the sound then plays without a position.
        if (player != null)
        {
            SoundManager.Instance.playSound(SoundManager.Sound.buttonHover, player.transform.position);
        }
        else
        {
            SoundManager.Instance.playSound(SoundManager.Sound.buttonHover);
        }
    }

    public void buttonClick()
    {
        if (player != null)
        {
            SoundManager.Instance.playSound(SoundManager.Sound.buttonClick, player.transform.position);
        }
        else
        {
            SoundManager.Instance.playSound(SoundManager.Sound.buttonClick);
        }
    }

    public void quitToMenu()
    {
        resumeGame();
        SoundManager.Instance.stopMusic();
        Destroy(LevelInfo.Instance.gameObject);
        Destroy(PlayerStats.Instance.gameObject);
        // Build index 0 is loaded as the menu.
        SceneManager.LoadScene(0);
    }

    public void resumeGame()
    {
        LevelInfo.Instance.pauseGame();
    }

    public void restartGame()
    {
        resumeGame();
        Destroy(LevelInfo.Instance.gameObject);
        Destroy(PlayerStats.Instance.gameObject);
        SoundManager.Instance.stopMusic();
        // Reloads the current scene by its name.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
    public void switchBack()
    {
        transform.Find("Menu").gameObject.SetActive(true);
        transform.Find("Options Menu").gameObject.SetActive(false);
    }
}
