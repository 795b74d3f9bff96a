// The example host: it does the engine's part for the app's scripts (the frame loop, scene
// loading, a player's input) and reads typed commands from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        // Every scene load the scripts ask for is printed as "scene: name" and then built by
        // Scenes.Build from that name.
        EngineHost.SceneLoader = name =>
        {
            Console.WriteLine("scene: " + name);
            Scenes.Build(name);
        };
        // Only errors, asserts and exceptions reach the console, prefixed by the lowercased
        // LogType, so an error logs "error: message"; plain logs and warnings are dropped.
        Application.logMessageReceived += (condition, stackTrace, type) =>
        {
            if (type != LogType.Log && type != LogType.Warning)
                Console.WriteLine(type.ToString().ToLowerInvariant() + ": " + condition);
        };

        var lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so a background thread fills the queue while the main loop
        // keeps the frames going; IsBackground lets the process end on quit while the reader is
        // still waiting.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            // At end of input the queue is closed. IsCompleted turns true only once the queued
            // lines are taken, so every line already read still runs.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!lines.IsCompleted)
        {
            // A zero timeout never waits: with no line queued, the loop advances one frame with
            // Tick and polls again.
            if (!lines.TryTake(out string line, 0))
            {
                EngineHost.Tick();
                continue;
            }
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without the settle time below.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try
            {
                // Unknown commands and thrown errors each print one line and the loop goes on; the
                // settle time still follows both.
                if (!Commands.Run(line)) Console.WriteLine("unknown command: " + line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            // A player takes a moment between two commands: let the screen settle.
            EngineHost.RunFor(0.2f);
        }
        // Reached on quit or at end of input.
        EngineHost.Reset(quit: true);
        return 0;
    }
}

/// <summary>The typed commands: each is the public static method of its name taking the rest
/// of the line; other files of the example add theirs.</summary>
public static partial class Commands
{
    /// <summary>
    /// The first word must be all lowercase; it picks the public static method whose lowercased
    /// name equals it. Run itself can't be picked, and Find counts as a command too. The trimmed
    /// rest of the line, or "" if there is none, is the single string argument, e.g. "wait 0.5"
    /// calls Wait("0.5").
    /// </summary>
    public static bool Run(string line)
    {
        string[] parts = line.Split(' ', 2);
        MethodInfo command = typeof(Commands).GetMethods(BindingFlags.Public | BindingFlags.Static)
            .FirstOrDefault(m => m.Name.ToLowerInvariant() == parts[0] && m.Name != nameof(Run));
        if (command == null) return false;
        try
        {
            command.Invoke(null, new object[] { parts.Length > 1 ? parts[1].Trim() : "" });
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the command's own exception with its stack, so Main prints that message
            // rather than the reflection wrapper's.
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    public static void Scene(string name)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name);
        EngineHost.Tick();
    }

    public static void Type(string arg)
    {
        // The path is the first word, so it can't hold spaces. The rest of the line, spaces
        // included, becomes the field's text, or "" when absent.
        string[] typed = arg.Split(' ', 2);
        Find(typed[0]).GetComponent<InputField>().text = typed.Length > 1 ? typed[1] : "";
    }

    public static void Toggle(string arg)
    {
        string[] toggled = arg.Split(' ', 2);
        // Only the exact word "on" turns it on; any other word, or none, turns it off.
        Find(toggled[0]).GetComponent<Toggle>().isOn = toggled.Length > 1 && toggled[1].Trim() == "on";
    }

    public static void Wait(string seconds)
    {
        // Seconds are parsed with the invariant culture, so "0.5" works everywhere; text that
        // doesn't parse throws, and Main prints the error.
        EngineHost.RunFor(float.Parse(seconds, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The argument is ignored; every active object under each scene root is printed with its
    /// slash-separated path.
    /// </summary>
    public static void Show(string arg)
    {
        foreach (GameObject root in Scenes.Roots())
            Show(root.transform, root.name);
    }

    public static GameObject Find(string path)
    {
        // GameObject.Find only sees active objects, so a hidden one fails here with a message
        // naming the path.
        GameObject obj = GameObject.Find(path);
        if (obj == null) throw new ArgumentException("no active object " + path);
        return obj;
    }

    /// <summary>Presses the active, interactable Button at the path, as a tap would.</summary>
    public static void Click(string path)
    {
        Button button = Find(path).GetComponent<Button>();
        // Taps reach buttons only through an enabled EventSystem, where the scene has one.
        EventSystem events = UnityEngine.Object.FindObjectOfType<EventSystem>();
        // && binds before ||, so a scene with no EventSystem still lets the press through while a
        // disabled one blocks it. A missing, disabled or non-interactable Button also blocks it.
        if (button == null || !button.interactable || !button.enabled || events != null && !events.enabled)
            throw new ArgumentException("no button to press at " + path);
        // Invokes the listeners directly, with no pointer event.
        button.onClick.Invoke();
    }

    static void Show(Transform t, string path)
    {
        // An inactive object ends the walk, so nothing beneath it is printed even if a child is
        // itself active.
        if (!t.gameObject.activeSelf) return;
        var sb = new StringBuilder(path);
        Text text = t.GetComponent<Text>();
        // Newlines become a literal \n so that every object stays on one output line; a disabled
        // Text is left out.
        if (text != null && text.enabled) sb.Append("  text=\"").Append(text.text?.Replace("\n", "\\n")).Append('"');
        InputField input = t.GetComponent<InputField>();
        // InputField and Toggle values are printed even when those components are disabled.
        if (input != null) sb.Append("  input=\"").Append(input.text).Append('"');
        Image image = t.GetComponent<Image>();
        if (image != null && image.enabled && image.sprite != null) sb.Append("  sprite=").Append(image.sprite.name);
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null) sb.Append("  toggle=").Append(toggle.isOn ? "on" : "off");
        Console.WriteLine(sb.ToString());
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            Show(child, path + "/" + child.name);
        }
    }
}
