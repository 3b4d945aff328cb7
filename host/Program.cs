// The host program doing Unity's part: loads the first scene and runs frames from typed commands.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    // PlayerPrefs between runs, as the Unity player keeps them
    static readonly string PrefsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fallen-templar-prefs");

    public static void Main()
    {
        Engine.Reset();
        Engine.KeepPrefs(PrefsFile);
        Scenes.Register();
        Engine.LoadScene(0);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                string output = Commands.Run(line);
                if (output != "") Console.WriteLine(output);
            }
            catch (Exception e)
            {
                Console.WriteLine("error in '" + line.Trim() + "': " + e);
            }
        }
    }
}
