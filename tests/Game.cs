// Drives the host's scenes as a player would: typed commands, frames, and a look at the game's state.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    // a fresh run of the program in that scene
    public static void Load(string scene)
    {
        // Scenes are registered again after every reset.
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene(scene);
    }

    // a level scene after its opening fade, ready to play
    public static void Play(string scene)
    {
        Load(scene);
        Engine.Frames(160);
    }

    /// <summary>
    /// Each command's output is joined and trimmed. A run with no output gives "", which the tests
    /// assert on.
    /// </summary>
    public static string Run(params string[] lines) => string.Join("\n", lines.Select(Commands.Run)).Trim();
    public static void Wait(int frames) => Engine.Frames(frames);

    public static GameObject Hero => GameObject.Find("hero1");
    public static Vector2 HeroPos => Hero.transform.position;
    public static void Put(GameObject go, float x, float y) => go.transform.position = new Vector3(x, y, 0);
    public static T Ui<T>(string name) where T : Component => Commands.Find<T>(name);
    public static string Text(string name) => Ui<Text>(name)?.text;
    public static T Get<T>(object o, string field) => (T)Make.Get(o, field);
    /// <summary>
    /// Private fields are read by name, so renaming health or state in Enemy breaks these helpers.
    /// </summary>
    public static int Health(GameObject enemy) => Get<int>(enemy.GetComponent<Enemy>(), "health");
    public static string State(GameObject enemy) => Get<string>(enemy.GetComponent<Enemy>(), "state");

    // the sound objects playing that clip
    public static int Sounds(string clip) =>
        GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Sound" && g.GetComponent<AudioSource>().clip.name == clip);
}
