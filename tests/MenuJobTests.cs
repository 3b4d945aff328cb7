/*
 * Drives the menu, opening and options scenes through scripted input and checks the scene changes
 * and the saved preferences. The first test shares one temporary prefs file across two menu loads,
 * so the second load sees what the first run stored. The tests rely on FIRSTTIME for routing:
 * after the opening, 1 leads to "Tutorial" and 0 leads to "Temple Dungeon".
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main menu, the opening words and the options
public class MenuJobTests
{
    [Fact]
    public void MainMenuOpensOptionsStartsTheGameShowsTheTutorialAfterTheFirstRunAndQuits()
    {
        // This one prefs file is handed to both menu loads below, so the tutorial button and
        // FIRSTTIME from the first pass carry into the second.
        string prefs = Path.GetTempFileName();
        Game.Load("Menu");
        Engine.KeepPrefs(prefs);
        Game.Wait(2);
        // A fresh prefs file has no tutorial button yet; it only appears once a run has been made.
        Assert.Null(Game.Ui<Button>("Tutorial Button"));
        Game.Run("click Options", "wait 1");
        Assert.NotNull(Game.Ui<Dropdown>("Resolution"));
        // The options panel replaces the main buttons, so Start is not findable while it is open.
        Assert.Null(Game.Ui<Button>("Start Button"));
        Game.Run("click Back", "click Start Button", "wait 30");
        Assert.Equal("Opening", Engine.ActiveScene);
        for (int i = 0; i < 8; i++) Game.Run("press Fire1", "wait 2");
        // The eight clicks get through the opening lines, and the long wait covers the closing
        // fade. Only then does the scene switch.
        Game.Wait(320);
        Assert.Equal("Tutorial", Engine.ActiveScene);

        Game.Load("Menu");
        Engine.KeepPrefs(prefs);
        Game.Wait(2);
        // The same prefs file is reloaded, so the button now exists, at this anchored position.
        Assert.Equal(new Vector2(-228, -12), Game.Ui<Button>("Tutorial Button").GetComponent<RectTransform>().anchoredPosition);
        Game.Run("click Tutorial Button", "wait 30");
        Assert.Equal("Opening", Engine.ActiveScene);
        // The tutorial button sets FIRSTTIME to 1. This is the value that sends the opening on to
        // "Tutorial" rather than the dungeon.
        Assert.Equal(1, PlayerPrefs.GetInt("FIRSTTIME"));

        Game.Run("load Menu", "wait 2", "click Quit Button");
        Assert.True(Engine.QuitRequested);
        File.Delete(prefs);
    }

    [Fact]
    public void OpeningTypesItsWordsClicksSkipThenFadesIntoTheTutorialFirstAndTheDungeonAfter()
    {
        Game.Load("Opening");
        Game.Wait(10);
        string typed = Game.Text("Opening Text");
        // After 10 waits the first line is only partly typed: more than 2 and fewer than 20 of its
        // 41 characters, always a prefix.
        Assert.True(typed.Length > 2 && "Close your eyes. Breathe in, Breathe out.".StartsWith(typed) && typed.Length < 20);
        Game.Run("press Fire1");
        Assert.Equal("Close your eyes. Breathe in, Breathe out.", Game.Text("Opening Text"));
        Game.Run("wait 2", "press Fire1", "wait 3");
        Assert.StartsWith("Fr", Game.Text("Opening Text"));
        for (int i = 0; i < 6; i++) Game.Run("press Fire1", "wait 2");
        Assert.Equal("Opening", Engine.ActiveScene);
        Assert.True(Game.Ui<Text>("Opening Text").color.a < 1);
        Game.Wait(320);
        Assert.Equal("Tutorial", Engine.ActiveScene);

        Game.Load("Opening");
        Game.Wait(1);
        var opening = Game.Ui<Opening>("Opening Text");
        // Puts the opening's counters straight at index 3 with no letter typed and no delay, so a
        // single press is enough to set finished.
        Make.Set(opening, "currIndex", 3).Set("letterIndex", -1).Set("nextLetterTime", 0f);
        Game.Run("press Fire1");
        Assert.True(Game.Get<bool>(opening, "finished"));
        // With FIRSTTIME at 0, the same ending leads to "Temple Dungeon" instead of "Tutorial".
        PlayerPrefs.SetInt("FIRSTTIME", 0);
        for (int i = 0; i < 8; i++) Game.Run("press Fire1", "wait 2");
        Game.Wait(320);
        Assert.Equal("Temple Dungeon", Engine.ActiveScene);
    }

    [Fact]
    public void OptionsListResolutionsWithAspectRatiosAndSaveResolutionVolumeFullScreenAndCursor()
    {
        Game.Load("Menu");
        Game.Run("wait 2", "click Options", "wait 2");
        Dropdown resolutions = Game.Ui<Dropdown>("Resolution");
        Assert.Contains(resolutions.options, o => o.text == "1920 x 1080 (16:9)");
        Assert.Equal("1920 x 1080 (16:9)", Game.Text("Resolution/Label"));
        Game.Run("set Resolution 1280 x 1024", "set Volume 0.3", "set Fullscreen false", "click Cursor 2", "wait 1");
        Assert.Equal(1280, Screen.width);
        // The chosen height is stored as a float under "ResY", not as an int.
        Assert.Equal(1024, PlayerPrefs.GetFloat("ResY"));
        Assert.Equal(0.3f, SoundManager.Instance.volume);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("Volume"));
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, PlayerPrefs.GetInt("FullScreen"));
        Assert.Contains("Texture:cursor2", Engine.GuiDrawn);

        // Reloading the menu shows that every option is read back from the prefs, not kept from
        // the last session.
        Game.Run("load Menu", "wait 2", "click Options", "wait 2");
        Assert.Equal("1280 x 1024 (5:4)", Game.Text("Resolution/Label"));
        Assert.False(Game.Ui<Toggle>("Fullscreen").isOn);
        Assert.Equal(0.3f, Game.Ui<Slider>("Volume").value);
    }
}
