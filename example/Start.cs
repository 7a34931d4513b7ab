// The start: does the host's part that Unity would. It registers the scenes, prefabs and
// placeholder assets, loads MainMenu and runs the frames, feeding input from typed or scripted
// commands (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Wit.BaiduAip.Speech;

public static class Start
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Begin();
        string line;
        while (!Application.QuitRequested && (line = input.ReadLine()) != null)
        {
            Run(line);
        }

        return 0;
    }

    /// <summary>A fresh engine with the game's scenes and assets, MainMenu loaded.</summary>
    public static void Begin()
    {
        Engine.Reset();
        Asr.NextResult = null;
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Step();
    }

    public static void Run(string line)
    {
        string[] words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            if (!Command(words)) Console.WriteLine("can't read: " + line.Trim());
        }
        catch (Exception e) when (e is FormatException || e is IOException || e is UnauthorizedAccessException)
        {
            Console.WriteLine($"can't read: {line.Trim()} ({e.Message})");
        }
    }

    private static bool Command(string[] words)
    {
        string verb = words[0], argument = words.Length > 1 ? words[1] : null;
        switch (verb)
        {
            case "wait" when words.Length == 2:
                Wait(float.Parse(argument, CultureInfo.InvariantCulture));
                return true;
            case "down" when words.Length == 2:
            case "up" when words.Length == 2:
                Input.SetKey(Key(argument), verb == "down");
                return true;
            case "press" when words.Length == 2:
                Input.SetKey(Key(argument), true);
                Engine.Step();
                Input.SetKey(Key(argument), false);
                return true;
            case "axis" when words.Length == 3 && (argument == "Horizontal" || argument == "Vertical"):
                Input.SetAxis(argument, float.Parse(words[2], CultureInfo.InvariantCulture));
                return true;
            case "mouse" when words.Length == 3:
                Input.mousePosition = new Vector3(float.Parse(argument, CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
                return true;
            case "say" when words.Length >= 2:
                Microphone.SetNextTake(ReadWav(argument));
                Asr.NextResult = words.Length > 2 ? string.Join(" ", words.Skip(2)) : null;
                return true;
            case "send" when words.Length == 3:
                var target = GameObject.Find(argument);
                if (target == null) Console.WriteLine("no active object named " + argument);
                else target.SendMessage(words[2]);
                return true;
            case "load" when words.Length == 2:
                SceneManager.LoadScene(argument);
                Engine.Step();
                return true;
            case "show" when words.Length == 1:
                Show();
                return true;
            default:
                return false;
        }
    }

    private static KeyCode Key(string name) => Enum.TryParse(name, out KeyCode key) && char.IsLetter(name[0])
        ? key
        : throw new FormatException("no key named " + name);

    private static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Engine.FrameSeconds); i++)
        {
            Engine.Step();
        }
    }

    /// <summary>The samples of a 16-bit PCM mono WAV file.</summary>
    private static float[] ReadWav(string path)
    {
        byte[] bytes = File.ReadAllBytes(path);
        if (bytes.Length < 12 || BitConverter.ToString(bytes, 8, 4) != "57-41-56-45") throw new FormatException("not a WAV file");
        for (int at = 12; at + 8 <= bytes.Length; at += 8 + BitConverter.ToInt32(bytes, at + 4))
        {
            string chunk = System.Text.Encoding.ASCII.GetString(bytes, at, 4);
            if (chunk == "fmt " && (BitConverter.ToInt16(bytes, at + 8) != 1 || BitConverter.ToInt16(bytes, at + 10) != 1 || BitConverter.ToInt16(bytes, at + 22) != 16))
            {
                throw new FormatException("not 16-bit PCM mono");
            }

            if (chunk == "data")
            {
                int count = Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8) / 2;
                return Enumerable.Range(0, count).Select(i => BitConverter.ToInt16(bytes, at + 8 + 2 * i) / 32768f).ToArray();
            }
        }

        throw new FormatException("no data in the WAV file");
    }

    /// <summary>Prints the active scene as the player would see it.</summary>
    private static void Show()
    {
        string state = GameManager.Instance != null ? GameManager.Instance.GameRunStateEnum.ToString() : "-";
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, run state {state}, time scale {Time.timeScale}");
        foreach (var root in Engine.Roots) Show(root.transform, "");
    }

    private static void Show(Transform transform, string indent)
    {
        if (!transform.gameObject.activeSelf) return;
        var go = transform.gameObject;
        string line = $"{indent}{go.name} {(Vector2)transform.position}";
        if (go.GetComponent<Text>() is Text text) line += $" text \"{text.text}\"";
        if (go.GetComponent<Image>() is Image image) line += $" image {image.sprite?.name ?? "-"} {image.color}";
        if (go.GetComponent<Slider>() is Slider slider) line += $" slider {slider.value:F2}";
        if (go.GetComponent<Animator>() is Animator animator)
        {
            line += " animator {" + string.Join(", ", animator.Parameters.Select(p => $"{p.Key}={p.Value}")) + "}";
        }

        foreach (var source in go.GetComponentsInChildren<AudioSource>(true).Where(s => s.gameObject == go && s.clip != null))
        {
            line += $" audio {source.clip.name} volume {source.volume:F2}";
        }

        Console.WriteLine(line);
        for (int i = 0; i < transform.childCount; i++) Show(transform.GetChild(i), indent + "  ");
    }
}
