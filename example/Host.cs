/*
 * Does the engine's part for the game: registers the scene builders, loads Menu, runs frames at 30
 * per second with a fixed random seed, and turns a player's commands into input.
 */
using System;
using System.Linq;
using UnityEngine;

public static class Host
{
    public const float kFrame = 1f / 30f;

    public static void Start(string dataPath, string adsListUrl)
    {
        // The data path and random seed are set before Scenes.Register and the Menu load, so
        // scripts see them from their first frame.
        Application.persistentDataPath = dataPath;
        UnityEngine.Random.seed = 7;
        // Scenes.Menu copies AdsListUrl into TGCustomAds when the scene is built, so it must be
        // set before LoadLevelNow.
        Scenes.AdsListUrl = adsListUrl;
        Scenes.Register();
        Engine.LoadLevelNow("Menu");
    }

    public static void Frame()
    {
        Engine.Step(kFrame);
    }

    public static void Wait(float seconds)
    {
        // The frame count is seconds / kFrame rounded: 0.5 gives 15 frames, 1 gives 30, and 0.01
        // gives 0. The loop also ends as soon as Engine.quit turns true, so a game that quits
        // mid-wait stops stepping.
        for (int i = 0; i < Math.Round(seconds / kFrame) && !Engine.quit; i++) Frame();
    }

    /// <summary>Press and release over the named object, where the main camera's ray reaches it first.</summary>
    public static bool Tap(string name)
    {
        // Only active objects with a collider can be tapped. The first one that passes the checks
        // below wins.
        foreach (GameObject go in Engine.All().Where(g => g.activeInHierarchy && g.name == name && g.GetComponent<Collider>() != null))
        {
            Vector3 p = Camera.main.WorldToScreenPoint(go.GetComponent<Collider>().bounds.center);
            RaycastHit hit;
            // An object is skipped when its collider's centre is behind the camera (z <= 0), falls
            // outside the screen rectangle, or the ray through that point within 1000 units first
            // hits something else, such as an overlay's background in front.
            if (p.z <= 0 || p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height || !Physics.Raycast(Camera.main.ScreenPointToRay(p), out hit, 1000) || hit.transform.gameObject != go)
                continue;
            TapAt(p);
            return true;
        }
        // If no object qualifies, the miss is logged and false is returned, and no input is sent.
        Engine.Log("tap: " + name + " is not on screen");
        return false;
    }

    /// <summary>Press and release at a screen point, whatever lies there.</summary>
    public static void TapAt(Vector3 p)
    {
        // The press and the release fall in separate frames, so scripts see the button go down in
        // one frame and up in the next.
        Input.SetMouseButton(true, p);
        Frame();
        Input.SetMouseButton(false, p);
        Frame();
    }

    public static void Swipe(string direction)
    {
        // Swipes start at the screen centre and move 120 pixels. Any word other than up, down or
        // left moves right.
        Vector3 start = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Vector3 move = direction == "up" ? new Vector3(0, 120, 0) : direction == "down" ? new Vector3(0, -120, 0)
            : direction == "left" ? new Vector3(-120, 0, 0) : new Vector3(120, 0, 0);
        // The three frames are a press at the start, a drag with the button still held, and a
        // release at the end point.
        Input.SetMouseButton(true, start);
        Frame();
        Input.SetMouseButton(true, start + move);
        Frame();
        Input.SetMouseButton(false, start + move);
        Frame();
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Frame();
    }

    public static string Show()
    {
        // Only active text meshes with non-empty text are listed, and only if they have no
        // renderer or an enabled one, so hidden or blank labels drop out.
        var texts = Engine.All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<TextMesh>())
            .Where(t => t != null && t.text.Length > 0 && (t.renderer == null || t.renderer.enabled)).Select(t => t.name + ": " + t.text);
        return "Scene: " + Application.loadedLevelName + "\n" + string.Join("\n", texts);
    }

    /// <summary>Runs one command line; false once the game has quit or the command is quit.</summary>
    public static bool Command(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank or all-space line does nothing and keeps the loop running.
        if (w.Length == 0) return true;
        switch (w[0])
        {
            case "tap": Tap(w[1]); break;
            case "swipe": Swipe(w[1]); break;
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
            // Tilt sets only the x axis of acceleration and zeroes y and z. Invariant culture
            // makes "0.5" parse the same in every locale.
            case "tilt": Input.acceleration = new Vector3(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), 0, 0); break;
            case "wait": Wait(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "show": Console.WriteLine(Show()); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("commands: tap NAME, swipe up|down|left|right, key Escape|Menu, tilt X, wait SECONDS, show, quit"); break;
        }
        // Returns false once the engine has quit, which includes right after a quit command.
        return !Engine.quit;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        string data = args.Length > 0 ? args[0] : "save";
        string ads = args.Length > 1 ? args[1] : "http://127.0.0.1:8089/list.json";
        // A relative data path is resolved against the current directory before the engine stores
        // it.
        Host.Start(System.IO.Path.GetFullPath(data), ads);
        // One frame runs before the first command is read, so the Menu scripts have started before
        // any input arrives.
        Host.Frame();
        string line;
        // Reading stops at end of input or as soon as Command reports that the game has quit.
        while ((line = Console.ReadLine()) != null && Host.Command(line)) { }
        // When input ends without a quit command, the game is quit here so it still shuts down.
        if (!Engine.quit) Application.Quit();
    }
}
