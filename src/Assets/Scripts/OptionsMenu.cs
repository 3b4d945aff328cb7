/*
 * Builds the resolution dropdown from Screen.resolutions, with aspect-ratio labels. It selects the
 * entry matching the saved ResX and ResY, which default to the current resolution. Start restores
 * volume and full-screen state from PlayerPrefs and applies them. The public setters each save
 * their choice back to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    public Dropdown dropdown;
    public Toggle toggle;
    public Slider slider;

    Resolution[] resolutions;
    // Start is called before the first frame update
    void Start()
    {
        resolutions = Screen.resolutions;

        dropdown.ClearOptions();
        List<string> options = new List<string>();

        // If no entry matches the saved size, index 0 is used.
        int newResInd = 0;

        float resX = PlayerPrefs.GetFloat("ResX", Screen.currentResolution.width);
        float resY = PlayerPrefs.GetFloat("ResY", Screen.currentResolution.height);

        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + " x " + resolutions[i].height + " " + getAspectRatio(resolutions[i].width, resolutions[i].height);
            options.Add(option);

            // When several entries share a size, for example at different refresh rates, the last
            // one wins.
            if (resolutions[i].width == resX && resolutions[i].height == resY)
            {
                newResInd = i;
            }
        }
        
        slider.value = PlayerPrefs.GetFloat("Volume", 1f);
        SoundManager.Instance.volume = slider.value;

        dropdown.AddOptions(options);
        dropdown.value = newResInd;
        dropdown.RefreshShownValue();

        // The resolution is applied with the current full-screen state; the saved full-screen
        // setting is restored only afterwards.
        setResolution(newResInd);


        if (PlayerPrefs.GetInt("FullScreen", 1) == 1)
        {
            toggle.isOn = true;
        }
        else
        {
            toggle.isOn = false;
        }
        Screen.fullScreen = toggle.isOn;
    }

    string getAspectRatio(int width, int height)
    {
        int a = width;
        int b = height;
        int temp = 0;
        // Euclid's algorithm, capped at 10 steps. For 1920×1080 the divisor is 120, giving
        // "(16:9)". For 1366×768 it is 2, and 683 exceeds 20, so the label is empty.
        while (b != 0 && temp < 10)
        {
            temp++;
            int c = b;
            b = a%b;
            a = c;
        }
        
        if (temp == 10 || width/a > 20)
        {
            return "";
        }
        return "(" + width/a + ":" + height/a + ")";
    }

    public void setResolution(int resInd)
    {
        // resInd must index the array filled in Start, so this cannot run before Start.
        Resolution resolution = resolutions[resInd];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
        
        PlayerPrefs.SetFloat("ResX", resolution.width);
        PlayerPrefs.SetFloat("ResY", resolution.height);
    }

    public void setVolume(float volume)
    {
        SoundManager.Instance.setVolume(volume);
        PlayerPrefs.SetFloat("Volume", volume);
    }

    public void setFullScreen(bool isFullScreen)
    {
        Screen.fullScreen = isFullScreen;
        if (isFullScreen)
        {
            PlayerPrefs.SetInt("FullScreen", 1);
        }
        else
        {
            PlayerPrefs.SetInt("FullScreen", 0);
        }
    }

}
