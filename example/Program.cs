using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the splash screen, runs the frames, feeds the typed input script to the
/// stand-in engine and prints what the screen shows once a second of game time.
/// </summary>
public static class Game {
    public static void Main(string[] args) {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Start();
        string line;
        while (!Host.QuitRequested && (line = input.ReadLine()) != null) {
            if (!Command(line)) Console.WriteLine("cannot read: " + line);
        }
        if (Host.QuitRequested) Console.WriteLine("the game quit");
    }

    public static void Start() {
        Host.Reset();
        Scenes.Register();
        SceneManager.LoadScene(0);
        Host.Frame();
    }

    /// <summary>Runs one line of the input script; false when it cannot be read.</summary>
    public static bool Command(string line) {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try {
            switch (words[0] + " " + words.Length) {
                case "wait 2": Wait(Number(words[1])); return true;
                case "press 2": Input.SetButton(words[1], true); return true;
                case "release 2": Input.SetButton(words[1], false); return true;
                case "axis 3": Input.SetAxis(words[1], Number(words[2])); return true;
                case "mouse 3": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); return true;
                case "click 2":
                    MenuFunctions menu = Host.FindAll<MenuFunctions>().First();
                    if (words[1] == "Play") menu.Play();
                    else if (words[1] == "Quit") menu.Quit();
                    else return false;
                    Host.Frame();
                    return true;
            }
        } catch (FormatException) {
        } catch (InvalidOperationException) {
        }
        return false;
    }

    static float Number(string word) {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Wait(float seconds) {
        for (int i = (int)Math.Round(seconds / Host.frameTime); i > 0 && !Host.QuitRequested; i--) {
            int second = (int)Math.Floor(Time.time + 1e-4);
            Host.Frame();
            if ((int)Math.Floor(Time.time + 1e-4) > second) Console.WriteLine(Status());
        }
    }

    /// <summary>One line of what the screen shows.</summary>
    public static string Status() {
        string line = string.Format(CultureInfo.InvariantCulture, "t={0:F1}s scene {1}", Time.time, SceneManager.GetActiveScene().buildIndex);
        List<HealthDisplay> healthBars = Host.FindAll<HealthDisplay>();
        List<LungDisplay> breathBars = Host.FindAll<LungDisplay>();
        foreach (Player player in Host.FindAll<Player>()) {
            List<FootSoldier> units = Host.FindAll<FootSoldier>().Where(u => u.gameObject.activeInHierarchy && u.Owner == player.PlayerIndex).ToList();
            Vector3 sum = units.Aggregate(Vector3.zero, (s, u) => s + u.transform.position);
            line += string.Format(CultureInfo.InvariantCulture, " | P{0} {1} {2} health {3:F2} breath {4:F2} horn {5} units {6} at {7}",
                player.PlayerIndex + 1, player.gameObject.activeSelf ? "at" : "out, last at", player.transform.position,
                Fill(healthBars.FirstOrDefault(b => Scenes.Get<Player>(b, "player") == player)),
                Fill(breathBars.FirstOrDefault(b => Scenes.Get<Player>(b, "player") == player)),
                Scenes.Get<CarnyxSounds>(player, "sounds").Playing ? "on" : "off", units.Count, units.Count > 0 ? sum / units.Count : Vector3.zero);
        }
        foreach (CaptureStructure structure in Host.FindAll<CaptureStructure>()) {
            line += string.Format(CultureInfo.InvariantCulture, " | structure owner {0} visual {1:F0} {2}",
                structure.Owner, structure.VisualOwnership, structure.GetComponent<MeshRenderer>().sharedMaterial);
        }
        if (Scenes.winText && Scenes.winText.text != "") line += " | \"" + Scenes.winText.text + "\" in " + Scenes.winText.color;
        return line;
    }

    static string Fill(Component bar) {
        return bar == null ? "-" : bar.GetComponent<Image>().fillAmount.ToString("F2", CultureInfo.InvariantCulture);
    }
}
