// The start: does the engine's part of running the scripts. Reads a level and the keys to hold from
// a file and prints what the scene holds after each run of frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scene the scripts run in: the player with its clone prefab, and an IntTest object.
/// </summary>
public class Level
{
    /// <summary>
    /// The object the held keys drive; Report reads its position, its parent's tag and its player
    /// memory.
    /// </summary>
    public readonly GameObject Player;
    /// <summary>
    /// The sum of frames over every Run call; Report prints it as the frame number.
    /// </summary>
    public int Frames;

    public Level()
    {
        // Clears the static scene and input sets first, so a new Level keeps nothing from an
        // earlier one.
        Engine.Clear();
        // The prefab is never passed to Engine.Add, so it gets no Start or Update, is not in
        // Clones and is never moved; the player script only receives it as Prefab.
        GameObject prefab = new GameObject();
        prefab.AddComponent<CharacterController>();
        prefab.AddComponent<PrefabScript>();
        Player = new GameObject();
        // With the controller's default height of 2, a centre at y -13 puts the feet at -14, the
        // floor top the tests build.
        Player.transform.position = new Vector3(16f, -13f, 0);
        Player.AddComponent<CharacterController>();
        Player.AddComponent<player>().Prefab = prefab;
        Engine.Add(Player);
        GameObject test = new GameObject();
        test.AddComponent<IntTest>();
        Engine.Add(test);
    }

    public IEnumerable<PrefabScript> Clones => Engine.Objects.Select(o => o.GetComponent<PrefabScript>()).Where(c => c != null);

    public GameObject Box(string tag, float x, float y, float z, float width, float height, float depth)
    {
        GameObject box = new GameObject(tag);
        box.transform.position = new Vector3(x, y, z);
        box.AddComponent<BoxCollider>().size = new Vector3(width, height, depth);
        Engine.Add(box);
        return box;
    }

    /// <summary>
    /// Runs frames holding keys: "-" for none, else names from a, d, w and space joined by "+".
    /// </summary>
    public void Run(string keys, int frames)
    {
        // "a+space" maps to KeyCode.A and KeyCode.Space; names must be lowercase, and an unknown
        // one such as x makes First throw InvalidOperationException, which Main reports as an
        // unreadable line.
        KeyCode[] held = keys == "-" ? new KeyCode[0] : keys.Split('+').Select(Key).ToArray();
        // The same keys are held in every frame, so a key reads as pressed down only in the first
        // frame, and only if the frame before did not hold it.
        for (int i = 0; i < frames; i++)
            Engine.RunFrame(held);
        Frames += frames;
    }

    static KeyCode Key(string name) => Enum.GetValues<KeyCode>().First(k => k.ToString().ToLowerInvariant() == name);

    public string Report()
    {
        Transform parent = Player.transform.parent;
        string report = "frame " + Frames + ": player " + Text(Player.transform.position)
            + ", parent " + (parent == null ? "none" : parent.gameObject.tag) + "\n";
        foreach (PrefabScript clone in Clones)
            report += "clone lane " + clone.zPos + " at " + Text(clone.transform.position) + "\n";
        report += "memory: " + string.Join("; ", Player.GetComponent<player>().Memory) + "\n";
        return report + "boxes: " + string.Join(" ", Engine.Objects.Where(o => o.GetComponent<BoxCollider>() != null).Select(o => o.tag)) + "\n";
    }

    /// <summary>
    /// InvariantCulture keeps a dot as decimal mark in any locale; F2 gives two places, so 18.5
    /// prints as 18.50.
    /// </summary>
    static string Text(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", v.x, v.y, v.z);
}

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.WriteLine("usage: dotnet run --project example -- FILE");
            Console.WriteLine("  box TAG X Y Z W H D   a box of size W H D centred at X Y Z, tagged TAG");
            Console.WriteLine("  KEYS N                run N frames holding KEYS: - for none, else a, d, w, space joined by +");
            return 1;
        }
        Level level = new Level();
        string[] lines = File.ReadAllLines(args[0]);
        for (int n = 1; n <= lines.Length; n++)
        {
            string[] words = lines[n - 1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # print no report.
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            try
            {
                // A box line needs the keyword, a tag and six numbers; with any other count it
                // falls through and fails as a run line.
                if (words[0] == "box" && words.Length == 8)
                {
                    float[] v = words.Skip(2).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                    level.Box(words[1], v[0], v[1], v[2], v[3], v[4], v[5]);
                    continue;
                }
                if (words.Length != 2)
                    throw new FormatException();
                // NumberStyles.None accepts digits only, so a sign or point gives FormatException
                // and a count above int.MaxValue gives OverflowException.
                level.Run(words[0], int.Parse(words[1], NumberStyles.None));
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidOperationException)
            {
                // Reading stops at the first bad line; the reports for earlier lines are already
                // printed.
                Console.WriteLine("line " + n + " cannot be read: " + lines[n - 1]);
                return 1;
            }
            // A report follows every box line as well as every run line.
            Console.Write(level.Report());
        }
        return 0;
    }
}
