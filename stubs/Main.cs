// The player: the engine's part that runs the game here in place of the engine's own player. It starts
// the leaderboard server stand-in, loads the scene through the start (SceneSetup), then reads typed
// commands from standard input, one a line, runs frames and prints Debug.Log lines as they come.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    const string usage = "commands: wait SECONDS | click COMPONENT.METHOD [ARG] | touch X Y [X Y] | release | key KEYCODE"
        + " | drag DX | press PATH | gui LABEL | type N TEXT | peer join|explode|leave NAME | screen | quit";

    public static void Main()
    {
        Application.logMessageReceived += (condition, stackTrace, type) =>
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition
                + (type == LogType.Exception ? "\n" + stackTrace : string.Empty));
        try
        {
            ApiServer.Start();
        }
        catch (Exception e)
        {
            Console.WriteLine("Leaderboard server not started: " + e.Message);
        }
        SceneSetup.Load();
        Engine.Step();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            if (line == "quit")
                break;
            try
            {
                Run(line.Split(new[] { ' ' }, 2)[0], line.Contains(' ') ? line.Substring(line.IndexOf(' ') + 1).Trim() : string.Empty);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
        }
        Engine.Quit();
    }

    static void Run(string command, string rest)
    {
        string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "wait":
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "click":
                if (InputAllowed())
                    Click(args[0], rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1) : null);
                Engine.Step();
                break;
            case "touch":
                Vector2[] touches = new Vector2[args.Length / 2];
                for (int i = 0; i < touches.Length; i++)
                    touches[i] = new Vector2(float.Parse(args[2 * i], CultureInfo.InvariantCulture), float.Parse(args[2 * i + 1], CultureInfo.InvariantCulture));
                Input.SetTouches(touches);
                Engine.Step();
                break;
            case "release":
                Input.SetTouches();
                Engine.Step();
                break;
            case "key":
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                Input.SetKey(key, true);
                Engine.Step();
                Input.SetKey(key, false);
                Engine.Step();
                break;
            case "drag":
                if (InputAllowed())
                    Drag(float.Parse(rest, CultureInfo.InvariantCulture));
                Engine.Step();
                break;
            case "press":
                if (InputAllowed())
                    Press(rest);
                Engine.Step();
                break;
            case "gui":
                GUILayout.Click(rest);
                Engine.Step();
                break;
            case "type":
                GUILayout.Type(int.Parse(args[0]), rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1) : string.Empty);
                Engine.Step();
                break;
            case "peer":
                string name = args.Length > 1 ? rest.Substring(rest.IndexOf(' ') + 1) : string.Empty;
                bool done = args[0] == "join" ? SimulatedPeers.Join(name)
                    : args[0] == "explode" ? SimulatedPeers.RPC(name, "Explode")
                    : args[0] == "leave" && SimulatedPeers.Leave(name);
                if (!done)
                    Console.WriteLine("peer " + rest + ": not possible now");
                Engine.Step();
                break;
            case "screen":
                Screen();
                break;
            default:
                Console.WriteLine(usage);
                break;
        }
    }

    /// <summary>The engine takes no UI input while the EventSystem is switched off.</summary>
    static bool InputAllowed()
    {
        if (EventSystem.current && !EventSystem.current.enabled)
        {
            Console.WriteLine("(input is switched off)");
            return false;
        }
        return true;
    }

    /// <summary>What a button, toggle or input field does: the handler on the live component.</summary>
    static void Click(string target, string argument)
    {
        string typeName = target.Substring(0, target.LastIndexOf('.'));
        string methodName = target.Substring(target.LastIndexOf('.') + 1);
        Type type = typeof(Player).Assembly.GetTypes().First(t => t.Name == typeName);
        UnityEngine.Object component = UnityEngine.Object.FindObjectOfType(type);
        if (!component)
        {
            Console.WriteLine("no live " + typeName);
            return;
        }
        for (Transform t = ((Component)component).transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group && !group.interactable)
            {
                Console.WriteLine("(" + typeName + " is not interactable now)");
                return;
            }
        }
        // An input field left empty sends an empty text.
        if (argument == null && !type.GetMethods().Any(m => m.Name == methodName && m.GetParameters().Length == 0))
            argument = string.Empty;
        int count = argument == null ? 0 : 1;
        foreach (MethodInfo method in type.GetMethods().Where(m => m.Name == methodName && m.GetParameters().Length == count))
        {
            object[] values = null;
            if (count == 1)
            {
                Type parameter = method.GetParameters()[0].ParameterType;
                values = new[] { parameter.IsEnum ? Enum.Parse(parameter, argument) : Convert.ChangeType(argument, parameter, CultureInfo.InvariantCulture) };
            }
            try
            {
                method.Invoke(component, values);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return;
        }
        Console.WriteLine("no method " + target + " taking " + count + " argument(s)");
    }

    /// <summary>The Button at a path as the screen prints it: its onClick.</summary>
    static void Press(string path)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>()
            .FirstOrDefault(b => b.gameObject.activeInHierarchy && ("/" + PathOf(b.transform, null)).EndsWith("/" + path));
        // onClick runs even when the Button is not interactable or a CanvasGroup above it turns
        // interaction off; in Unity, Button ignores a press unless it is active and interactable.
        if (button)
            button.onClick.Invoke();
        else
            Console.WriteLine("no button " + path);
    }

    /// <summary>Begin-drag, a drag over ten frames, end-drag on the ship carousel.</summary>
    static void Drag(float dx)
    {
        var carousel = (IDragHandler)UnityEngine.Object.FindObjectOfType(typeof(ShipSelector));
        var pointer = new PointerEventData { delta = new Vector2(dx / 10, 0) };
        ((IBeginDragHandler)carousel).OnBeginDrag(pointer);
        for (int i = 0; i < 10; i++)
        {
            carousel.OnDrag(pointer);
            Engine.Step();
        }
        ((IEndDragHandler)carousel).OnEndDrag(pointer);
    }

    static string PathOf(Transform t, Transform top)
    {
        return t == top || t.parent == null ? t.name : PathOf(t.parent, top) + "/" + t.name;
    }

    /// <summary>Not faded out, not scaled to nothing.</summary>
    static bool Visible(Text text)
    {
        for (Transform t = text.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if ((group && group.alpha == 0) || t.localScale.x == 0)
                return false;
        }
        return text.color.a > 0 && !string.IsNullOrEmpty(text.text);
    }

    static void PrintTexts(Transform under)
    {
        foreach (Text text in under.GetComponentsInChildren<Text>().Where(Visible))
            Console.WriteLine("  " + PathOf(text.transform, under) + ": " + text.text.Replace("\n", " | "));
    }

    /// <summary>The current menu and its texts, the popup, the coins, the carousel and OnGUI.</summary>
    static void Screen()
    {
        MenuManager menus = MenuManager.Instance;
        Console.WriteLine(string.Format("== menu {0} (state {1}) coins {2}", menus.CurrentMenu, Game.State,
            menus.gameLogo.GetComponentInChildren<Text>().text));
        PrintTexts(menus.menus[(int)menus.CurrentMenu].transform);
        if (menus.PopupDialog.activeSelf)
        {
            Console.WriteLine("== popup");
            PrintTexts(menus.PopupDialog.transform);
        }
        if (menus.speechBubble.activeSelf)
            PrintTexts(menus.speechBubble.transform);
        ShipSelector carousel = UnityEngine.Object.FindObjectOfType<ShipSelector>();
        if (carousel.GetComponentsInChildren<Text>().Length > 0)
        {
            Console.WriteLine("== ships (selected " + ShipSelector.selectedShip + ")");
            PrintTexts(carousel.transform);
        }
        if (GUILayout.lastPass.Count > 0)
            Console.WriteLine("== gui " + string.Join(" ", GUILayout.lastPass));
    }
}
