/*
 * Runs the whole kiosk start through the Kiosk harness against the content server. The tests cover
 * the menu, the update panel, an offline start from caches, and quitting with Escape. Each test
 * disposes its Kiosk when it ends. The offline test builds its second kiosk from the first one
 * after the first is disposed. Run sends scripted commands such as clicks, keys and waits, while
 * WaitShown and WaitUntil poll until the expected scene state appears.
 */
using System.IO;
using SelvoRo.UI.Desktop;
using UnityEngine;
using Xunit;

namespace SelvoRo.Tests
{
    /// <summary>S1 start-up, S12 Escape on the menu, S13 quitting: through the start, against the content server.</summary>
    public class StartTests
    {
        [Fact]
        public void StartUpLoadsBundlesAndExhibitsThenTheMenuButtonsAnswer()
        {
            using var kiosk = new Kiosk();
            var menu = kiosk.WaitForMenu();
            // After a normal start the versions match, so no update panel may be on screen.
            Assert.DoesNotContain("updateVersionPanel", menu);
            // The shader is looked up once bundles are loaded; the Escape test checks it is gone
            // after quitting.
            Assert.NotNull(Shader.Find("Museum/Standard"));
            var pulsing = Object.FindObjectOfType<MainScreenDesktop>().transform.Find("museum360Button");
            // The museum 360 button pulses, so waiting for its scale to leave one shows the
            // animation is running.
            kiosk.WaitUntil(() => pulsing.localScale != Vector3.one);

            kiosk.Run("click UIRoot/MainScreenDesktop/exhibitsButton");
            kiosk.WaitShown("TrainListScreen", "UIRoot");
        }

        [Fact]
        public void ADifferentServerVersionShowsTheUpdatePanelWithTheMenuUnwired()
        {
            // The test edits a copy of the server data so that other tests still see the original
            // version.
            var data = Kiosk.CopyServerData();
            // A desktop version other than the app's own is what brings up the update panel.
            File.WriteAllText(Path.Combine(data, "api", "ru", "version.json"), "{\"desktop\":\"2.0.0\"}");

            using (var kiosk = new Kiosk(serverData: data))
            {
                kiosk.WaitShown("updateVersionPanel");
                // The second of waiting lets the click take effect; with the menu unwired, the
                // exhibit list stays closed and the loading panel stays up.
                kiosk.Run("click UIRoot/MainScreenDesktop/exhibitsButton", "wait 1");
                Assert.DoesNotContain("TrainListScreen", kiosk.Show("UIRoot"));
                Assert.Contains("loadingPanel", kiosk.Show("UIRoot"));

                kiosk.Run("click UIRoot/MainScreenDesktop/updateVersionPanel/downloadButton");
                Assert.Contains("https://downloads.example/MuseumInstaller.msi", Application.OpenedUrls);
                Assert.True(HeadlessPlayer.HasQuit);
            }

            // A second kiosk on the same data checks the close button, which quits just as the
            // download button does.
            using (var kiosk = new Kiosk(serverData: data))
            {
                kiosk.WaitShown("updateVersionPanel");
                kiosk.Run("click UIRoot/MainScreenDesktop/updateVersionPanel/closeButton");
                Assert.True(HeadlessPlayer.HasQuit);
            }
        }

        [Fact]
        public void WithTheServerGoneTheKioskGoesOnOfflineFromItsCaches()
        {
            // A plain variable rather than using var, because the online kiosk must be disposed
            // before the offline one is built from it.
            var online = new Kiosk();
            using (online)
            {
                online.WaitForMenu();
                online.Run("click UIRoot/MainScreenDesktop/exhibitsButton");
                online.WaitShown("Паровозы", "UIRoot");
                var textCache = Path.Combine(online.DataPath, "cache_ru", "data.json");
                // Waits until the text cache holds the exhibit group response, so the offline run
                // has something to read.
                online.WaitUntil(() => File.Exists(textCache) && File.ReadAllText(textCache).Contains("\"path\":\"/exhibit_group\""));
            }

            // With serve set to false there is no content server, and the list below must come
            // from the caches alone.
            using var offline = new Kiosk(online, serve: false);
            offline.WaitForMenu();
            offline.Run("click UIRoot/MainScreenDesktop/exhibitsButton");
            offline.WaitShown("Паровозы", "UIRoot");
            Assert.Contains("TrainListScreen", offline.Show("UIRoot"));
        }

        [Fact]
        public void EscapeOnTheMenuQuitsThroughItsQuitButtonAndQuittingUnloadsTheBundles()
        {
            using var kiosk = new Kiosk();
            kiosk.WaitForMenu();

            // A single Escape key on the menu is enough to quit.
            kiosk.Run("key Escape");
            Assert.True(HeadlessPlayer.HasQuit);
            // The shader can no longer be found, which shows the bundles were unloaded on quit.
            Assert.Null(Shader.Find("Museum/Standard"));
        }
    }
}
