// The host program doing Unity's part: loads the first scene and runs frames from typed commands.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Engine.Reset();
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
