using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does Unity's part for the game: loads the Boot scene, runs frames of 1/60 s and reads one
/// command a line from standard input (see shared/JOBS.md).
/// </summary>
public static class Program
{
    private const float FrameTime = 1f / 60f;

    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scenes.Register();
        SceneManager.LoadScene("Boot");
        // The Boot scene loads at the end of the first frame and the Game scene at the end of the second.
        Host.RunFrame();
        Host.RunFrame();

        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine($"> {line.Trim()}");
            Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        Host.Quit();
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    private static void Frames(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Host.RunFrame();
    }

    private static GameObject Named(string name, bool includeInactive) =>
        Object.FindObjectsOfType<GameObject>(includeInactive).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault(g => g.name == name);

    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "tap" when words.Length == 2:
                Tap(words[1]);
                break;
            case "click":
                Host.PressMouseButton();
                Host.RunFrame();
                break;
            case "move" when words.Length == 4:
                Move(new Vector2(Number(words[1]), Number(words[2])), Number(words[3]));
                break;
            case "wait" when words.Length == 2:
                Frames(Number(words[1]));
                break;
            case "slide" when words.Length == 3:
                Slider slider = Named(words[1], true)?.GetComponent<Slider>();
                if (slider == null) Console.WriteLine($"[host] no slider {words[1]}");
                else slider.value = Number(words[2]);
                break;
            case "menu" when words.Length >= 3:
                ContextMenu(words[1], string.Join(" ", words.Skip(2)));
                break;
            case "screen":
                Screen();
                break;
            default:
                Console.WriteLine("[host] commands: tap NAME, click, move X Y SECONDS, wait SECONDS, slide NAME VALUE, menu NAME ITEM, screen, quit");
                break;
        }
    }

    private static void Tap(string name)
    {
        GameObject target = Named(name, false);
        if (target == null)
        {
            Console.WriteLine($"[host] no active object {name}");
            return;
        }
        var pointer = new PointerEventData(null) { position = target.transform.position };
        foreach (IPointerEnterHandler handler in target.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(pointer);
        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(pointer);
        foreach (IPointerExitHandler handler in target.GetComponents<IPointerExitHandler>()) handler.OnPointerExit(pointer);
        Host.PressMouseButton();
        Host.RunFrame();
    }

    /// <summary>A finger on the joystick's canvas, dragged to the rim in the given direction.</summary>
    private static void Move(Vector2 direction, float seconds)
    {
        GameObject joystick = Scenes.Joystick.gameObject;
        if (!joystick.activeInHierarchy)
        {
            Console.WriteLine("[host] the joystick is hidden; the finger moves nothing");
            Frames(seconds);
            return;
        }
        var pointer = new PointerEventData(null) { position = joystick.transform.position };
        foreach (IPointerDownHandler handler in joystick.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(pointer);
        RectTransform background = Scenes.JoystickBackground;
        Vector2 centre = RectTransformUtility.WorldToScreenPoint(null, background.position);
        pointer.position = centre + direction.normalized * background.sizeDelta / 2f * joystick.GetComponentInParent<Canvas>().scaleFactor;
        foreach (IDragHandler handler in joystick.GetComponents<IDragHandler>()) handler.OnDrag(pointer);
        Frames(seconds);
        if (joystick.activeInHierarchy)
            foreach (IPointerUpHandler handler in joystick.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(pointer);
    }

    private static void ContextMenu(string name, string item)
    {
        object[] targets = Scenes.Assets.TryGetValue(name, out Object asset)
            ? new object[] { asset }
            : Named(name, true)?.GetComponents<Component>() ?? Array.Empty<object>();
        foreach (object target in targets)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.GetCustomAttributes<UnityEngine.ContextMenu>().Any(a => a.menuItem == item));
                if (method == null) continue;
                method.Invoke(target, null);
                return;
            }
        }
        Console.WriteLine($"[host] no context menu item '{item}' on {name}");
    }

    private static void Screen()
    {
        Console.WriteLine("--- screen ---");
        foreach (Component c in Object.FindObjectsOfType<Component>())
        {
            switch (c)
            {
                case TextMeshProUGUI text:
                    Console.WriteLine($"text {text.name}: {text.text}");
                    break;
                case Button button:
                    Console.WriteLine($"button {button.name}: {(button.interactable ? "pressable" : "not pressable")}");
                    break;
                case Slider slider:
                    Console.WriteLine($"slider {slider.name}: {slider.value.ToString("F2", CultureInfo.InvariantCulture)}");
                    break;
            }
        }
        AudioSource music = Named("SoundManager", false)?.GetComponent<AudioSource>();
        Console.WriteLine(music != null && music.isPlaying ? $"music: {music.clip.name} at {music.volume.ToString("F2", CultureInfo.InvariantCulture)}" : "music: none");
        CinemachineCamera live = Object.FindObjectsOfType<CinemachineCamera>().OrderByDescending(c => c.Priority).FirstOrDefault();
        Console.WriteLine($"camera: {live?.name}");
        Console.WriteLine($"gnome: {Named("Gnome", false)?.transform.position}");
        foreach (GameObject level in Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null && Scenes.LevelNames.Any(n => g.name == n + "(Clone)")))
        {
            Console.WriteLine($"level {level.name}");
            foreach (Transform part in level.GetComponentsInChildren<Transform>().Where(t => t.parent == level.transform))
            {
                Image fill = part.GetComponent<OreRock>() != null ? part.GetComponentInChildren<Image>(true) : null;
                Console.WriteLine($"  {part.name} {part.position}{(fill != null ? $" fill {fill.fillAmount.ToString("F2", CultureInfo.InvariantCulture)}" : "")}");
            }
        }
    }
}
