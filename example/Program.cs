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
    const float FrameTime = 1f / 60f;

    public static void Main()
    {
        Scene.Build();

        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double frameStart = 0, busyUntil = 0;
        KeyCode? pressed = null;
        while (true)
        {
            double now = clock.Elapsed.TotalSeconds;
            if (now >= busyUntil && pressed == null)
            {
                if (lines.TryTake(out string line))
                {
                    Console.WriteLine("> " + line);
                    string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    if (words[0] == "quit")
                        break;
                    if (words[0] == "wait")
                        busyUntil = now + Number(words[1]);
                    else if (words[0] == "press")
                        Input.SetKey((KeyCode)(pressed = Key(words[1])), true);
                    else
                        Run(words);
                }
                else if (lines.IsCompleted)
                    break;
            }
            else if (pressed != null)
            {
                Input.SetKey(pressed.Value, false);
                pressed = null;
            }

            EngineLoop.Frame(FrameTime);
            frameStart += FrameTime;
            double sleep = frameStart - clock.Elapsed.TotalSeconds;
            if (sleep > 0)
                Thread.Sleep(TimeSpan.FromSeconds(sleep));
            else
                frameStart = clock.Elapsed.TotalSeconds;
        }
    }

    static void Run(string[] words)
    {
        string argument = words.Length > 1 ? words[1] : "";
        string rest = words.Length > 2 ? words[2] : "";
        switch (words[0])
        {
            case "hold": Input.SetKey(Key(argument), true); break;
            case "release": Input.SetKey(Key(argument), false); break;
            case "mouse": Input.SetMouse(Number(argument), Number(rest)); break;
            case "type":
                TMP_InputField field = Find<TMP_InputField>(argument);
                if (field != null)
                    field.text = rest;
                break;
            case "click":
                Button button = Find<Button>(argument);
                if (button != null && Clickable(button))
                    button.onClick.Invoke();
                else if (button != null)
                    Console.WriteLine(argument + " can't be clicked now");
                break;
            case "slide":
                Slider slider = Find<Slider>(argument);
                if (slider != null)
                    slider.value = Number(rest);
                break;
            case "screen": Console.Write(Screenshot()); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// A key by its KeyCode name or, like Input.GetKey("1"), by its character.
    /// </summary>
    static KeyCode Key(string name)
    {
        if (name.Length == 1 && char.IsDigit(name[0]))
            name = "Alpha" + name;
        return Enum.Parse<KeyCode>(name, true);
    }

    static T Find<T>(string name) where T : Component
    {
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
        if (Camera.main != null)
            screen.AppendLine("camera fov " + Camera.main.fieldOfView);
        return screen.ToString();
    }

    static string Weapon(ClientPlayer player)
    {
        WeaponManager manager = player.GetComponent<WeaponManager>();
        if (manager != null && manager.weapons.Count > 0)
            return manager.weapons[manager.currentWeapon].Data.type.ToString();
        WeaponSwitcher switcher = player.GetComponent<WeaponSwitcher>();
        Weapon shown = switcher != null ? switcher.weapons.FirstOrDefault(w => w.Mesh.activeSelf) : null;
        return shown != null ? shown.Data.type.ToString() : "none";
    }
}
