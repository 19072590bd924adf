// The start: it does Unity's part for the game. It loads the scene, runs the frames at a fixed deltaTime
// paced to real time, feeds the keys and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game in a console: Main installs MainScene.Build as the scene builder, loads scene 0,
/// then loops over frames until Escape. Each pass first drains every pending key into the fed
/// input, then steps one frame. Keys must be fed before Frame.Step, because Step clears the fed
/// input at its end. The Shown dictionary lives for the whole run, so PrintTexts prints only labels
/// whose text changed. PrintStatus reads the prog-jet's cell, heading and gauges straight from the
/// scene objects.
/// </summary>
public static class Program
{
    /// <summary>
    /// Seconds per frame, so 50 frames a second; printing every 10 frames is every 0.2 s, and every
    /// 50 frames is once a second.
    /// </summary>
    private const float c_DeltaTime = 0.02f;

    public static void Main()
    {
        Console.WriteLine("Prog-Jet: Left/Right arrows (or A/D) turn, 1..9 fire the ready actions, Enter presses the panel's button, Escape quits.");
        // LoadScene destroys the root objects and then calls this builder with the index, so the
        // builder must be set first.
        SceneManager.SceneBuilder = MainScene.Build;
        SceneManager.LoadScene(0);

        // Last text printed for each label; a label not yet in it counts as changed and is
        // printed.
        var Shown = new Dictionary<Text, string>();
        var Clock = Stopwatch.StartNew();
        for (long FrameIndex = 0; ; FrameIndex++)
        {
            while (Console.KeyAvailable)
            {
                // Every key pressed since the last frame lands in this one frame; input is held in
                // sets, so two Left presses before a step give a single turn.
                if (!FeedKey(Console.ReadKey(true).Key))
                {
                    return;
                }
            }
            Frame.Step(c_DeltaTime);

            // The texts are read a few times a second; the prog-jet and the gauges once a second.
            if (FrameIndex % 10 == 0)
            {
                PrintTexts(Shown);
            }
            if (FrameIndex % 50 == 0)
            {
                PrintStatus();
            }
            // Sleeps until frame N+1 is due, counted from the start: frame 0 is due at 20 ms, so
            // if 5 ms have passed it sleeps 15. A late loop gets 0 and runs frames back to back to
            // catch up, skipping none.
            Thread.Sleep((int)Math.Max(0, (FrameIndex + 1) * c_DeltaTime * 1000 - Clock.ElapsedMilliseconds));
        }
    }

    // False to quit.
    private static bool FeedKey(ConsoleKey Key)
    {
        switch (Key)
        {
            case ConsoleKey.LeftArrow:
            case ConsoleKey.A:
                Input.FeedButtonUp("ProgJet - Turn Left");
                break;
            case ConsoleKey.RightArrow:
            case ConsoleKey.D:
                Input.FeedButtonUp("ProgJet - Turn Right");
                break;
            case ConsoleKey.Enter:
                // The button of the visible panel
                if (GameEngine.Instance.MenuPanelUI.gameObject.activeInHierarchy)
                {
                    GameEngine.Instance.StartGameParty();
                }
                else if (GameEngine.Instance.GameOverPanelUI.gameObject.activeInHierarchy)
                {
                    GameEngine.Instance.ReturnToMainMenu();
                }
                break;
            case ConsoleKey.Escape:
                return false;
            default:
                if (Key >= ConsoleKey.D1 && Key <= ConsoleKey.D9)
                {
                    // D1..D9 and Alpha1..Alpha9 are both contiguous, so the offset maps across: D3
                    // gives Alpha1 + 2, which is Alpha3.
                    Input.FeedKeyDown(KeyCode.Alpha1 + (Key - ConsoleKey.D1));
                }
                else if (Key >= ConsoleKey.NumPad1 && Key <= ConsoleKey.NumPad9)
                {
                    Input.FeedKeyDown(KeyCode.Keypad1 + (Key - ConsoleKey.NumPad1));
                }
                break;
        }
        return true;
    }

    private static void PrintTexts(Dictionary<Text, string> Shown)
    {
        var Changes = new List<string>();
        foreach (Text Label in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            string Previous;
            if (!Shown.TryGetValue(Label, out Previous) || Previous != Label.text)
            {
                Shown[Label] = Label.text;
                Changes.Add(string.Format("{0}: {1}", Label.gameObject.name, Label.text));
            }
        }
        if (Changes.Count > 0)
        {
            // Every changed label goes on one line, joined by " | "; nothing is printed when none
            // changed.
            Console.WriteLine(string.Join(" | ", Changes));
        }
    }

    // The turn indicator stands on the centre of the jet's cell.
    private static void PrintStatus()
    {
        GameObject Player = GameObject.FindWithTag("Player");
        MapController[] Maps = UnityEngine.Object.FindObjectsOfType<MapController>();
        MapController.MapCell Cell;
        // Nothing is printed without a tagged player or a map, or when the indicator is off the
        // grid, as before generation. Only the first MapController found is used.
        if (Player == null || Maps.Length == 0 || !Maps[0].IsOverCell(Player.GetComponent<ProgJetController>().TurnIndicatorNode.position, out Cell))
        {
            return;
        }
        // Yaw is rounded to quarter turns: 268° gives 2.98, which rounds to 3; 355° rounds to 4,
        // and % 4 wraps it to 0, the same as 0°.
        var Heading = (Orientation)(Mathf.RoundToInt(Player.transform.eulerAngles.y / 90f) % 4);
        string Status = string.Format("  prog-jet on cell {0} ({1}) heading {2}", Cell.Position, Cell.Type, Heading);
        foreach (GaugeController Gauge in UnityEngine.Object.FindObjectsOfType<GaugeController>())
        {
            // {2:0%} turns a level of 0.756 into "76%".
            Status += string.Format(" | {0} {1}: {2:0%}{3} {4}", Gauge.ActionTextContent, Gauge.gameObject.name.Replace("Action Gauge for ", ""),
                Gauge.CurrentLevel, Gauge.IsReady ? " ready" : "", Gauge.ActionState);
        }
        Console.WriteLine(Status);
    }
}
