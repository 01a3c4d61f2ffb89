/*
 * Turns each line of input into a player action and plays it through Engine; the first word names
 * the command and the rest are its arguments. wait, key, click, hover and leave move play forward
 * in frames of 1/60 second. click, hover and leave run their action as the input step of one
 * frame, so it comes after Start and before Update. Objects are named by a slash path that is
 * matched against the end of their path from the scene root. show prints the active texts and line
 * graphs without playing a frame. A missing word, a bad number, or an unknown key, object or
 * trigger prints one error line instead of ending the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What a player does, one command a line: wait, key, click, hover, leave and show.
/// </summary>
public static class Commands
{
    private const float FrameLength = 1f / 60f;

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Seconds become a rounded count of whole frames: "wait 0.5" gives 0.5 /
                    // (1/60) = 30 frames, "wait 0.01" gives 0.6, which rounds to 1, and zero or a
                    // negative number plays none.
                    int frames = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) / FrameLength);
                    for (int i = 0; i < frames; i++)
                    {
                        Engine.Frame(FrameLength);
                    }
                    break;
                case "key":
                    // The name must match a KeyCode member exactly, or Enum.Parse throws
                    // ArgumentException; the key counts as down only during the one frame played
                    // here, since Engine clears keys at the end of it.
                    Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                    Engine.Frame(FrameLength);
                    break;
                case "click":
                    // Written as "click path Method 2 3" to call Method(2, 3); the object and the
                    // numbers are resolved before the frame, so a missing object or a bad number
                    // reports an error and plays no frame at all.
                    GameObject target = Find(words[1]) ?? throw new ArgumentException($"no object {words[1]}");
                    int[] numbers = words.Skip(3).Select(int.Parse).ToArray();
                    Engine.Frame(FrameLength, () => Click(target, words[2], numbers));
                    break;
                case "hover":
                    // The trigger is looked up before the frame, so a missing one plays no frame.
                    EventTrigger entered = TriggerOf(words[1]);
                    Engine.Frame(FrameLength, () => entered.OnPointerEnter(new BaseEventData()));
                    break;
                case "leave":
                    EventTrigger left = TriggerOf(words[1]);
                    Engine.Frame(FrameLength, () => left.OnPointerExit(new BaseEventData()));
                    break;
                case "show":
                    foreach (string shown in Show())
                    {
                        Console.WriteLine(shown);
                    }
                    break;
                default:
                    Console.WriteLine($"unknown command: {words[0]}");
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Only these three exception types become a message; any other exception thrown by a
            // command, or by a frame it plays, leaves Run.
            Console.WriteLine($"cannot run '{line}': {e.Message}");
        }
    }

    /// <summary>
    /// The first object, in creation order, whose path from the scene's root ends with path.
    /// </summary>
    public static GameObject Find(string path)
    {
        // Both sides get a leading slash so the match starts at a name boundary: "InfoText"
        // matches "Canvas/TradeA/InfoText" but not a name like "MyInfoText". Since every trade
        // object has an InfoText child, "InfoText" alone gives the first one, and
        // "TradeB/InfoText" is needed for another. Inactive objects are matched too.
        return Engine.Objects.FirstOrDefault(o => ("/" + PathOf(o)).EndsWith("/" + path));
    }

    /// <summary>
    /// The screen: each Text of an active object, and each LineRenderer with its point count and last point.
    /// </summary>
    public static IEnumerable<string> Show()
    {
        // The active objects are taken once, in creation order, when enumeration starts; within
        // each object its texts come before its line graphs.
        foreach (GameObject shown in Engine.Objects.Where(o => o.activeInHierarchy).ToArray())
        {
            foreach (Text text in shown.GetComponents<Text>())
            {
                yield return $"{PathOf(shown)}: {text.text}";
            }
            foreach (LineRenderer line in shown.GetComponents<LineRenderer>())
            {
                // A line with no points reports (0, 0) as its last point.
                Vector3 last = line.positionCount > 0 ? line.GetPosition(line.positionCount - 1) : new Vector3();
                // Invariant formatting with at most two decimals, e.g. "StockA: 3 points, last
                // (1.5, 300)".
                yield return FormattableString.Invariant($"{PathOf(shown)}: {line.positionCount} points, last ({last.x:0.##}, {last.y:0.##})");
            }
        }
    }

    /// <summary>
    /// A button's On Click entry: the public method of that name, with the whole numbers given, on the
    /// object's component that has it; an exception is logged, as the engine does.
    /// </summary>
    private static void Click(GameObject target, string method, int[] numbers)
    {
        // One int parameter type per number, so only an overload taking exactly that many ints
        // matches: "M 2 3" finds M(int, int), not M() or M(int).
        Type[] parameters = numbers.Select(n => typeof(int)).ToArray();
        // Components are tried in the order they were added, and the first one with a match is
        // called; the Transform is not in this list.
        foreach (Component component in target.GetComponents<Component>())
        {
            MethodInfo info = component.GetType().GetMethod(method, parameters);
            if (info != null)
            {
                try
                {
                    info.Invoke(component, numbers.Cast<object>().ToArray());
                }
                catch (TargetInvocationException e)
                {
                    // The method's own exception is logged rather than thrown, so a failing click
                    // still finishes its frame.
                    Debug.LogError(e.InnerException);
                }
                return;
            }
        }
        // A missing method prints this line but is not an error, and the frame still plays.
        Console.WriteLine($"no method {method} on {target.name}");
    }

    private static EventTrigger TriggerOf(string path)
    {
        // A missing object and an object without an EventTrigger give the same error.
        return Find(path)?.GetComponent<EventTrigger>() ?? throw new ArgumentException($"no EventTrigger on {path}");
    }

    private static string PathOf(GameObject target)
    {
        Transform parent = target.transform.parent;
        // Built root first by recursion, e.g. "Canvas/TradeA/InfoText"; a root object's path is
        // just its name.
        return parent == null ? target.name : PathOf(parent.gameObject) + "/" + target.name;
    }
}
