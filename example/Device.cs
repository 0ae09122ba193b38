// The phone's input and a look at its screen: one command a line, as DESIGN.md lists them.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns one text command per line into simulated phone input and printed reports of what the scene
/// holds. Run splits each line into a verb, a first argument and the rest, then sends it to a
/// helper. Find turns a name into an object, and With, Send, Tap and Look all rely on it. Tilt and
/// Frames share attitude and turning: Tilt starts a rotation rate with a countdown, and Frames
/// clears that rate once the countdown runs out. Each touch phase gets its own engine frame, and
/// exceptions thrown by game code inside With and Send are logged so the command loop keeps going.
/// </summary>
public static class Device
{
    /// <summary>
    /// One simulated frame is 1/60 s, about 0.0167 s. The frame loop, each touch's deltaTime and
    /// the gyroscope countdown all use it.
    /// </summary>
    const float FrameTime = 1 / 60f;

    public static void Run(string line)
    {
        // A '#' that starts a word starts a comment; inside a name it picks one of several objects.
        string[] words = Regex.Replace(line, @"(^|\s)#.*", "").Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A line that is empty or holds only a comment does nothing.
        if (words.Length == 0) return;
        // The split keeps at most three words, so rest keeps its spaces: "type Nick hello world"
        // gives arg "Nick" and rest "hello world". Missing words are null.
        string arg = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : null;
        switch (words[0])
        {
            case "frames": Frames(int.Parse(arg)); break;
            case "send": Send(arg, rest); break;
            // Like a real button, one that is not interactable ignores the click, and a message
            // says so.
            case "click": With<Button>(arg, b => { if (b.interactable) b.onClick.Invoke(); else Console.WriteLine(arg + " is not interactable"); }); break;
            case "type": With<InputField>(arg, f => Type(f, rest ?? string.Empty)); break;
            // This only ever sets the toggle on, so a toggle that is already on stays on and none
            // is ever turned off.
            case "toggle": With<Toggle>(arg, t => t.isOn = true); break;
            case "tap": Tap(arg); break;
            // The distance is in screen pixels and is parsed with the invariant culture, so "1.5"
            // reads the same in every locale.
            case "swipe": Swipe(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "tilt": Tilt(Number(arg), Number(rest)); break;
            // Enum.Parse is case-sensitive here, so the name must match a KeyCode member exactly.
            // One frame then runs.
            case "key": Input.ReleaseKey(Enum.Parse<KeyCode>(arg)); Frames(1); break;
            case "pause": Engine.ApplicationPause(true); break;
            case "resume": Engine.ApplicationPause(false); break;
            // Blocks for real time: "0.25" becomes 250 ms. No engine frames run meanwhile.
            case "wait": Thread.Sleep((int)(Number(arg) * 1000)); break;
            // Any word other than "on", including none, switches the sensor off.
            case "device": Sensor(arg, rest == "on"); break;
            case "look": if (arg == null) Look(); else Look(arg); break;
            case "load": SceneManager.LoadScene(arg); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    /// <summary>
    /// Always reads '.' as the decimal point, whatever the machine's culture.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>
    /// The gyroscope reports a rate for 0.1 s after each tilt, about six frames at 1/60 s.
    /// </summary>
    const float TurnTime = 0.1f;
    /// <summary>
    /// The Euler angles given to the last Tilt; the next turn's rate is measured from here.
    /// </summary>
    static Vector3 attitude;
    /// <summary>
    /// Seconds left before Frames zeroes the rotation rate; Frames counts it down by FrameTime.
    /// </summary>
    static float turning;

    public static void Frames(int n)
    {
        // Stops early once the application has asked to quit, so fewer than n frames may run.
        for (int i = 0; i < n && !Application.quitRequested; i++)
        {
            Engine.Frame(FrameTime);
            // The gyroscope reports a rotation rate while the phone turns to a new tilt.
            if ((turning -= FrameTime) <= 0) Input.gyro.rotationRateUnbiased = new Vector3();
        }
    }

    /// <summary>The object of that name (the first active one; "NAME#2" the second).</summary>
    public static GameObject Find(string name, bool includeInactive = false)
    {
        // "Nick#2" splits into "Nick" and "2", which gives index 1 and skips the first match. "#0"
        // gives index -1, and Skip with a negative count skips nothing.
        string[] parts = name.Split('#');
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        // Matches are taken in Engine.Objects order. Inactive objects count only when
        // includeInactive is set.
        return Engine.Objects.Where(o => o.name == parts[0] && (includeInactive || o.activeInHierarchy)).Skip(index).FirstOrDefault();
    }

    static void With<T>(string name, Action<T> action) where T : Component
    {
        // A null name, from a command with no argument, is reported as not found. The same message
        // covers a missing object and an object without a T.
        GameObject go = name == null ? null : Find(name);
        T component = go == null ? null : go.GetComponent<T>();
        if (component == null) Console.WriteLine("no active " + typeof(T).Name + " named " + name);
        else
        {
            // The event system prints an exception in a listener and the game goes on.
            try
            {
                action(component);
            }
            catch (Exception e)
            {
                // Only the type, the message and the first stack line are logged. StackTrace can
                // be null, hence the ?. operators.
                Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
            }
        }
    }

    // What a button's or an animation event's call does: a public method of the object's components.
    static void Send(string name, string words)
    {
        GameObject go = name == null ? null : Find(name);
        if (go == null) { Console.WriteLine("no active object named " + name); return; }
        // The split makes at most two parts, so args holds zero or one string. "send Player Jump 3
        // 4" calls Jump with the single argument "3 4".
        string[] split = (words ?? string.Empty).Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string method = split.FirstOrDefault();
        string[] args = split.Skip(1).ToArray();
        // Walks the components in order and looks only at public methods. The first overload that
        // fits is invoked, and the method returns right after, so only one method ever runs.
        foreach (Component c in go.GetComponents<Component>())
            foreach (MethodInfo m in c.GetType().GetMethods().Where(m => m.Name == method))
            {
                ParameterInfo[] ps = m.GetParameters();
                // Skips an overload that takes fewer parameters than args, or that leaves a
                // parameter without a default unfilled. For Foo(int a, int b = 2), "3" gives [3,
                // 2].
                if (args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.HasDefaultValue)) continue;
                object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
                try
                {
                    object result = m.Invoke(c, values);
                    // A void method prints nothing. Any other prints "Name -> result".
                    if (m.ReturnType != typeof(void)) Console.WriteLine(method + " -> " + result);
                }
                catch (TargetInvocationException e)
                {
                    // Reflection wraps what the method threw, so the inner exception is the one
                    // reported.
                    Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                }
                return;
            }
        // Reached only when no component has a public method of that name that fits the arguments.
        Console.WriteLine("no method " + method + " on " + name);
    }

    static object Convert(string arg, Type type)
    {
        // Names become objects even if inactive. bool.Parse accepts only "true" or "false" in any
        // case. Other types go through ChangeType with the invariant culture, so "2.5" becomes a
        // float.
        if (type == typeof(GameObject)) return Find(arg, true);
        if (type == typeof(bool)) return bool.Parse(arg);
        if (type == typeof(string)) return arg;
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static void Type(InputField field, string text)
    {
        if (field.readOnly)
        {
            Console.WriteLine(field.name + " is read-only");
            return;
        }
        // Sets the text and then fires onEndEdit, as when editing finishes. onValueChanged is not
        // raised here.
        field.text = text;
        field.onEndEdit.Invoke(text);
    }

    static void Touch(TouchPhase phase, Vector2 position, Vector2 delta)
    {
        // Replaces the whole touches array with one finger and runs one frame, so each phase is
        // seen in a frame of its own.
        Input.touches = new[] { new Touch { phase = phase, position = position, deltaPosition = delta, deltaTime = FrameTime } };
        Engine.Frame(FrameTime);
    }

    static void Tap(string name)
    {
        GameObject go = Find(name);
        if (go == null) { Console.WriteLine("no active object named " + name); return; }
        // Objects off the screen are refused, because a finger could not reach them.
        if (!OnScreen(go))
        {
            Console.WriteLine(name + " is off the screen");
            return;
        }
        Vector2 point = Camera.main.WorldToScreenPoint(go.transform.position);
        Touch(TouchPhase.Began, point, new Vector2());
        Touch(TouchPhase.Ended, point, new Vector2());
        // Clears the touches so no finger is left down once the tap has ended.
        Input.touches = new Touch[0];
    }

    /// <summary>Whether the object is on the phone's screen, where a finger can touch it.</summary>
    public static bool OnScreen(GameObject go)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(go.transform.position);
        // Edges count as on the screen: x in [0, width] and y in [0, height] pixels.
        return point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height;
    }

    static void Swipe(float dy)
    {
        const int steps = 5;
        // Starts at the screen's centre and moves straight up or down in five equal steps: dy =
        // 100 moves 20 pixels a frame and ends 100 above the centre. That is seven frames in all.
        Vector2 point = new Vector2(Screen.width / 2f, Screen.height / 2f), step = new Vector2(0, dy / steps);
        Touch(TouchPhase.Began, point, new Vector2());
        for (int i = 0; i < steps; i++)
        {
            point += step;
            Touch(TouchPhase.Moved, point, step);
        }
        Touch(TouchPhase.Ended, point, new Vector2());
        Input.touches = new Touch[0];
    }

    /// <summary>The phone held at attitude Euler(x, y, 0): the gyroscope's attitude and the gravity it feels.</summary>
    static void Tilt(float x, float y)
    {
        Input.gyro.attitude = Quaternion.Euler(x, y, 0);
        // Turns the downward gravity vector (0,0,-1) into the phone's frame; flat, at (0, 0), it
        // stays (0,0,-1).
        Input.acceleration = Quaternion.Inverse(Input.gyro.attitude) * new Vector3(0, 0, -1);
        // Converts the change in degrees to radians per second over TurnTime. Going from (0, 0) to
        // (10, 0) gives 10 × 0.01745 / 0.1 ≈ 1.75 rad/s about x.
        Input.gyro.rotationRateUnbiased = (new Vector3(x, y, 0) - attitude) * (Mathf.Deg2Rad / TurnTime);
        attitude = new Vector3(x, y, 0);
        turning = TurnTime;
    }

    static void Sensor(string which, bool on)
    {
        // Knows "gyro", "accel" and "net". With net on, the connection reports as local network.
        if (which == "gyro") SystemInfo.supportsGyroscope = on;
        else if (which == "accel") SystemInfo.supportsAccelerometer = on;
        else if (which == "net") Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        else Console.WriteLine("unknown sensor: " + which);
    }

    static void Look()
    {
        // Prints every loaded scene and then the active one.
        var scenes = Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name);
        Console.WriteLine("scenes: " + string.Join(", ", scenes) + " (active " + SceneManager.GetActiveScene().name + ")");
        // Works on a copy of the object list. Only enabled Text components on active objects
        // print, with line breaks shown as " / ".
        foreach (GameObject go in Engine.Objects.Where(o => o.activeInHierarchy).ToArray())
            foreach (Text text in go.GetComponents<Component>().OfType<Text>().Where(t => t.enabled))
                Console.WriteLine(go.name + ": " + text.text.Replace("\n", " / "));
    }

    static void Look(string name)
    {
        // Includes inactive objects, prints their state, then one line for each component of a
        // kind it knows.
        GameObject go = Find(name, true);
        if (go == null) { Console.WriteLine("no object named " + name); return; }
        Console.WriteLine(go.name + (go.activeInHierarchy ? " active" : " inactive") + " at " + go.transform.position + " euler " + go.transform.eulerAngles);
        foreach (Component c in go.GetComponents<Component>())
        {
            // The first matching pattern wins. Component types not listed map to null and print
            // nothing.
            string state = c switch
            {
                Text t => "\"" + t.text.Replace("\n", " / ") + "\"" + (t.enabled ? "" : " disabled"),
                Image i => "sprite " + (i.sprite == null ? "none" : i.sprite.name) + ", " + i.color,
                Button b => b.interactable ? "interactable" : "not interactable",
                Toggle t => t.isOn ? "on" : "off",
                InputField f => "\"" + f.text + "\"" + (f.readOnly ? " read-only" : ""),
                AudioSource a => (a.isPlaying ? "playing " : "stopped ") + (a.clip == null ? "no clip" : a.clip.name),
                Rigidbody r => "velocity " + r.velocity + ", constraints " + r.constraints,
                Light l => "color " + l.color + ", shadows " + l.shadows,
                Camera cam => cam.enabled ? "enabled" : "disabled",
                _ => null
            };
            if (state != null) Console.WriteLine("  " + c.GetType().Name + ": " + state);
        }
    }
}
