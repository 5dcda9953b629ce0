// The typed commands of the host: show, click PATH, type PATH TEXT, toggle PATH, slide PATH VALUE,
// drag PATH X Y, wait SECONDS, mouse down|up X Y|PATH, pinch PIXELS, key KEYCODE, quit. Each
// prints what changed on screen. Tests call the same methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    static List<string> shown;

    /// <summary>One frame at the speed of the real clock (30 frames a second).</summary>
    public static void RealFrame()
    {
        Engine.Frame();
        Thread.Sleep(1000 / 30);
    }

    /// <summary>Runs one typed command; false after quit.</summary>
    public static bool Run(string line, TextWriter output)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        string rest = parts.Length > 1 ? parts[1] : string.Empty;
        // Changes are shown against the screen last printed, so those made between commands show too.
        List<string> before = shown ?? Screen();
        try
        {
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "show":
                    foreach (string item in shown = Screen())
                        output.WriteLine(item);
                    return true;
                case "click":
                    Click(rest);
                    break;
                case "type":
                    int space = rest.IndexOf(' ');
                    Type(space < 0 ? rest : rest.Substring(0, space), space < 0 ? string.Empty : rest.Substring(space + 1));
                    break;
                case "toggle":
                    Toggle(rest);
                    break;
                case "slide":
                    string[] slide = rest.Split(' ');
                    Slide(slide[0], float.Parse(slide[1], CultureInfo.InvariantCulture));
                    break;
                case "drag":
                    string[] drag = rest.Split(' ');
                    Drag(drag[0], float.Parse(drag[1], CultureInfo.InvariantCulture), float.Parse(drag[2], CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    float seconds = float.Parse(rest, CultureInfo.InvariantCulture);
                    for (int i = 0; i < seconds * 30; i++)
                        RealFrame();
                    break;
                case "mouse": // mouse down|up X Y (screen point) or mouse down|up PATH (an object in the world)
                    string[] mouse = rest.Split(' ');
                    Vector3 at = mouse.Length > 2 ? new Vector3(float.Parse(mouse[1], CultureInfo.InvariantCulture), float.Parse(mouse[2], CultureInfo.InvariantCulture))
                        : Camera.main.WorldToScreenPoint(Find(mouse[1]).transform.position), from = Input.mousePosition;
                    for (int i = 1; mouse[0] == "down" && Input.GetMouseButton(0) && i < 10; i++) // a held button moves there through the points between
                    {
                        Engine.SetMouse(Vector3.Lerp(from, at, i / 10f), true);
                        RealFrame();
                    }
                    Engine.SetMouse(at, mouse[0] == "down");
                    break;
                case "pinch": // two fingers moving apart by PIXELS (negative: together) around the screen's centre
                    float pinch = float.Parse(rest, CultureInfo.InvariantCulture) / 2f;
                    Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f), half = new Vector2(100f + pinch, 0f);
                    Engine.SetTouches(new Touch { position = centre - half, deltaPosition = new Vector2(-pinch, 0f), phase = TouchPhase.Moved },
                        new Touch { fingerId = 1, position = centre + half, deltaPosition = new Vector2(pinch, 0f), phase = TouchPhase.Moved });
                    RealFrame();
                    Engine.SetTouches();
                    break;
                case "key": // press and release a key by its KeyCode name
                    KeyCode key = Enum.Parse<KeyCode>(rest);
                    Engine.SetKey(key, true);
                    RealFrame();
                    Engine.SetKey(key, false);
                    break;
                default:
                    output.WriteLine("unknown command: " + parts[0]);
                    return true;
            }
        }
        catch (Exception ex)
        {
            output.WriteLine("error: " + ex.Message);
            return true;
        }
        RealFrame();
        List<string> after = shown = Screen();
        foreach (string item in before.Except(after))
            output.WriteLine("- " + item);
        foreach (string item in after.Except(before))
            output.WriteLine("+ " + item);
        return true;
    }

    /// <summary>An active object by its name path from a root, or by the end of its path.</summary>
    public static GameObject Find(string path)
    {
        GameObject found = Engine.Find(path);
        if (found != null && found.activeInHierarchy)
            return found;
        foreach (Transform item in Walk())
        {
            string full = PathOf(item);
            if (full == path || full.EndsWith("/" + path))
                return item.gameObject;
        }
        if (found != null)
            return found;
        throw new ArgumentException("no object " + path);
    }

    public static void Click(string path)
    {
        GameObject target = Find(path);
        var data = new PointerEventData(EventSystem.current);
        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(data);
    }

    public static void Type(string path, string text)
    {
        InputField field = Find(path).GetComponent<InputField>();
        if (!field.interactable)
            throw new ArgumentException(path + " does not take input now");
        field.text = text;
        field.onEndEdit.Invoke(field.text);
    }

    public static void Toggle(string path)
    {
        // As a click on it: a toggle that is not interactable stays as it is.
        Click(path);
    }

    public static void Slide(string path, float value)
    {
        Find(path).GetComponent<Slider>().value = value;
    }

    public static void Drag(string path, float x, float y)
    {
        GameObject target = Find(path);
        var data = new PointerEventData(EventSystem.current);
        data.position = new Vector2(x, y);
        foreach (IBeginDragHandler handler in target.GetComponents<IBeginDragHandler>())
            handler.OnBeginDrag(data);
        foreach (IDragHandler handler in target.GetComponents<IDragHandler>())
            handler.OnDrag(data);
        foreach (IEndDragHandler handler in target.GetComponents<IEndDragHandler>())
            handler.OnEndDrag(data);
    }

    /// <summary>Every active object that shows something: its path with its text or control.</summary>
    public static List<string> Screen()
    {
        var lines = new List<string>();
        foreach (Transform item in Walk())
        {
            var line = new StringBuilder();
            Text text = item.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                line.Append(" \"" + text.text.Replace("\n", " ") + "\"");
            Button button = item.GetComponent<Button>();
            if (button != null)
                line.Append(button.interactable ? " [button]" : " [button off]");
            Toggle toggle = item.GetComponent<Toggle>();
            if (toggle != null)
                line.Append(toggle.isOn ? " [x]" : " [ ]");
            InputField field = item.GetComponent<InputField>();
            if (field != null)
                line.Append((field.interactable ? " [input \"" : " [input off \"") + field.text + "\"]");
            ProgressBar bar = item.GetComponent<ProgressBar>();
            if (bar != null)
                line.Append(" [progress " + bar.Value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            Slider slider = item.GetComponent<Slider>();
            if (slider != null)
                line.Append(" [slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            if (item.GetComponent<ParticleSystem>() != null)
                line.Append(" [particles]");
            if (line.Length > 0)
                lines.Add(PathOf(item) + line);
        }
        return lines;
    }

    /// <summary>The texts on screen joined, for tests that look for a message.</summary>
    public static string ScreenText()
    {
        return string.Join("\n", Screen());
    }

    static IEnumerable<Transform> Walk()
    {
        var roots = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList();
        foreach (Transform root in roots)
            foreach (Transform item in WalkFrom(root))
                yield return item;
    }

    static IEnumerable<Transform> WalkFrom(Transform item)
    {
        if (!item.gameObject.activeInHierarchy)
            yield break;
        yield return item;
        for (int i = 0; i < item.childCount; i++)
            foreach (Transform child in WalkFrom(item.GetChild(i)))
                yield return child;
    }

    /// <summary>The name path; a child after same-named siblings gets "#N" (N of them before it), so each can be reached.</summary>
    public static string PathOf(Transform item)
    {
        if (item.parent == null) // same-named roots (e.g. the battle's ships) likewise, in scene order
        {
            int twins = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.name == item.name).TakeWhile(t => t != item).Count();
            return item.name + (twins > 0 ? "#" + twins : "");
        }
        int same = 0;
        for (int i = item.GetSiblingIndex() - 1; i >= 0; i--)
            if (item.parent.GetChild(i).name == item.name)
                same++;
        return PathOf(item.parent) + "/" + item.name + (same > 0 ? "#" + same : "");
    }
}
