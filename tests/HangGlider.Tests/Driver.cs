using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using HangGliderGame;

// MonoGame runs one Game at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace HangGlider.Tests
{
    /// <summary>
    /// Runs Game1 as Program creates it, one Update a frame, with the mouse driven by xdotool on
    /// the X display that the tests run under.
    /// </summary>
    static class Driver
    {
        public static Game1 Start()
        {
            // Without a fixed time step, each RunOneFrame runs one Update however much real time
            // has passed, so the frame counts in the tests are exact.
            var game = new Game1 { IsFixedTimeStep = false };
            // The first frame starts the game, so its fields are set before a test reads them.
            game.RunOneFrame();
            return game;
        }

        public static T Get<T>(Game1 game, string field) => (T)Field(field).GetValue(game);

        public static void Set(Game1 game, string field, object value) => Field(field).SetValue(game, value);

        /// <summary>
        /// Finds private instance fields only; for an unknown name it returns null, and Get or Set
        /// then throws.
        /// </summary>
        static FieldInfo Field(string name) => typeof(Game1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

        public static void Mouse(string commands)
        {
            using var xdotool = Process.Start("xdotool", commands);
            // Waiting matters: the next frame must see the pointer already moved or the button
            // already changed.
            xdotool.WaitForExit();
        }

        public static void Press(Game1 game, int x, int y)
        {
            Mouse($"mousemove {x} {y} mousedown 1");
            game.RunOneFrame();
        }

        public static void Move(Game1 game, int x, int y)
        {
            Mouse($"mousemove {x} {y}");
            game.RunOneFrame();
        }

        public static void Release(Game1 game)
        {
            Mouse("mouseup 1");
            game.RunOneFrame();
        }

        public static void Tap(Game1 game, int x, int y)
        {
            Press(game, x, y);
            Release(game);
        }

        public static void Back(Game1 game)
        {
            // One frame with the right button down reports Back once; the frame after, with it up,
            // lets the next Back count again.
            Mouse("mousedown 3");
            game.RunOneFrame();
            Mouse("mouseup 3");
            game.RunOneFrame();
        }

        public static void Frames(Game1 game, int count)
        {
            for (var frame = 0; frame < count; frame++)
            {
                game.RunOneFrame();
            }
        }

        /// <summary>Runs frames until done holds, for at most ten seconds.</summary>
        public static bool RunUntil(Game1 game, Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                game.RunOneFrame();
                // The pause gives background work time to finish between frames.
                Thread.Sleep(10);
            }
            // Checked once more, so a condition met on the last frame still counts.
            return done();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 makes the system pick an unused port, and Stop frees it again so the server
            // can bind it.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>The stand-in high-score server, stubs/highscores.py, on a free port.</summary>
    sealed class HighscoreServer : IDisposable
    {
        readonly Process process;
        readonly HttpClient client = new HttpClient();
        public readonly string Url;

        public HighscoreServer()
        {
            var port = Driver.FreePort();
            Url = $"http://127.0.0.1:{port}/HangGlider/submit.php";
            // The script lies beside the test binaries and takes the port as its argument.
            process = Process.Start("python3", $"{Path.Combine(AppContext.BaseDirectory, "highscores.py")} {port}");
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    // Until the server listens, the blocked request fails inside an
                    // AggregateException; after 50 retries 100 ms apart, about five seconds, the
                    // next failure is thrown.
                    Post("From=test");
                    return;
                }
                catch (AggregateException) when (attempt < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Post(string form)
        {
            var content = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
            // Blocks until the reply arrives and returns its body as text.
            return client.PostAsync(Url, content).Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
            client.Dispose();
        }
    }
}
