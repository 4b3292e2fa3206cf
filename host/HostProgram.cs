// The host: does the Unity player's part. It sets up Application, builds the assets and the scenes,
// loads LoadingScene, then runs frames only as the typed commands ask (shared/DESIGN.md, "The host").
// Game logs go to standard error (Debug); the host's answers (`screen`, errors) to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class HostProgram
{
    public const string Version = "2.2.4";
    static bool _assetsBuilt;

    public static int Main(string[] args)
    {
        string data = "savedata";
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--data") data = args[i + 1];
        Start(data);
        Run(Console.In, Console.Out);
        return 0;
    }

    /// <summary>Sets Application up, builds assets and scenes once, and loads LoadingScene (one frame).</summary>
    public static void Start(string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = Path.GetFullPath(dataDir);
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.version = Version;
        Application.productName = "Swimmer Puzzle";
        if (!_assetsBuilt)
        {
            HostAssets.Build();
            _assetsBuilt = true;
        }
        HostScenes.Register();
        Engine.QuitRequested = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
        Engine.Step();
    }

    /// <summary>Runs the commands of `input` until `quit`, its end or Application.Quit, then shuts down.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null && Execute(line, output)) { }
        Engine.Shutdown();
    }

    /// <summary>One command; false when the run must end.</summary>
    public static bool Execute(string line, TextWriter o)
    {
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        try
        {
            switch (a[0])
            {
                case "quit": return false;
                case "wait": Frames(F(a, 1)); break;
                case "key":
                    if (!Enum.TryParse(a[1], true, out KeyCode key)) { o.WriteLine("unknown key: " + a[1]); break; }
                    Input.HostKey(key); Steps(2);
                    break;
                case "button": Rewired.ReInput.HostButton(Rest(a, 1, a.Length)); Steps(2); break;
                case "axis": Rewired.ReInput.HostAxis(Rest(a, 1, a.Length - 1), F(a, a.Length - 1)); Steps(1); break;
                case "click": Click(Rest(a, 1, a.Length), o); break;
                case "slider":
                    Slider s = Find<Slider>(a[1]).FirstOrDefault();
                    if (s == null) o.WriteLine("no active slider " + a[1]);
                    else s.value = F(a, 2);
                    break;
                case "mouse":
                    Vector3 p = new Vector3(F(a, 1), F(a, 2), 0);
                    Input.HostMouse(p, true); Steps(1);
                    Input.HostMouse(p, false); Steps(1);
                    break;
                case "drag":
                    Vector3 p1 = new Vector3(F(a, 1), F(a, 2), 0), p2 = new Vector3(F(a, 3), F(a, 4), 0);
                    Input.HostMouse(p1, true); Steps(1);
                    for (int i = 1; i <= 5; i++) { Input.HostMouse(Vector3.Lerp(p1, p2, i / 5f), true); Steps(1); }
                    Input.HostMouse(p2, false); Steps(1);
                    break;
                case "screen": HostScreen.Print(o); break;
                default: o.WriteLine("unknown command: " + line.Trim()); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            o.WriteLine("bad arguments: " + line.Trim());
        }
        o.Flush();
        return !Engine.QuitRequested;
    }

    /// <summary>Words from..to-1 of the command: action and object names may hold spaces.</summary>
    static string Rest(string[] a, int from, int to) => to > from ? string.Join(" ", a, from, to - from) : throw new FormatException();

    static float F(string[] a, int i) => float.Parse(a[i], CultureInfo.InvariantCulture);

    static void Steps(int n)
    {
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Step();
    }

    static void Frames(float seconds) => Steps((int)Math.Ceiling(seconds / Engine.DeltaTime - 1e-4));

    /// <summary>Clicks the n-th (from 1) active button of that name (names may hold spaces); clones
    /// match without "(Clone)".</summary>
    static void Click(string name, TextWriter o)
    {
        int n = 1, cut = name.LastIndexOf(' ');
        if (!Find<Button>(name).Any() && cut > 0 && int.TryParse(name.Substring(cut + 1), out n))
            name = name.Substring(0, cut);
        else n = 1;
        Button b = Find<Button>(name).Skip(n - 1).FirstOrDefault();
        if (b == null) o.WriteLine("no active button " + name + (n > 1 ? " " + n : ""));
        else if (!b.IsInteractable()) o.WriteLine("button " + name + " is not interactable");
        else { try { b.onClick.Invoke(); } catch (Exception e) { Engine.Log(e, name + " onClick"); } Steps(1); }
    }

    /// <summary>Active, enabled components of type T on objects of that name, in hierarchy order.</summary>
    public static IEnumerable<T> Find<T>(string name) where T : Behaviour =>
        HostScreen.Walk().Select(g => g.GetComponent<T>())
            .Where(c => c != null && c.enabled && HostScreen.BaseName(c.gameObject.name) == name);
}
