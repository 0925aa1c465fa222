// The start: does the Unity host's part for the stand-in player (player settings, the Main scene), then reads commands.
using System;
using System.IO;
using System.Reflection;
using SelvoRo.Installers;
using SelvoRo.Localization;
using SelvoRo.UI;
using SelvoRo.UI.Desktop;
using UnityEngine;
using Zenject;

namespace SelvoRo.Start
{
    public static class Program
    {
        /// <summary>The player's version, compared with the server's `desktop` version.</summary>
        public const string Version = "1.0.0";

        public static void Main(string[] args)
        {
            Open(args);
            HeadlessPlayer.Run(Console.In, Console.Out);
        }

        /// <summary>
        /// The player settings and the Main scene. `--persistentDataPath folder` on the command line moves the player's data
        /// (default: ~/.selvoro); the other `--name value` pairs are the application's arguments.
        /// </summary>
        public static SceneContext Open(string[] args)
        {
            Arguments.Init(args);
            Application.version = Version;
            Application.persistentDataPath = Arguments.Data.TryGetValue("--persistentDataPath", out var data)
                ? data
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".selvoro");
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

            var scene = new GameObject("Main");
            scene.SetActive(false);
            var context = scene.AddComponent<SceneContext>();
            context.Installers.Add(Resources.BuildBlank<MainInstaller>(scene.transform));
            context.Installers.Add(Resources.BuildBlank<DesktopAppInstaller>(scene.transform));
            var repositoryInstaller = ScriptableObject.CreateInstance<RepositoryInstaller>();
            typeof(RepositoryInstaller).GetField("localizationRepository", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(repositoryInstaller, Resources.Load<LocalizationRepository>("LocalizationRepository"));
            context.ScriptableObjectInstallers.Add(repositoryInstaller);
            Resources.BuildBlank<SettingsInitializer>(scene.transform);
            Resources.BuildBlank<EscCloser>(scene.transform);
            context.Run();
            return context;
        }
    }
}
