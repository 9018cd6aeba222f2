using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads "MainMenu" on the engine stand-in, then plays it from typed commands.
/// </summary>
public static class Program
{
    public const string Usage =
        "usage: wait S | mouse X Y | down | up | key NAME | button NAME | hover NAME | leave NAME | show | quit";

    public static void Main(string[] args)
    {
        if (args.Length > 0) UnityEngine.Random.InitState(int.Parse(args[0]));
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (!Execute(line)) Console.WriteLine(Usage);
        }
    }

    /// <summary>
    /// Runs one command; false for an unknown or malformed one, which changes nothing. A button click
    /// takes a frame, so a scene it loads has had its first frame before the next command.
    /// </summary>
    public static bool Execute(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = string.Join(' ', words.Skip(1));
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN).ToArray();
        bool hasButton = Scenes.Buttons.TryGetValue(arg, out var button) && button.button.activeInHierarchy;
        ButtonLerpScript lerp = hasButton ? button.button.GetComponent<ButtonLerpScript>() : null;
        switch (words.FirstOrDefault())
        {
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                Engine.Run(numbers[0]);
                return true;
            case "mouse" when numbers.Length == 2 && !numbers.Any(float.IsNaN):
                Input.MoveMouse(numbers[0], numbers[1]);
                return true;
            case "down" when words.Length == 1:
                Input.PressMouse();
                return true;
            case "up" when words.Length == 1:
                Input.ReleaseMouse();
                return true;
            case "key" when Enum.TryParse(arg, out KeyCode key) && key != KeyCode.None:
                Input.PressKey(key);
                return true;
            case "button" when hasButton:
                button.click();
                Engine.Frame();
                return true;
            case "hover" when lerp:
                lerp.OnMouseOver();
                return true;
            case "leave" when lerp:
                lerp.OnMouseExit();
                return true;
            case "show" when words.Length == 1:
                Show();
                return true;
        }
        return false;
    }

    /// <summary>The screen as text: each active object, what it shows, the cursor and the debug lines.</summary>
    private static void Show()
    {
        Console.WriteLine($"scene {SceneManager.loadedScene}, time {Time.time:F2}s");
        Camera camera = Camera.main;
        foreach (GameObject go in Engine.ActiveObjects())
        {
            string shown = $"  {go.name} at {go.transform.position}";
            Vector3 screen = camera && !(go.transform is RectTransform) ? camera.WorldToScreenPoint(go.transform.position) : -Vector3.one;
            if (screen.z > 0 && screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height)
                shown += $", on screen ({screen.x:F0}, {screen.y:F0})";
            if (go.GetComponent<Text>() is Text text && text.text != null) shown += $", text \"{text.text.Replace("\n", "\\n")}\"";
            if (go.GetComponent<Image>() is Image image) shown += $", fill {image.fillAmount:F3}";
            if (go.GetComponent<Animator>() is Animator animator && animator.state != null) shown += $", playing {animator.state}";
            Console.WriteLine(shown);
        }
        Console.WriteLine($"cursor {Cursor.current?.name ?? "default"} at ({Input.mousePosition.x:F0}, {Input.mousePosition.y:F0}), {Cursor.lockState}");
        Console.WriteLine($"debug lines drawn: {Debug.linesDrawn}");
    }
}
