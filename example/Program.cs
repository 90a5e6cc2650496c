// The start: does the engine host's part. Builds the scene, runs its first frame, then reads one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    private const float FrameLength = 1f / 60f;

    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        int screen = Array.IndexOf(args, "--screen");
        if (screen >= 0)
        {
            var size = args[screen + 1].Split('x');
            EngineHost.SetScreen(int.Parse(size[0]), int.Parse(size[1]));
        }
        var scene = Scene.Build();
        EngineHost.Frame(FrameLength);
        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(Run(scene, line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)));
        }
        return 0;
    }

    /// <summary>One command; returns what the player is told back.</summary>
    public static string Run(Scene scene, string[] words)
    {
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "wait":
                for (int i = 0; i < Math.Round(F(1) * 60) && !EngineHost.QuitRequested; i++) EngineHost.Frame(FrameLength);
                return $"waited {words[1]} s";
            case "tap":
                EngineHost.Tap(scene.Camera.WorldToScreenPoint(new Vector3(F(1), F(2), 0)));
                EngineHost.Frame(FrameLength);
                return $"tapped ({words[1]}, {words[2]})";
            case "press":
                return Press(scene, words[1]);
            case "move":
                scene.Hexagon.transform.position = new Vector3(F(1), F(2), 0);
                scene.Hexagon.GetComponent<Rigidbody2D>().velocity = words.Length > 4 ? new Vector2(F(3), F(4)) : Vector2.zero;
                EngineHost.Frame(FrameLength);
                return $"ball at {scene.Hexagon.transform.position}";
            case "back":
                EngineHost.Key(KeyCode.Escape);
                EngineHost.Frame(FrameLength);
                return "back key";
            case "pause":
                EngineHost.SendApplicationPause(true);
                return "the app left the screen";
            case "video":
                // The Android activity reports a watched video, as UnitySendMessage does.
                GameObject.Find("PopUpManager").SendMessage("WatchVideoSuccess");
                return "video watched";
            case "show":
                return Show(scene);
            default:
                return "commands: wait S | tap X Y | press NAME | move X Y [VX VY] | back | pause | video | show";
        }
    }

    /// <summary>Pointer down, up and click on a UI object, as the event system does.</summary>
    private static string Press(Scene scene, string name)
    {
        var all = UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)
            .SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).ToList();
        var target = all.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? all.FirstOrDefault(g => g.name == name);
        if (target == null) return $"no object named {name}";
        if (!target.activeInHierarchy) return $"{name} is not active";
        // The event system's rules: a group that blocks no raycasts or is not interactable takes no
        // press, and an Image drawn above the object's centre takes the press instead.
        if (Groups(target.transform).Any(g => !g.blocksRaycasts || !g.interactable)) return $"{name} takes no input now";
        var own = target.GetComponentsInChildren<Transform>(true);
        var cover = all.Skip(all.IndexOf(target) + 1).LastOrDefault(g => g.activeInHierarchy && g.GetComponent<Image>() != null
            && !own.Contains(g.transform) && Groups(g.transform).All(c => c.blocksRaycasts) && Holds((RectTransform)g.transform, target.transform.position));
        if (cover != null) return $"{name} is covered by {cover.name}";
        EngineHost.MoveMouse(target.transform.position);
        var button = target.GetComponent<Button>();
        if (button != null)
        {
            var rect = (RectTransform)target.transform;
            scene.UI.OnButtonDown(rect);
            scene.UI.OnPointerUp(rect);
            if (!button.interactable) return $"{name} is not interactable";
            button.onClick.Invoke();
        }
        else
        {
            var data = new PointerEventData { position = target.transform.position };
            for (var t = target.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<IPointerDownHandler>() is IPointerDownHandler down)
                {
                    down.OnPointerDown(data);
                    (down as IDragHandler)?.OnDrag(data);
                    break;
                }
            }
        }
        EngineHost.Frame(FrameLength);
        return $"pressed {name}";
    }

    private static IEnumerable<CanvasGroup> Groups(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup group) yield return group;
    }

    private static bool Holds(RectTransform rect, Vector3 point) =>
        Math.Abs(point.x - rect.position.x) <= rect.sizeDelta.x * rect.lossyScale.x / 2 &&
        Math.Abs(point.y - rect.position.y) <= rect.sizeDelta.y * rect.lossyScale.y / 2;

    private static string Show(Scene scene)
    {
        var ball = scene.Hexagon.transform.position;
        var open = scene.Panels.Where(p => p.Value.activeInHierarchy).Select(p => p.Key);
        var blocks = scene.TowerParts.GetComponentsInChildren<Collider2D>()
            .Where(c => c.CompareTag("Destroyable") || c.CompareTag("Portal") || c.CompareTag("Finish"))
            .Select(c => $"{c.tag.ToLowerInvariant()} {c.transform.position}");
        return $"score {scene.Hexagon.Score} | label {scene.ScoreText.text} | best {PlayerPrefs.GetInt("HighScore")} | level {scene.Levels.LevelNumber} | progress {scene.ProgressBar.value:0.##}\n" +
               $"open: {string.Join(", ", open)}\n" +
               $"ball {ball} | camera {scene.Camera.transform.position} | time scale {Time.timeScale:0.##}\n" +
               $"tower: {string.Join("; ", blocks)}";
    }
}
