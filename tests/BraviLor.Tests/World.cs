using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using BraviLor.Scripts.Core;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BraviLor.Tests
{
    // The listings API replacement (stubs/ListingsApi), started once on a free loopback port for the whole test run.
    public static class Api
    {
        public const string Key1 = "RG1-7F3A-2C91", Key3 = "GRP3-9A1C-5D72";
        private static readonly Lazy<string> Started = new(Start);
        public static string Url => Started.Value;

        private static string Start()
        {
            // Binding port 0 lets the OS pick a free port; it is released so the stub can bind it,
            // and stays free only until something else takes it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var dll = Path.Combine(World.Root, "stubs/ListingsApi/bin", Build, "net10.0/ListingsApi.dll");
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port}") { RedirectStandardOutput = true });
            // Kills the stub when the test process ends, so it does not outlive the run.
            AppDomain.CurrentDomain.ProcessExit += (_, _) => process.Kill();
            // Blocks until the stub prints its Listening line, so the first request never hits a
            // closed port. If the stub exits first, ReadLine returns null and the URL is returned
            // anyway.
            while (process.StandardOutput.ReadLine() is { } line && !line.Contains("Listening")) { }
            return $"http://127.0.0.1:{port}/";
        }

        /// <summary>
        /// Uses the stub build from the same configuration as this test assembly.
        /// </summary>
        private static string Build => typeof(Api).Assembly.Location.Contains("/Release/") ? "Release" : "Debug";
    }

    // A fresh start of the app for each test: new folders, a settings file, empty scene, and the IoC singletons made anew.
    public static class World
    {
        public static readonly string Root = FindRoot();
        public static string Data => Application.persistentDataPath;

        public static void Fresh(int developmentId = 1, string key = Api.Key1, bool online = true, bool settings = true, string data = null, string apiUrl = null)
        {
            // The test's own thread runs the frames and blocks a pool thread; file and HTTP completions must not queue behind it.
            ThreadPool.SetMinThreads(16, 16);
            PlayerLoop.Install();
            PlayerLoop.Reset();
            // Lean Touch's events are static, as in Unity: the touch managers and menus of earlier tests' scenes would still hear them.
            foreach (var e in new[] { "OnFingerDown", "OnFingerUp", "OnFingerTap", "OnGesture" })
                typeof(Lean.Touch.LeanTouch).GetField(e, BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, null);
            // Gets ServiceLocator's instance before the IoC instances are cleared, so whatever its
            // creation does happens before the clear, not after.
            _ = ServiceLocator.Instance;
            ((System.Collections.IDictionary)typeof(IoC).GetField("Instances", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Clear();
            var folder = Directory.CreateTempSubdirectory("bravilor").FullName;
            // Passing an earlier test's data folder lets a test start again on the same saved
            // data.
            Application.persistentDataPath = data ?? Path.Combine(folder, "data");
            Application.streamingAssetsPath = Path.Combine(folder, "StreamingAssets");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.streamingAssetsPath);
            Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            Screen.width = 1920;
            Screen.height = 1080;
            if (settings)
                File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "settings.json"), JsonConvert.SerializeObject(new
                {
                    DevelopmentId = developmentId, ApiUrl = apiUrl ?? Api.Url, DevelopmentRegistrationKey = key
                }));
        }

        // A fresh start that has run the cache screen's Init to its end, as the app does before the wall mode screen.
        public static void Started(int developmentId = 1, string key = Api.Key1)
        {
            Fresh(developmentId, key);
            Assert.True(Await(IoC.Resolve<BraviLor.Scripts.ViewModels.CacheCanvasViewModel>().Init()));
        }

        // The app as the player starts it: the scene built, the cache screen run to its end and faded into the wall mode screen.
        public static BraviLor.Player.SceneObjects WallMode(bool circularMenu = false, int developmentId = 1, string key = Api.Key1, bool fontTester = false)
        {
            Fresh(developmentId, key);
            var scene = BraviLor.Player.Scene.Build(circularMenu, fontTester);
            Run(() => UnityEngine.Object.FindObjectOfType<BraviLor.Scripts.Views.CacheCanvasView>() == null
                      && UnityEngine.Object.FindObjectOfType<BraviLor.Scripts.Views.WallModeCanvasView>() != null, 60);
            Wait(0.5f);
            return scene;
        }

        public static BraviLor.Player.Shown Shown(string label) => BraviLor.Player.Display.Find(label);

        public static void Tap(string label)
        {
            var shown = Shown(label);
            Assert.True(shown != null, "nothing shown matches " + label);
            BraviLor.Player.Touch.Tap(shown.Centre);
            Wait(0.5f);
        }

        public static void Run(Func<bool> done, float seconds = 30) => Assert.True(PlayerLoop.RunUntil(done, seconds), "timed out");

        public static T Await<T>(Cysharp.Threading.Tasks.UniTask<T> task, float seconds = 120)
        {
            // Wrapped in a Task so its completion can be polled from the frame loop.
            async Task<T> AsTask() => await task;
            return Await(AsTask(), seconds);
        }

        public static T Await<T>(Task<T> task, float seconds = 120)
        {
            Run(() => task.IsCompleted, seconds);
            // If the task faulted, Result throws its exception wrapped in an AggregateException.
            return task.Result;
        }

        // Frame time runs faster than the clock; real work (files, the API) gets at least a fifth of the wait in real time.
        public static void Wait(float seconds)
        {
            var end = Time.time + seconds;
            var clock = Stopwatch.StartNew();
            // Wait(0.5) ends once frame time has advanced 0.5 s and at least 0.1 s of real time
            // has passed. It gives up after 5.5 s and never fails the test.
            PlayerLoop.RunUntil(() => Time.time >= end && clock.Elapsed.TotalSeconds >= seconds / 5, seconds + 5);
        }

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
