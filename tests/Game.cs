/*
 * Test helpers: a fresh game on the engine stand-in for each test (statics reset, a saved-settings
 * folder of its own), an ads server on this machine whose answers a test can hold back or change,
 * and an autopilot that plays a run as a player would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
    public AdsServer Ads;

    public Game(bool ads = false, Action<Game> beforeStart = null)
    {
        if (ads) Ads = new AdsServer();
        Launch(beforeStart);
    }

    static Dictionary<FieldInfo, object> s_initial;

    /// <summary>Puts every static of the engine, the game and the example back as a new process has it.</summary>
    static void ResetStatics()
    {
        var fields = new[] { typeof(Engine).Assembly, typeof(GameController).Assembly, typeof(Host).Assembly }
            .SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral).ToList();
        if (s_initial == null)
        {
            foreach (FieldInfo f in fields) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(f.DeclaringType.TypeHandle);
            s_initial = fields.ToDictionary(f => f, f => f.GetValue(null));
        }
        foreach (FieldInfo f in fields)
        {
            object v = s_initial[f];
            bool own = v != null && v.GetType().Assembly != typeof(object).Assembly && fields.Any(x => x.DeclaringType.Assembly == v.GetType().Assembly);
            if (f.IsInitOnly)
            {
                if (v is System.Collections.ICollection || (v != null && v.GetType().Name.StartsWith("HashSet"))) v.GetType().GetMethod("Clear").Invoke(v, null);
            }
            else if (own || v is System.Collections.ICollection) f.SetValue(null, Activator.CreateInstance(v.GetType(), true));
            else f.SetValue(null, v);
        }
    }

    /// <summary>Starts the game as a new launch: every static reset, the saved settings kept.</summary>
    public void Launch(Action<Game> beforeStart = null)
    {
        ResetStatics();
        Engine.echo = false;
        Application.persistentDataPath = Dir;
        if (beforeStart != null) beforeStart(this);
        Host.Start(Dir, Ads != null ? Ads.Url + "list.json" : "http://127.0.0.1:9/list.json");
        Host.Frame();
    }

    public void Dispose()
    {
        if (Ads != null) Ads.Dispose();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    public static GameObject Obj(string name) { return Engine.All().FirstOrDefault(g => g.activeInHierarchy && g.name == name); }
    public static T Find<T>() where T : Component { return Engine.All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null); }
    public static string Scene { get { return Application.loadedLevelName; } }
    public static int Logged(string text) { return Engine.log.Count(l => l.Contains(text)); }
    public static string Text(string name) { return Obj(name).GetComponent<TextMesh>().text; }
    public static object Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o); }

    public static void Until(Func<bool> condition, float seconds = 10)
    {
        for (float t = 0; t < seconds && !condition(); t += Host.kFrame) Host.Frame();
        Assert.True(condition(), "condition not reached in " + seconds + " s; log:\n" + string.Join("\n", Engine.log.Skip(Math.Max(0, Engine.log.Count - 15))));
    }

    /// <summary>Frames until GamePlay has loaded (its loading text hidden).</summary>
    public static void UntilGamePlayLoaded()
    {
        Until(() => Scene == "GamePlay" && !Find<GameController>().m_loadingTM.gameObject.activeSelf);
    }

    /// <summary>From the Menu into GamePlay's in-game menu, loaded.</summary>
    public static void ToGamePlay()
    {
        Host.Tap("PlayButton");
        UntilGamePlayLoaded();
    }

    /// <summary>From the Menu into a running run.</summary>
    public static PlayerControl StartRun()
    {
        ToGamePlay();
        Host.Tap("PlayButton");
        PlayerControl player = Find<PlayerControl>();
        Until(() => player.m_bReady);
        return player;
    }

    static void Drag(Vector3 move)
    {
        Vector3 start = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Input.SetMouseButton(true, start);
        Host.Frame();
        Input.SetMouseButton(true, start + move);
        Host.Frame();
        Input.SetMouseButton(false, start + move);
        Host.Frame();
    }

    /// <summary>Plays the run for a while: jumps low hurdles, slides under high ones, turns where the road turns.</summary>
    public static void Autopilot(PlayerControl player, float seconds, Func<bool> stop = null)
    {
        for (float t = 0; t < seconds && Scene == "GamePlay" && (stop == null || !stop()); t += Host.kFrame)
        {
            Transform p = player.transform;
            string action = null;
            if (player.m_jet.activeSelf) { Host.Frame(); continue; }
            foreach (GameObject g in Engine.All().Where(g => g.activeInHierarchy && g.GetComponent<Collider>() != null))
            {
                Vector3 to = g.GetComponent<Collider>().bounds.center - p.position;
                float ahead = Vector3.Dot(to, p.forward), side = Vector3.Dot(to, p.right);
                bool onPath = Mathf.Abs(side) < 2.2f;
                if ((g.tag == "ObstacleLeg" || g.tag == "Barricade1" || g.tag == "Bicycle") && onPath && ahead > 0 && ahead < 4f) action = "up";
                else if (g.tag == "ObstacleHead" && onPath && ahead > 0 && ahead < 4f) action = "down";
                else if ((g.tag == "TurnArea" || g.tag == "TShapeTurnArea") && ahead > 0.5f && ahead < 1.2f && Mathf.Abs(side) < 2)
                {
                    RoadInfo road = g.transform.parent.GetComponent<RoadInfo>();
                    if (Mathf.Abs(Vector3.Dot(road.transform.forward, p.forward)) > 0.9f)
                        action = road.m_exit[0] == Direction.kWest ? "left" : "right";
                }
            }
            if (action == null) { Host.Frame(); continue; }
            Drag(action == "up" ? new Vector3(0, 120, 0) : action == "down" ? new Vector3(0, -120, 0) : action == "left" ? new Vector3(-120, 0, 0) : new Vector3(120, 0, 0));
            t += 2 * Host.kFrame;
        }
    }
}

/// <summary>Serves stubs/ads on this machine; a test may change the list or hold back the full-screen image.</summary>
public sealed class AdsServer : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();
    public readonly string Url;
    public readonly ManualResetEventSlim FullScreenImage = new ManualResetEventSlim(true);
    readonly ManualResetEventSlim m_fullScreenImageSent = new ManualResetEventSlim(false);
    public Func<string, string> EditList = list => list;

    public AdsServer()
    {
        // The listener loop and a held image each keep a pool thread; the other downloads must not wait for more.
        ThreadPool.SetMinThreads(8, 8);
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Url = "http://127.0.0.1:" + port + "/";
        m_listener.Prefixes.Add(Url);
        m_listener.Start();
        Task.Run(() =>
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); } catch (Exception) { return; }
                Task.Run(() => Serve(context));
            }
        });
    }

    void Serve(HttpListenerContext context)
    {
        string name = context.Request.Url.AbsolutePath.TrimStart('/');
        if (name == "fullscreen.png") FullScreenImage.Wait(TimeSpan.FromSeconds(20));
        byte[] body = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "ads", name));
        if (name == "list.json") body = System.Text.Encoding.UTF8.GetBytes(EditList(System.Text.Encoding.UTF8.GetString(body).Replace("http://127.0.0.1:8089/", Url)));
        try { context.Response.ContentLength64 = body.Length; context.Response.OutputStream.Write(body, 0, body.Length); context.Response.Close(); } catch (Exception) { }
        if (name == "fullscreen.png") m_fullScreenImageSent.Set();
    }

    /// <summary>Lets a held full-screen image go and waits until it is sent, so the game's next frames see it arrive.</summary>
    public void ReleaseFullScreenImage()
    {
        m_fullScreenImageSent.Reset();
        FullScreenImage.Set();
        m_fullScreenImageSent.Wait(TimeSpan.FromSeconds(20));
    }

    public void Dispose()
    {
        FullScreenImage.Set();
        m_listener.Close();
    }
}
