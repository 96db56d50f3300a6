// Stand-in for the phone: its touch screen (typed commands: tap, drag, swipe, wait, show, quit) and display (the active UI printed), driving the engine's frames.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Device
{
    public static float frameTime = 1f / 30f;
    static Queue<(Touch[] touches, bool overUi)> touchFrames = new Queue<(Touch[], bool)>();

    // One frame: the next queued touch state (and whether it is on UI), then the engine's frame.
    public static void Frame(float dt)
    {
        // Touches last for a single frame here. Unity keeps reporting a held finger every frame
        // (Stationary), so a touch that is held must be queued again each frame, as Drag does.
        Input.current.Clear();
        EventSystem.pointerOverUi = false;
        if (touchFrames.Count > 0)
        {
            var (touches, overUi) = touchFrames.Dequeue();
            Input.current.AddRange(touches);
            // In Unity, whether the touch is over UI comes from a raycast at the touch position.
            // Here it is the flag queued with the frame.
            EventSystem.pointerOverUi = overUi;
        }
        Engine.Step(dt);
    }

    // Lets that much game time pass, faster than real time (tests).
    public static void Step(float seconds)
    {
        for (float t = 0f; t < seconds - 1e-4f; t += frameTime) Frame(frameTime);
    }

    static bool Matches(Transform t, string path)
    {
        var p = t.Path;
        return p == path || p.EndsWith("/" + path);
    }

    static bool Tappable(GameObject g) =>
        g.GetComponent<Button>() != null || g.GetComponent<IPointerClickHandler>() != null || g.GetComponent<Collider>() != null;

    // The Nth (from 1) active object whose hierarchy path ends with path; tappable ones first.
    public static GameObject Find(string path, int n = 1)
    {
        var all = Engine.AllObjects().Where(g => g.activeInHierarchy && Matches(g.transform, path)).ToList();
        var tappable = all.Where(Tappable).ToList();
        var list = tappable.Count >= n ? tappable : all;
        return list.Count >= n ? list[n - 1] : null;
    }

    public static string Text(string path, int n = 1) => Find(path, n)?.GetComponent<Text>()?.text;

    public static bool Tap(string path, int n = 1)
    {
        var g = Find(path, n);
        if (g == null) { Console.WriteLine("tap: nothing at " + path); return false; }
        if (g.transform is RectTransform)
        {
            var btn = g.GetComponent<Button>();
            if (btn != null)
            {
                if (!btn.interactable || !btn.enabled) return false;
                // Unity's EventSystem sends a tap to the topmost object under the touch that
                // blocks raycasts. This stub instead calls onClick directly on the found object,
                // so a button covered by another UI object is still pressed.
                btn.onClick.Invoke();
                return true;
            }
            foreach (var h in g.GetComponents<IPointerClickHandler>())
                h.OnPointerClick(new PointerEventData { pointerPress = g });
            return true;
        }
        var p = ScreenPoint(g);
        touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Began, position = p } }, false));
        touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Ended, position = p } }, false));
        return true;
    }

    // The screen point of a world object, through the active camera that shows its layer.
    static Vector2 ScreenPoint(GameObject g)
    {
        var cam = Camera.allCameras.FirstOrDefault(c => (c.cullingMask & (1 << g.layer)) != 0);
        if (cam == null) return Vector2.zero;
        return cam.WorldToScreenPoint(g.transform.position);
    }

    public static void Drag(string from, string to, int nFrom = 1, int nTo = 1)
    {
        var a = Find(from, nFrom); var b = Find(to, nTo);
        if (a == null || b == null) { Console.WriteLine("drag: nothing at " + (a == null ? from : to)); return; }
        var pa = ScreenPoint(a); var pb = ScreenPoint(b);
        bool onUi = b.transform is RectTransform;   // the touch ends on a UI object
        touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Began, position = pa } }, false));
        touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Moved, position = pb, deltaPosition = pb - pa } }, onUi));
        for (int i = 0; i < 4; i++)
            touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Stationary, position = pb } }, onUi));
        touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Ended, position = pb } }, onUi));
    }

    public static void Swipe(Vector2 a, Vector2 b, int frames = 10)
    {
        touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Began, position = a } }, false));
        var last = a;
        for (int i = 1; i <= frames; i++)
        {
            var p = a + (b - a) * (i / (float)frames);
            touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Moved, position = p, deltaPosition = p - last } }, false));
            last = p;
        }
        touchFrames.Enqueue((new[] { new Touch { phase = TouchPhase.Ended, position = b } }, false));
    }

    // The display: each active Text's path and text, each active Button's path and whether it can be pressed.
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var g in Engine.AllObjects().Where(g => g.activeInHierarchy && g.transform is RectTransform))
        {
            var txt = g.GetComponent<Text>();
            if (txt != null && txt.text != "") sb.AppendLine(g.transform.Path + ": " + txt.text.Replace("\n", " | "));
            var btn = g.GetComponent<Button>();
            if (btn != null) sb.AppendLine(g.transform.Path + " [" + (btn.interactable ? "button" : "disabled") + "]");
        }
        return sb.ToString();
    }

    // Applies one typed command; false when it ends the run.
    public static bool Command(string line, ref float waitLeft)
    {
        var w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        var inv = CultureInfo.InvariantCulture;
        switch (w[0])
        {
            case "tap":
                var parts = w[1].Split('#');
                Tap(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 1);
                break;
            case "drag":
                var f = w[1].Split('#'); var d = w[2].Split('#');
                Drag(f[0], d[0], f.Length > 1 ? int.Parse(f[1]) : 1, d.Length > 1 ? int.Parse(d[1]) : 1);
                break;
            case "swipe":
                Swipe(new Vector2(float.Parse(w[1], inv), float.Parse(w[2], inv)), new Vector2(float.Parse(w[3], inv), float.Parse(w[4], inv)));
                break;
            case "wait": waitLeft = float.Parse(w[1], inv); break;
            case "show": Console.Write(Show()); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
        return true;
    }

    // The phone: frames in real time; typed lines are applied between two frames.
    public static void Run(TextReader input)
    {
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string l;
            while ((l = input.ReadLine()) != null) lines.Add(l);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();
        var clock = Stopwatch.StartNew();
        double last = 0;
        float waitLeft = 0f;
        while (!Engine.quitRequested)
        {
            if (waitLeft <= 0f)
            {
                if (lines.TryTake(out var line))
                {
                    if (!Command(line, ref waitLeft)) break;
                    continue;
                }
                if (lines.IsCompleted) break;
            }
            Thread.Sleep(Math.Max(0, (int)((last + frameTime - clock.Elapsed.TotalSeconds) * 1000)));
            double now = clock.Elapsed.TotalSeconds;
            float dt = (float)(now - last);
            last = now;
            Frame(dt);
            waitLeft -= dt;
        }
        Engine.Broadcast("OnApplicationQuit");
    }
}
