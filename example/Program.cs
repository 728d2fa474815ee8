/*
 * Runs the game from text commands on standard input. A reader thread queues typed lines while the
 * main thread advances frames, and each queued line is echoed, parsed and run between frames.
 * Frames are paced against a stopwatch so that game time follows wall time. Commands set keys and
 * the mouse, change UI widgets found by object name, or print a text dump of what is visible. Only
 * the main thread touches the scene; the reader thread only fills the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Object = UnityEngine.Object;

/// <summary>
/// The host program's part: loads the scene, runs the player loop in real time and takes the
/// player's keyboard, mouse and UI from typed lines (see README.md).
/// </summary>
public static class Program
{
    /// <summary>
    /// Shared by frame pacing and the wait command.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Clock time, in seconds, at which the next frame is due.
    /// </summary>
    static double nextFrame;

    public static void Main()
    {
        Scene.Build();

        // CompleteAdding at end of input makes IsCompleted true once the queue is empty, which
        // ends the loop below.
        BlockingCollection<string> lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so reading gets its own thread; as a background thread it does
        // not keep the process alive after Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        // Frames go on while no line is typed; input ends at quit or at its end.
        while (!lines.IsCompleted)
        {
            // TryTake with no timeout returns at once. Queued lines therefore run back to back,
            // and frames run only while the queue is empty.
            if (!lines.TryTake(out string line))
                Frame();
            else if (!Play(line))
                break;
        }
    }

    /// <summary>
    /// One frame of the player loop, kept to real time at the game's target frame rate.
    /// </summary>
    public static void Frame()
    {
        // Example: a targetFrameRate of 30 gives about 0.033 s per frame; a value of zero or less
        // falls back to 60, about 0.0167 s.
        float frameTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
        EngineLoop.Frame(frameTime);
        // The due time never lags the clock by more than one frame. Example: with a frame due at
        // 2.0 s and the clock at 5.0 s, it jumps to 4.983 s, so a stall causes no burst of
        // catch-up frames.
        nextFrame = Math.Max(nextFrame + frameTime, clock.Elapsed.TotalSeconds - frameTime);
        double sleep = nextFrame - clock.Elapsed.TotalSeconds;
        if (sleep > 0)
            Thread.Sleep(TimeSpan.FromSeconds(sleep));
    }

    /// <summary>
    /// Carries out one typed line; false at quit.
    /// </summary>
    public static bool Play(string line)
    {
        Console.WriteLine("> " + line);
        // At most three words, and the third keeps its inner spaces: "type Chat hello there"
        // yields the text "hello there".
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // Missing arguments become empty strings, which Number rejects with a FormatException.
            Run(words, words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : "");
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            // Only these exception types are reported here; any other exception leaves Play and
            // ends the program.
            Console.WriteLine("can't do that: " + e.Message);
        }
        // A blank line goes on; only a first word of exactly quit stops the loop.
        return words.Length == 0 || words[0] != "quit";
    }

    static void Run(string[] words, string argument, string rest)
    {
        switch (words.Length > 0 ? words[0] : "")
        {
            case "":
            case "quit": break;
            case "wait":
                // Runs frames until the clock passes now plus the given seconds; zero or a
                // negative time runs none.
                for (double end = clock.Elapsed.TotalSeconds + Number(argument); clock.Elapsed.TotalSeconds < end;)
                    Frame();
                break;
            case "press":
                // The key stays down for exactly one frame.
                Input.SetKey(argument, true);
                Frame();
                Input.SetKey(argument, false);
                break;
            // hold and release run no frame; the state lasts until it is changed.
            case "hold": Input.SetKey(argument, true); break;
            case "release": Input.SetKey(argument, false); break;
            case "mouse": Input.SetMouse(Number(argument), Number(rest)); break;
            case "type":
                TMP_InputField field = Find<TMP_InputField>(argument);
                if (field != null)
                    field.text = rest;
                break;
            case "click":
                Button button = Find<Button>(argument);
                // Listeners are invoked directly, but only when no canvas group on the way up to
                // the root refuses interaction.
                if (button != null && Clickable(button))
                    button.onClick.Invoke();
                else if (button != null)
                    Console.WriteLine(argument + " can't be clicked now");
                break;
            case "slide":
                Slider slider = Find<Slider>(argument);
                // Slider clamps the value to its range, rounds it if wholeNumbers is set, and
                // raises onValueChanged when the value changes.
                if (slider != null)
                    slider.value = Number(rest);
                break;
            case "screen": Console.Write(Screenshot()); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    /// <summary>
    /// Invariant culture means the decimal point is always '.'; empty or non-numeric text throws
    /// FormatException.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static T Find<T>(string name) where T : Component
    {
        // GameObject.Find matches only active objects, so inactive widgets count as not on screen.
        GameObject obj = GameObject.Find(name);
        T component = obj != null ? obj.GetComponent<T>() : null;
        if (component == null)
            Console.WriteLine("no " + typeof(T).Name + " named " + name + " on screen");
        return component;
    }

    /// <summary>
    /// A faded-out canvas group takes no clicks, as the shop's does outside the pre-round.
    /// </summary>
    static bool Clickable(Button button)
    {
        for (Transform t = button.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.interactable)
                return false;
        }
        return true;
    }

    /// <summary>
    /// What the screen shows: active texts, fields, sliders and images, the players and the camera.
    /// </summary>
    public static string Screenshot()
    {
        StringBuilder screen = new StringBuilder("--- screen\n");
        // FindObjectsOfType skips inactive objects. The filter drops texts that are disabled,
        // empty or fully transparent.
        foreach (TMP_Text text in Object.FindObjectsOfType<TMP_Text>().Where(t => t.enabled && t.text != "" && t.alpha > 0))
            screen.AppendLine("text   " + text.name + ": " + text.text);
        foreach (TMP_InputField field in Object.FindObjectsOfType<TMP_InputField>())
            screen.AppendLine("field  " + field.name + ": " + field.text);
        foreach (Button button in Object.FindObjectsOfType<Button>())
            screen.AppendLine("button " + button.name + (Clickable(button) ? "" : " (faded)"));
        foreach (Slider slider in Object.FindObjectsOfType<Slider>())
            screen.AppendLine("slider " + slider.name + " = " + slider.value.ToString("0.###", CultureInfo.InvariantCulture));
        foreach (Image image in Object.FindObjectsOfType<Image>().Where(i => i.enabled && i.color.a > 0))
        {
            screen.Append("image  " + image.name);
            // Fill is printed only when partial; for example, 0.25 adds " fill 0.25".
            if (image.fillAmount < 1)
                screen.Append(" fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
            if (image is ProceduralImage procedural)
                screen.Append(" radii " + procedural.Info.radius);
            screen.AppendLine();
        }
        foreach (ClientPlayer player in ClientPlayer.List.Values)
        {
            screen.AppendLine("player " + player.name + " at " + player.transform.position + " health " + player.health
                + " team " + player.Team + (player.isAttacker ? " attacker" : "") + (player.isDead ? " dead" : "")
                + " weapon " + Weapon(player));
        }
        // The only camera tagged MainCamera that Scene builds sits inside the inactive local
        // player prefab. This line therefore appears only once an active copy exists.
        if (Camera.main != null)
            screen.AppendLine("camera fov " + Camera.main.fieldOfView);
        return screen.ToString();
    }

    static string Weapon(ClientPlayer player)
    {
        // The local player carries a WeaponManager, and its current index picks the held weapon.
        WeaponManager manager = player.GetComponent<WeaponManager>();
        if (manager != null && manager.weapons.Count > 0)
            return manager.weapons[manager.currentWeapon].Data.type.ToString();
        // Other players' copies carry a WeaponSwitcher instead, where the held weapon is the first
        // one whose mesh is active.
        WeaponSwitcher switcher = player.GetComponent<WeaponSwitcher>();
        Weapon shown = switcher != null ? switcher.weapons.FirstOrDefault(w => w.Mesh.activeSelf) : null;
        return shown != null ? shown.Data.type.ToString() : "none";
    }
}
