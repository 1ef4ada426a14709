using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's part: one typed command a line, delivered to the game as taps, drags, keys and
/// waits on the frame clock.
/// </summary>
public static class Commands
{
    /// <summary>Frames run after a command, so its effects show before the next one.</summary>
    public const int FramesAfterCommand = 5;

    public const string Help =
        "commands: click NAME [K] | swipe DX DY SECONDS | wait SECONDS | type NAME TEXT | key escape | screen | quit";

    /// <summary>Runs one command line; returns false on quit.</summary>
    public static bool Run(string line, TextWriter output)
    {
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        try
        {
            switch (words[0].ToLowerInvariant())
            {
                case "quit":
                case "exit":
                    return false;
                case "click" when words.Length == 2 || words.Length == 3:
                    Click(words[1], words.Length == 3 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 0, output);
                    break;
                case "swipe" when words.Length == 4:
                    Swipe(Number(words[1]), Number(words[2]), Number(words[3]));
                    break;
                case "wait" when words.Length == 2:
                    Engine.Run(Number(words[1]));
                    break;
                case "type" when words.Length >= 2:
                    Type(words[1], string.Join(" ", words.Skip(2)), output);
                    break;
                case "key" when words.Length == 2 && words[1].ToLowerInvariant() == "escape":
                    Input.PressKey(KeyCode.Escape);
                    Frames();
                    break;
                case "screen":
                    Screen(output);
                    break;
                default:
                    output.WriteLine("unknown command: " + line.Trim());
                    output.WriteLine(Help);
                    break;
            }
        }
        catch (FormatException)
        {
            output.WriteLine("not a number in: " + line.Trim());
        }
        return true;
    }

    static float Number(string word)
    {
        return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    static void Frames()
    {
        for (int i = 0; i < FramesAfterCommand; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>Active objects named so carrying T: the exact name first, else ignoring case.</summary>
    static T[] Named<T>(string name) where T : Component
    {
        var all = UnityEngine.Object.FindObjectsOfType<T>();
        var exact = all.Where(c => c.gameObject.name == name).ToArray();
        return exact.Length > 0 ? exact : all.Where(c => string.Equals(c.gameObject.name, name, StringComparison.OrdinalIgnoreCase)).ToArray();
    }

    /// <summary>Clicks the K-th (from 1) active button of that name, or with K 0 the first that can be clicked.</summary>
    static void Click(string name, int k, TextWriter output)
    {
        var buttons = Named<Button>(name);
        if (buttons.Length < Math.Max(k, 1))
        {
            output.WriteLine("no active button " + name + (k > 0 ? " " + k : ""));
            return;
        }
        var button = (k > 0 ? buttons.Skip(k - 1).Take(1) : buttons).FirstOrDefault(b => b.IsInteractable() && b.enabled);
        if (button == null)
        {
            output.WriteLine("button " + name + " is not interactable");
            return;
        }
        Engine.Guard(() => button.onClick.Invoke());
        Frames();
    }

    /// <summary>
    /// Presses at the screen's centre, drags by (dx, dy) pixels over the given time and releases:
    /// the swipe steers the player while held, and the release throws the snowball. Over a showing
    /// scroll view, the EventSystem hands it the drag (begin drag, drag, end drag).
    /// </summary>
    static void Swipe(float dx, float dy, float seconds)
    {
        var start = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
        var delta = new Vector3(dx, dy, 0);
        var scroll = UnityEngine.Object.FindObjectsOfType<ScrollRect>().FirstOrDefault(s => s.IsActive());
        var drag = new PointerEventData(EventSystem.current) { position = start, dragging = true };
        Input.SetMouse(start, true);
        Engine.Frame();
        Deliver(scroll, drag, ExecuteEvents.beginDragHandler);
        int frames = Math.Max(1, (int)Math.Round(seconds * 60));
        for (int i = 1; i <= frames; i++)
        {
            Vector2 position = start + delta * ((float)i / frames);
            drag.delta = position - drag.position;
            drag.position = position;
            Input.SetMouse(position, true);
            Deliver(scroll, drag, ExecuteEvents.dragHandler);
            Engine.Frame();
        }
        Input.SetMouse(start + delta, false);
        Deliver(scroll, drag, ExecuteEvents.endDragHandler);
        Frames();
    }

    static void Deliver<T>(ScrollRect scroll, PointerEventData drag, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        if (scroll != null)
        {
            Engine.Guard(() => { ExecuteEvents.Execute(scroll.gameObject, drag, handler); });
        }
    }

    static void Type(string name, string text, TextWriter output)
    {
        var fields = Named<InputField>(name);
        if (fields.Length == 0)
        {
            output.WriteLine("no active input field " + name);
            return;
        }
        var field = fields[0];
        field.text = text;
        Engine.Guard(() => field.onEndEdit.Invoke(text));
        Frames();
    }

    /// <summary>The current state, then every active text (its object's name and its text).</summary>
    static void Screen(TextWriter output)
    {
        output.WriteLine("state: " + CurrentState());
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (!string.IsNullOrEmpty(text.text))
            {
                output.WriteLine("  " + text.gameObject.name + ": " + text.text.Replace("\n", " "));
            }
        }
    }

    public static string CurrentState()
    {
        if (StateManager.Instance == null)
        {
            return "none";
        }
        foreach (var field in typeof(StateManager).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.GetValue(null) is StateManager.State state && StateManager.Instance.NowStateIs(state))
            {
                return state.Name;
            }
        }
        return "none";
    }
}
