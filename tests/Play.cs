/*
 * Base class for xunit tests that play the game through Start's text commands. The constructor
 * redirects the console into Printed and then calls Start.Begin, so everything printed from
 * startup on can be checked. Helpers turn steps into commands such as wait, say, down/up Space and
 * send. Dispose restores the console and fails the test if Debug.LogException wrote anything
 * during the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DefaultNamespace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Plays the game from the start: its scenes, its commands, what it prints.
/// </summary>
public abstract class Play : IDisposable
{
    /// <summary>
    /// A single temp folder is shared by every test in the process; Wav names files by amplitude,
    /// so a repeated amplitude rewrites the same file.
    /// </summary>
    private static readonly string WavFolder = Directory.CreateTempSubdirectory("chant").FullName;
    private readonly TextWriter _console = Console.Out;
    protected readonly StringWriter Printed = new StringWriter();

    protected Play()
    {
        Console.SetOut(Printed);
        Start.Begin();
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        // Debug.LogException prints this prefix, and Engine.Send logs exceptions instead of
        // throwing, so this assert is what turns them into a failed test.
        Assert.DoesNotContain("[exception]", Printed.ToString());
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Start.Run(command);
    }

    protected static void WaitUntil(Func<bool> condition, float seconds)
    {
        // Steps 0.02 s at a time for at most seconds/0.02 frames (1 s gives up to 50 waits),
        // stopping early once the condition holds; a condition never met fails the assert.
        for (int i = 0; i < seconds / Engine.FrameSeconds && !condition(); i++) Run("wait 0.02");
        Assert.True(condition());
    }

    /// <summary>
    /// Splitting on n occurrences gives n+1 pieces: text printed twice yields 3 pieces, so 2.
    /// Overlapping occurrences count once.
    /// </summary>
    protected int Count(string text) => Printed.ToString().Split(text).Length - 1;

    /// <summary>A one-second 220 Hz tone of that amplitude, as a 16 kHz mono 16-bit WAV file.</summary>
    protected static string Wav(float amplitude)
    {
        string path = Path.Combine(WavFolder, $"{amplitude}.wav");
        // 16000 samples at 16 kHz make one second; amplitude 1 reaches the full 16-bit range of
        // 32767.
        var samples = Enumerable.Range(0, 16000).Select(i => (short)(amplitude * 32767 * Math.Sin(2 * Math.PI * 220 * i / 16000)));
        byte[] data = samples.SelectMany(BitConverter.GetBytes).ToArray();
        using var writer = new BinaryWriter(File.Create(path));
        writer.Write("RIFF".ToCharArray());
        // RIFF size counts the 36 header bytes after this field plus the data: 36 + 32000 = 32036
        // for one second of 2-byte samples.
        writer.Write(36 + data.Length);
        writer.Write("WAVEfmt ".ToCharArray());
        writer.Write(new byte[] { 16, 0, 0, 0, 1, 0, 1, 0 });
        writer.Write(16000);
        writer.Write(32000);
        writer.Write(new byte[] { 2, 0, 16, 0 });
        writer.Write("data".ToCharArray());
        writer.Write(data.Length);
        writer.Write(data);
        return path;
    }

    /// <summary>Holds Space for a second while the microphone hears a tone and the recognizer hears the text.</summary>
    protected static void Take(float amplitude, string text) =>
        Run($"say {Wav(amplitude)} {text}", "down Space", "wait 1", "up Space", "wait 0.6");

    protected static void Opening() => Run("send MainMenuUI Button_TitleStartGame", "send MainMenuUI AE_BeginAnimationClip1End",
        "send MainMenuUI Button_ClickDialogue", "send MainMenuUI Button_ClickDialogue", "send MainMenuUI Button_ClickDialogue",
        "send MainMenuUI Button_ClickDialogue");

    /// <summary>The opening and the voice tutorial, with a soft, a middle and a loud take.</summary>
    protected static void Calibrate()
    {
        Opening();
        Take(0.2f, "哈呀");
        Take(0.5f, "嘿喽");
        Take(0.9f, "哈利路亚");
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// GameObject.Find gives null when no active object has that name, and GetComponent on it then
    /// throws.
    /// </summary>
    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<UnityEngine.UI.Text>(name).text;
    protected static string SceneName => SceneManager.GetActiveScene().name;
    protected static PlayerCharacterBehaviour Player => Get<PlayerCharacterBehaviour>("Player");
    protected static PlayerBehaviourModel Model => Player.GetPlayerModel();
    protected static float EnemyHealth(string name) => Get<EnemyBase>(name).SelfHealthPower;
    /// <summary>
    /// Looks only in active objects of owner's hierarchy, since includeInactive is left false.
    /// </summary>
    protected static object Parameter(GameObject owner, string parameter) => owner.GetComponentInChildren<Animator>().Parameters.GetValueOrDefault(parameter);
    protected static object Parameter(Component owner, string parameter) => Parameter(owner.gameObject, parameter);
}
