/*
 * Base fixture for the test classes: the scenes are registered once in the static constructor, and
 * each test gets a fresh GUID-named folder under the temp path as current directory and
 * persistentDataPath, with Console output captured for Log. Dispose restores the console and
 * deletes the folder. The helpers reach the game only through Commands and object paths, and since
 * the fixture swaps process-wide state, tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a scene from an empty PlayerPrefs in a temporary persistentDataPath, which is also
/// the working folder, and reads what the game logged.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private readonly StringWriter log = new StringWriter();
    private readonly TextWriter console = Console.Out;

    static GameTest()
    {
        Scenes.Register();
    }

    protected GameTest()
    {
        Directory.CreateDirectory(folder);
        Directory.SetCurrentDirectory(folder);
        Application.persistentDataPath = folder;
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // Leave the folder before deleting it, since Windows refuses to delete a process's current
        // directory.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(folder, true);
    }

    protected string Folder
    {
        get { return folder; }
    }

    protected string Log
    {
        get { return log.ToString(); }
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Commands.Run(command);
        }
    }

    protected static T Get<T>(string path) where T : class
    {
        return Commands.Find(path).GetComponent<T>();
    }

    protected static string TextOf(string path)
    {
        return Get<Text>(path).text;
    }

    protected static bool IsShown(string path)
    {
        return Commands.Find(path).activeInHierarchy;
    }

    protected static Vector3[] Points(string path)
    {
        LineRenderer line = Get<LineRenderer>(path);
        // A copied snapshot, so later waits do not change an array a test holds.
        return Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToArray();
    }

    protected static float Price(string stock)
    {
        return Get<ContinuousStockDataGraph>(stock).GetCurrentStockPrice();
    }
}
