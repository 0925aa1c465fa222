using System;
using System.IO;
using System.Linq;
using SelvoRo.Desktop;
using UnityEngine;
using Xunit;

// One player world per process: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelvoRo.Tests
{
    /// <summary>
    /// The kiosk as a user starts it: the content server stand-in in-process on a free port, a temporary
    /// persistentDataPath, the repository asset pointing at that port, then the start's scene in a fresh player world.
    /// </summary>
    public sealed class Kiosk : IDisposable
    {
        public ContentServer.Server Server { get; private set; }
        public int Port { get; private set; }
        public readonly string DataPath;
        public readonly string ServerData;
        private readonly string resources;

        /// <param name="earlier">an earlier run to restart: its persistentDataPath and server address are kept</param>
        /// <param name="serverData">a copy of the server's data folder to serve, or null for the shipped one</param>
        public Kiosk(Kiosk earlier = null, string serverData = null, bool serve = true, params string[] args)
        {
            DataPath = earlier?.DataPath ?? Temp();
            ServerData = serverData ?? earlier?.ServerData ?? ContentServer.Server.DefaultDataFolder();
            Port = earlier?.Port ?? FreePort();
            if (serve) Serve();
            resources = Temp();
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources")))
                File.WriteAllText(Path.Combine(resources, Path.GetFileName(file)),
                    File.ReadAllText(file).Replace("127.0.0.1:5080", "127.0.0.1:" + Port));
            HeadlessPlayer.Reset();
            Resources.Root = resources;
            // What a new process would start with: the static state SelvoRo keeps across scenes.
            TrainsBundle.OfflineMode = false;
            ((System.Collections.IList)typeof(Settings).GetField("items", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            Start.Program.Open(new[] { "--persistentDataPath", DataPath }.Concat(args).ToArray());
        }

        public void Serve()
        {
            Server = new ContentServer.Server();
            Server.Start(ServerData, Port);
        }

        public void StopServing() => Server?.Stop();

        /// <summary>Runs player commands (shared/DESIGN.md) and returns what they printed.</summary>
        public string Run(params string[] commands) => string.Concat(commands.Select(HeadlessPlayer.Execute));

        public string Show(string path = null) => HeadlessPlayer.Execute(path == null ? "show" : "show " + path);

        /// <summary>Steps frames until `show` (of the path) holds the text; fails the test after the timeout.</summary>
        public string WaitShown(string text, string path = null, float timeout = 20)
        {
            var shown = "";
            Assert.True(HeadlessPlayer.WaitUntil(() => (shown = Show(path)).Contains(text), timeout), $"'{text}' never shown in:\n{shown}");
            return shown;
        }

        public void WaitUntil(Func<bool> condition, float timeout = 20) => Assert.True(HeadlessPlayer.WaitUntil(condition, timeout));

        /// <summary>The menu once the loading panel has gone.</summary>
        public string WaitForMenu()
        {
            WaitUntil(() => !Show("UIRoot/MainScreenDesktop").Contains("loadingPanel") && Show().Contains("exhibitsButton"));
            return Show("UIRoot");
        }

        /// <summary>A copy of the shipped server data, for a test that changes what the server answers.</summary>
        public static string CopyServerData()
        {
            var target = Temp();
            var source = ContentServer.Server.DefaultDataFolder();
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return target;
        }

        public static string Temp()
        {
            var dir = Path.Combine(Path.GetTempPath(), "selvoro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            var port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            if (!HeadlessPlayer.HasQuit) Application.Quit();
            StopServing();
            HeadlessPlayer.Reset();
        }
    }
}
