// The host's part of the start, as the Unity player does it before the game's scripts run:
// register the scenes, load the first one ("Advice", or the scene named by the first argument), then run the console.
using System;
using Headless = UnityEngine.Headless.Player;
using UnityEngine.SceneManagement;

static class Program
{
    static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Advice");
        Headless.Run(Console.In, Console.Out);
    }
}
