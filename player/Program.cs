// The start: what Unity's player does. Sets the folders, network and screen, builds the scene, runs the frames in real time
// and reads typed commands (the touch screen and the display).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BraviLor.Player
{
    public static class Program
    {
        /// <summary>
        /// Wall-clock time since start; _last holds the time of the previous frame, starting at
        /// zero.
        /// </summary>
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static double _last;

        /// <summary>
        /// Paces frames to 60 per second of real time: each waits until 1/60 s after the previous
        /// one and passes the elapsed time, clamped to 1/120..0.1 s, as the frame's delta.
        /// </summary>
        public static void Frames(int n)
        {
            for (var i = 0; i < n; i++)
            {
                var wait = _last + 1 / 60.0 - Clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                var now = Clock.Elapsed.TotalSeconds;
                // A stall does not become one big step: a slow command taking 0.5 s gives a delta
                // of 0.1, not 0.5.
                var dt = Math.Clamp(now - _last, 1 / 120.0, .1);
                _last = now;
                PlayerLoop.Frame((float)dt);
            }
        }

        public static int Main(string[] args)
        {
            string data = "data", streaming = "StreamingAssets";
            var circular = false;
            var offline = false;
            var fontTester = false;
            // Flags that take a value read the next argument; anything unknown prints the usage
            // and exits with code 2.
            for (var i = 0; i < args.Length; i++)
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--streaming": streaming = args[++i]; break;
                    case "--width": Screen.width = int.Parse(args[++i]); break;
                    case "--height": Screen.height = int.Parse(args[++i]); break;
                    case "--circular": circular = true; break;
                    case "--offline": offline = true; break;
                    case "--font-tester": fontTester = true; break;
                    default:
                        Console.Error.WriteLine("usage: player [--data DIR] [--streaming DIR] [--width W --height H] [--circular] [--offline] [--font-tester]");
                        return 2;
                }
            // Both folders are made absolute against the working directory and created if missing.
            Application.persistentDataPath = Path.GetFullPath(data);
            Application.streamingAssetsPath = Path.GetFullPath(streaming);
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.streamingAssetsPath);
            Application.internetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            Debug.unityLogger.logEnabled = false;
            // Messages raised through LogMessage are written to standard error as "[type]
            // message", apart from the command replies on standard output.
            Debug.LogMessage += (m, t) => Console.Error.WriteLine($"[{t}] {m}");

            PlayerLoop.Install();
            // Taps, drags and gestures advance the game through the real-time pacing of Frames.
            Touch.Frames = Frames;
            Scene.Build(circular, fontTester);

            // Standard input is read on a background thread so frames keep running while no
            // command is waiting; end of input queues "quit", so a piped script ends the process.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = Console.In.ReadLine()) != null) lines.Add(l);
                lines.Add("quit");
            }) { IsBackground = true }.Start();
            while (true)
            {
                // One frame per loop while no command is queued; a command runs between frames,
                // and quit or exit ends Main with 0.
                if (!lines.TryTake(out var line)) Frames(1);
                else if (!Run(line.Trim())) return 0;
            }
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        static bool IsNumber(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

        /// <summary>
        /// Words are joined with single spaces; no match throws, which Run prints as a "!" line.
        /// </summary>
        static Shown Find(string[] words)
        {
            var label = string.Join(' ', words);
            return Display.Find(label) ?? throw new Exception("nothing shown matches " + label);
        }

        static (Vector2, string) Target(string[] words)
        {
            // Exactly two numbers are a raw point with no path, as in "tap 100 200"; anything else
            // is a label, used at its centre.
            if (words.Length == 2 && words.All(IsNumber)) return (new Vector2(F(words[0]), F(words[1])), "");
            var s = Find(words);
            return (s.Centre, s.Path + " ");
        }

        static string P(Vector2 p) => $"({Display.F(p.x)},{Display.F(p.y)})";

        static bool Run(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith('#')) return true;
            try
            {
                switch (w[0].ToLowerInvariant())
                {
                    case "quit":
                    case "exit":
                        Console.WriteLine("quit");
                        return false;
                    case "wait":
                        // Seconds become frames at 60 per second, rounded: "wait 0.5" runs 30
                        // frames.
                        Frames((int)Math.Round(F(w[1]) * 60));
                        Console.WriteLine($"waited {w[1]}s");
                        break;
                    case "screen":
                        var shown = Display.Visible();
                        Console.WriteLine($"screen {Screen.width}x{Screen.height} t={Display.F(Time.time)}s {shown.Count} objects");
                        foreach (var s in shown) Console.WriteLine("  " + s);
                        // Also prints these two TextMesh Pro style openings when the stylesheet
                        // defines them.
                        foreach (var n in new[] { "ContainerHeaderText", "ContainerBodyText" })
                            if (TMPro.TMP_Settings.GetStyleSheet().GetStyle(n) is { } style) Console.WriteLine($"  style {n} {style.styleOpeningDefinition}");
                        break;
                    case "tap":
                    {
                        var (p, what) = Target(w[1..]);
                        Console.WriteLine($"tap {what}{P(p)} -> {Touch.Tap(p)}");
                        break;
                    }
                    case "drag":
                    {
                        // The last two words are the offset and the rest the target: "drag List 0
                        // -300" drags from the List's centre by (0,-300).
                        var (p, what) = Target(w[1..^2]);
                        var by = new Vector2(F(w[^2]), F(w[^1]));
                        Console.WriteLine($"drag {what}{P(p)} by {P(by)} -> {Touch.Drag(p, by)}");
                        break;
                    }
                    case "gesture":
                    {
                        var s = Find(w[1..^4]);
                        // The last four words are offset, scale and turn; the finger radius is a
                        // quarter of the smaller side, at least 40: a 400 by 200 rect gives 50, a
                        // 100 by 100 one gives 40.
                        var radius = Mathf.Max(40, Mathf.Min(s.Rect.width, s.Rect.height) / 4);
                        Touch.Gesture(s.Centre, radius, new Vector2(F(w[^4]), F(w[^3])), F(w[^2]), F(w[^1]));
                        Console.WriteLine($"gesture {s.Path} {P(s.Centre)} by {P(new Vector2(F(w[^4]), F(w[^3])))} scale {w[^2]} turn {w[^1]}");
                        break;
                    }
                    default:
                        // Unknown commands are echoed after "?" and the loop continues.
                        Console.WriteLine("? " + line);
                        break;
                }
            }
            catch (Exception e)
            {
                // A bad number, too few words or a failed match is reported as "! line: message"
                // and the loop goes on.
                Console.WriteLine($"! {line}: {e.Message}");
            }
            return true;
        }
    }
}
