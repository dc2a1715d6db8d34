// The start: does the Unity player's part. It builds the scenes and prefabs, loads StartScene and
// reads commands from standard input, one a line, printing the screen as text after each.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Prints the first screen before reading any input, then for each line prints either the error
    /// or the new screen, never both.
    /// </summary>
    public static void Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Start();
        Console.Write(Screen());
        string line;
        // World.quit is tested before ReadLine, so after a quit command the loop ends without
        // waiting for another line; end of input also ends it.
        while (!World.quit && (line = Console.ReadLine()) != null)
        {
            string error = Do(line);
            if (error != null)
                Console.WriteLine(error);
            else if (!World.quit)
                Console.Write(Screen());
        }
    }

    /// <summary>
    /// Registers the scenes and prefabs, loads StartScene and runs its first frame.
    /// </summary>
    public static void Start()
    {
        // Register runs before LoadLevel so that StartScene already has its builder when it is
        // loaded.
        Scenes.Register();
        Application.LoadLevel("StartScene");
        World.Frame();
    }

    /// <summary>
    /// Runs one command; gives the line that says what is wrong, or null.
    /// </summary>
    public static string Do(string command)
    {
        // Runs of spaces give no empty words, so "  wait   1" reads as two words, and a blank line
        // gives none and falls to the default case.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float number;
        // Stays 1 unless click is given a third word, so a bare click takes the first match.
        int index = 1;
        switch (words.Length > 0 ? words[0] : "")
        {
            case "key":
                KeyCode key;
                // Enum.IsDefined turns away numbers such as "500" that TryParse accepts without
                // matching a named key.
                if (words.Length != 2 || !Enum.TryParse(words[1], out key) || !Enum.IsDefined(key))
                    return "usage: key <A|D|LeftArrow|RightArrow|LeftControl|RightControl|Escape>";
                Input.PressKey(key);
                // Unlike axis and select, a key press is followed by play time: two frame lengths
                // of World.Run.
                World.Run(2 * World.FrameTime);
                return null;

            case "axis":
                // The invariant culture makes "0.5" parse the same under any system locale; no
                // frame is run after the axis is set.
                if (words.Length != 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    return "usage: axis <name> <value>";
                Input.SetAxis(words[1], number);
                return null;

            case "click":
                // Takes two or three words; an index of 0 or less passes here but never matches in
                // Find, because --index goes past zero, so it ends as "not on the screen".
                if (words.Length < 2 || words.Length > 3 || words.Length == 3 && !int.TryParse(words[2], out index))
                    return "usage: click <object name> [n]";
                GameObject target = Find(words[1], index);
                if (target == null)
                    return "not on the screen: " + words[1];
                // One frame follows the click.
                UICamera.Click(target);
                World.Frame();
                return null;

            case "select":
                // Needs exactly three words; only the first active object of that name is tried,
                // and the item must equal one in items exactly.
                GameObject list = words.Length == 3 ? Find(words[1], 1) : null;
                UIPopupList popupList = list == null ? null : list.GetComponent<UIPopupList>();
                if (popupList == null || !popupList.items.Contains(words[2]))
                    return "no such popup list or item on the screen: " + command.Trim();
                // The setter runs onChange only when the value differs from the current one, and
                // no frame is run afterwards.
                popupList.value = words[2];
                return null;

            case "wait":
                // Zero seconds is allowed; negative or unparsable seconds give the usage line.
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number) || number < 0)
                    return "usage: wait <seconds>";
                World.Run(number);
                return null;

            case "quit":
                // Returns null like the others; Main prints no screen once World.quit is set.
                Application.Quit();
                return null;

            default:
                return "unknown command: " + command.Trim() + " (key, axis, click, select, wait, quit)";
        }
    }

    /// <summary>
    /// The n-th active object of that name, parents before children, or null.
    /// </summary>
    public static GameObject Find(string name, int index)
    {
        // The index is passed by ref through every root in turn, so n counts matches across all
        // roots: with one "Label" under each of two roots, n = 2 gives the one under the second
        // root.
        foreach (GameObject root in World.roots)
        {
            GameObject found = Find(root.transform, name, ref index);
            if (found != null)
                return found;
        }
        return null;
    }

    static GameObject Find(Transform transform, string name, ref int index)
    {
        // An inactive object hides its whole subtree, so the search stops here; checking
        // activeSelf at each level is enough for that.
        if (!transform.gameObject.activeSelf)
            return null;
        // The && lets index drop only on a name match; with index 2 the first match makes it 1 and
        // the second match is returned.
        if (transform.gameObject.name == name && --index == 0)
            return transform.gameObject;
        foreach (Transform child in transform)
        {
            GameObject found = Find(child, name, ref index);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// The active labels, sprites and textures with their positions, and what the audio plays.
    /// </summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // Time is shown with two decimals in the invariant culture, e.g. "== scene0 at 1.25s".
        screen.AppendFormat(CultureInfo.InvariantCulture, "== {0} at {1:0.00}s", World.sceneName, Time.time);
        AudioSource[] sources = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        // The audio part is added only when exactly two sources exist; the first is printed as
        // music and the second's lastOneShot as the last sound.
        if (sources.Length == 2)
        {
            screen.AppendFormat(" | music: {0} {1}", Name(sources[0].clip), sources[0].isPlaying ? "playing" : "stopped");
            screen.AppendFormat(" | last sound: {0}", Name(sources[1].lastOneShot));
        }
        screen.AppendLine();
        // Walks roots and children in the same order as Find.
        foreach (GameObject root in World.roots)
            Print(root.transform, screen);
        return screen.ToString();
    }

    static void Print(Transform transform, StringBuilder screen)
    {
        // As in Find, an inactive object ends its subtree.
        if (!transform.gameObject.activeSelf)
            return;
        // One line per matching component, so an object with a label and a sprite prints two;
        // label newlines become " / " to keep each entry on one line.
        foreach (Component component in transform.gameObject.GetComponents<Component>())
        {
            if (component is UILabel)
                screen.AppendFormat("  label {0}: {1}\n", transform.name, ((UILabel)component).text.Replace("\n", " / "));
            else if (component is UISprite)
                screen.AppendFormat("  sprite {0}: {1} {2} at {3}\n", transform.name, ((UISprite)component).spriteName, ((UISprite)component).flip, transform.position);
            else if (component is UITexture)
                screen.AppendFormat("  texture {0}: {1}\n", transform.name, Name(((UITexture)component).mainTexture));
            else if (component is SpriteRenderer)
                screen.AppendFormat("  sprite renderer {0}: {1}\n", transform.name, Name(((SpriteRenderer)component).sprite));
        }
        foreach (Transform child in transform)
            Print(child, screen);
    }

    static string Name(UnityEngine.Object asset)
    {
        // Unity's overloaded == also gives "none" for a destroyed asset.
        return asset == null ? "none" : asset.name;
    }
}
