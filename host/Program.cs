using System;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: loads a scene (Game by default) and plays it from the commands read on standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Game");
        string line;
        while (!UnityEngine.Engine.HasQuit && (line = Console.ReadLine()) != null)
        {
            Commands.Run(line);
        }
    }
}
