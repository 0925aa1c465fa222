/*
 * Tests the rules behind the menu jobs. These are settings that persist across a restart and
 * notify listeners, a data refresh that refetches rather than reusing cached text, and cancelled
 * or dropped DLC downloads. It also covers a language switch that replaces the text table, and the
 * texture sizing helpers. The DLC tests use a raw TcpListener that sends a valid HTTP header with
 * the full Content-Length but only half of the zip.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using SelvoRo.Common;
using SelvoRo.Localization;
using SelvoRo.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelvoRo.Tests.MenuJobsTests;

namespace SelvoRo.Tests
{
    /// <summary>The rules the menu jobs rest on: settings across restarts, data refresh, cancelled DLC, language table; S15's texture calls.</summary>
    public class MenuRulesTests
    {
        [Fact]
        public void AnEditedSettingSurvivesARestartAndItsListenerHearsTheStoredValue()
        {
            var first = Boot();
            using (first)
            {
                string heard = null;
                // The listener receives the old and the new value.
                Settings.AddListener("swipeVelocityThreshold", (old, value) => heard = $"{old} -> {value}");
                first.Run("key LeftControl+LeftShift+S", "wait 0.1", $"type {Rows}/IntSettingItem[0]/input 12", $"click {DlcToggle}");
                Assert.Equal(12, Settings.Get<int>("swipeVelocityThreshold"));
                // 7 was the stored value before the edit.
                Assert.Equal("7 -> 12", heard);
            }

            // The restart keeps the data path, so the stored 12 and the enabled DLC come back.
            using var kiosk = Boot(first);
            Assert.Equal(12, Settings.Get<int>("swipeVelocityThreshold"));
            Assert.Contains("DownloadController", kiosk.Show(Menu));
            kiosk.Run("key LeftControl+LeftShift+S", "wait 0.1");
            Assert.Contains("input [input \"12\"]", kiosk.Show(Rows + "/IntSettingItem[0]"));
            Assert.Contains("[on]", kiosk.Show(DlcToggle));
        }

        [Fact]
        public void RefreshingDataRefetchesInsteadOfAnsweringFromTheTextCache()
        {
            var data = Kiosk.CopyServerData();
            using var kiosk = Boot(serverData: data);
            var groups = Path.Combine(data, "api", "ru", "exhibit_group.json");
            // Edits the served data after boot, so the kiosk already holds the old answer.
            File.WriteAllText(groups, File.ReadAllText(groups).Replace("Паровозы", "Паровозы и тендеры"));

            // The third cache action refreshes the exhibit data.
            kiosk.Run("key LeftControl+LeftShift+S", "wait 0.1", $"click {Rows}/ActionSettingItem[2]/button");
            kiosk.WaitShown("InfoPanel \"Обновление данных экспонатов\"", "Fader");
            kiosk.WaitUntil(() => !kiosk.Show("Fader").Contains("InfoPanel"));
            kiosk.Run("key LeftControl+LeftShift+S", $"click {Menu}/exhibitsButton");
            // The edited name proves the data was fetched again rather than read from the text
            // cache.
            kiosk.WaitShown("\"Паровозы и тендеры\"", "UIRoot/TrainListScreen");
        }

        [Fact]
        public void ACancelledDownloadLeavesNothingInstalled()
        {
            // A server that sends half of the zip, then the rest only after the cancel.
            var zip = File.ReadAllBytes(Path.Combine(ContentServer.Server.DefaultDataFolder(), "content", "dlc", "museum-guide.zip"));
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            TcpClient client = null;
            // Accepts a single connection and reads at least one byte of the request without
            // throwing at end of stream. It then sends half the body and keeps the connection
            // open; the client is kept for later.
            server.AcceptTcpClientAsync().ContinueWith(t =>
            {
                client = t.Result;
                var stream = client.GetStream();
                stream.ReadAtLeast(new byte[4096], 1, false);
                stream.Write(System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {zip.Length}\r\n\r\n"));
                stream.Write(zip, 0, zip.Length / 2);
            });
            var first = Boot();
            var folder = Path.Combine(first.DataPath, "museum_guide");
            using (first)
            {
                first.Run("key LeftControl+LeftShift+S", "wait 0.1", $"click {DlcToggle}", "key LeftControl+LeftShift+S");
                var dlc = Object.FindObjectOfType<DownloadController>();
                // Sends the DownloadController to the half-sending server instead of its
                // configured link.
                SetField(dlc, "target_link", $"http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/dlc.zip");
                var filler = (Image)typeof(DownloadController).GetField("filler", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlc);

                first.Run($"click {Dlc}/downloadButton");
                // A fill above zero means the download is under way, so the button shows cancel.
                first.WaitUntil(() => filler.fillAmount > 0);
                Assert.Contains("cancelImage", first.Show(Dlc));
                // The second click cancels.
                first.Run($"click {Dlc}/downloadButton");
                // Sends the rest after the cancel. An IOException is ignored because the
                // connection may already be closed.
                try { client.GetStream().Write(zip, zip.Length / 2, zip.Length - zip.Length / 2); } catch (System.IO.IOException) { }
                first.Run("wait 0.5");
                var shown = first.Show(Dlc);
                Assert.Contains("downloadImage", shown);
                Assert.DoesNotContain("cancelImage", shown);
                // The cancelled DLC is not marked as installed in PlayerPrefs.
                Assert.NotEqual(1, PlayerPrefs.GetInt("museum_guide"));
            }
            // The client and listener are closed only after the first kiosk is disposed.
            client?.Dispose();
            server.Stop();

            using var kiosk = Boot(first);
            Assert.Contains("downloadButton", kiosk.Show(Dlc));
            Assert.DoesNotContain("settingsButton", kiosk.Show(Dlc));
            // After a restart nothing is installed and no run.sh exists.
            Assert.False(File.Exists(Path.Combine(folder, "run.sh")));
        }

        [Fact]
        public void ADroppedDownloadCanBeStartedAgain()
        {
            // A server that sends half of the zip and closes the connection.
            var zip = File.ReadAllBytes(Path.Combine(ContentServer.Server.DefaultDataFolder(), "content", "dlc", "museum-guide.zip"));
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            server.AcceptTcpClientAsync().ContinueWith(t =>
            {
                // Disposing the client after half the body drops the connection.
                using var client = t.Result;
                var stream = client.GetStream();
                stream.ReadAtLeast(new byte[4096], 1, false);
                stream.Write(System.Text.Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {zip.Length}\r\n\r\n"));
                stream.Write(zip, 0, zip.Length / 2);
            });
            using var kiosk = Boot();
            kiosk.Run("key LeftControl+LeftShift+S", "wait 0.1", $"click {DlcToggle}", "key LeftControl+LeftShift+S");
            var dlc = Object.FindObjectOfType<DownloadController>();
            // Keeps the real link to restore after the dropped attempt.
            var link = TourJobsTests.Private<string>(dlc, "target_link");
            SetField(dlc, "target_link", $"http://127.0.0.1:{((IPEndPoint)server.LocalEndpoint).Port}/dlc.zip");

            kiosk.Run($"click {Dlc}/downloadButton");
            // The download ends on its own once the connection drops.
            kiosk.WaitUntil(() => !TourJobsTests.Private<bool>(dlc, "is_downloading"));
            server.Stop();
            SetField(dlc, "target_link", link);
            kiosk.Run($"click {Dlc}/downloadButton");
            // With the real link back, a new click downloads to completion.
            kiosk.WaitShown("settingsButton", Dlc);
        }

        [Fact]
        public void ASwitchReplacesTheWholeTextTable()
        {
            HeadlessPlayer.Reset();
            var assets = Kiosk.Temp();
            Directory.CreateDirectory(Path.Combine(assets, "Localization"));
            // The Russian table has a key that the English one lacks.
            File.WriteAllText(Path.Combine(assets, "Localization", "ru.json"), "{\"back\":\"Назад\",\"only_ru\":\"Только\"}");
            File.WriteAllText(Path.Combine(assets, "Localization", "en.json"), "{\"back\":\"Back\"}");
            Application.streamingAssetsPath = assets;
            // The repository lists ru and then en.
            var repository = (LocalizationRepository)Resources.ReadAsset(typeof(LocalizationRepository), "{\"items\":[{\"code\":\"ru\"},{\"code\":\"en\"}]}");
            var service = new LocalizationService(new LocalStorageService(), repository);
            // Loading is asynchronous, so the test waits for LocalizationReady before reading
            // texts.
            Assert.True(HeadlessPlayer.WaitUntil(() => service.LocalizationReady, 5));
            Assert.Equal("Только", service.GetText("only_ru"));

            service.CurrentLocalization = service.GetLanguageItem("en");
            Assert.True(HeadlessPlayer.WaitUntil(() => service.LocalizationReady, 5));
            Assert.Equal("Back", service.GetText("back"));
            // The Russian-only key is now empty, so the English table replaced the Russian one
            // instead of merging with it.
            Assert.Equal("", service.GetText("only_ru"));
        }

        [Fact]
        public void TexturesFitTheirParentAndResizeKeepingProportions()
        {
            var parent = new GameObject("parent");
            ((RectTransform)parent.transform).sizeDelta = new Vector2(400, 300);
            var image = new GameObject("image").AddComponent<RawImage>();
            image.transform.SetParent(parent.transform, false);
            image.texture = new Texture2D(1600, 900);
            // A 1600x900 image in a 400x300 parent is limited by width: 400 wide by 225 high,
            // since a height of 300 would need a width of about 533.
            Assert.Equal(new Vector2(400, 225), image.SizeToParent());

            var tall = new Texture2D(1000, 2000).ResizeTexureProportionSafe(500, 500);
            // A 1000x2000 image in a 500x500 box is limited by height, with a scale of 0.25,
            // giving 250x500; the wide image gives 500x250.
            Assert.Equal((250, 500), (tall.width, tall.height));
            var wide = new Texture2D(2000, 1000).ResizeTexureProportionSafe(500, 500);
            Assert.Equal((500, 250), (wide.width, wide.height));
            // Destroying the parent also removes the image child.
            Object.DestroyImmediate(parent);
        }
    }
}
