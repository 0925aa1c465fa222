/*
 * Checks how BundleLoader decides between its disk copy and a fresh download, and that the 3D view
 * hides its characteristics container in two cases. In the first case the show3DCharacteristics
 * setting is off; in the second the exhibit has an empty main specification. The loader test
 * replaces the network with MemoryLoader, which serves a manifest holding a chosen CRC and a
 * bundle naming a chosen asset, and counts the downloads. Every loader in that test shares one
 * persistentDataPath, so each sees whatever the previous one left on disk.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SelvoRo.Bundles;
using UnityEngine;
using Xunit;

namespace SelvoRo.Tests
{
    /// <summary>The rules the 3D view rests on: BundleLoader's manifest CRC comparison, the characteristics setting.</summary>
    public class ExhibitRulesTests
    {
        /// <summary>
        /// Overrides the two fetches BundleLoader makes. Downloads is counted per instance, so each
        /// new loader starts at zero.
        /// </summary>
        private sealed class MemoryLoader : BundleLoader
        {
            public string Crc, Asset;
            public int Downloads;
            public bool Fail;
            /// <summary>
            /// The manifest carries only a version and a CRC line, so the CRC the test sets is the
            /// only thing that can make the loader refetch.
            /// </summary>
            protected override Task<string> LoadManifest(string name) => Task.FromResult($"ManifestFileVersion: 0\nCRC: {Crc}\n");
            protected override Task<Stream> LoadBundle(string name)
            {
                // Throws before Downloads is incremented, so a failed attempt is never counted.
                if (Fail) throw new IOException("connection reset");
                Downloads++;
                return Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes($"bundle {name}\nasset {Asset}\n")));
            }
        }

        [Fact]
        public void SameCrcReusesTheDiskCopyAChangedOneDownloadsAgainOfflineUsesDiskAndAFailureIsRetried()
        {
            // Each loader below writes into this fresh, empty folder, so the disk cache starts
            // empty and is then shared by them all.
            HeadlessPlayer.Reset();
            Application.persistentDataPath = Kiosk.Temp();

            // Nothing is on disk yet, so the bundle downloads once and holds model_v1.
            Assert.Equal(("model_v1", 1), Load(new MemoryLoader { Crc = "1", Asset = "model_v1" }));
            // The CRC is again "1", so the disk copy is reused: this loader's model_v2 is never
            // fetched and Downloads stays 0.
            Assert.Equal(("model_v1", 0), Load(new MemoryLoader { Crc = "1", Asset = "model_v2" }));
            // The CRC changes to "2", so the bundle downloads again (1) and the disk copy becomes
            // model_v2.
            Assert.Equal(("model_v2", 1), Load(new MemoryLoader { Crc = "2", Asset = "model_v2" }));
            // With OfflineMode set, the changed CRC "3" is ignored and the disk copy model_v2 is
            // returned without a download.
            Assert.Equal(("model_v2", 0), Load(new MemoryLoader { Crc = "3", Asset = "model_v3", OfflineMode = true }));

            // A failed download keeps the old manifest and frees the name: the next request downloads.
            var loader = new MemoryLoader { Crc = "4", Asset = "model_v4", Fail = true };
            var failed = loader.GetBundleByName("model");
            // The IOException from LoadBundle surfaces as a faulted task rather than a throw from
            // GetBundleByName.
            Assert.True(HeadlessPlayer.WaitUntil(() => failed.IsFaulted, 5));
            loader.Fail = false;
            // The same loader asks for "model" again after the failure and downloads. Downloads is
            // 1 because the failed try did not count.
            Assert.Equal(("model_v4", 1), Load(loader));
            // Clears the player state before the next test.
            HeadlessPlayer.Reset();
        }

        [Fact]
        public void WithShow3DCharacteristicsOffTheNextExhibitKeepsThemHidden()
        {
            using var kiosk = new Kiosk();
            kiosk.WaitForMenu();
            // Looks the setting up by its name among Settings.Items. First throws if it is
            // missing, which fails the test.
            var setting = Settings.Items.OfType<ValuableSettingAttributes>().First(s => s.Name == "show3DCharacteristics");
            try
            {
                setting.SetValue(false);
                kiosk.Run("click UIRoot/MainScreenDesktop/expo3DButton");
                // Waits for the first 3D exhibit's model, then for the loading panel to go, so the
                // next click lands on a loaded view.
                kiosk.WaitShown("steam_ov", "SceneTrain3D");
                kiosk.WaitUntil(() => !kiosk.Show(ExhibitJobsTests.View3D).Contains("AssetLoadingPanel"));
                kiosk.Run($"click {ExhibitJobsTests.View3D}/nextButton");
                kiosk.WaitShown("Title \"Паровоз Эм-721-83\"", ExhibitJobsTests.View3D);
                Assert.DoesNotContain("characteristicsContainer", kiosk.Show(ExhibitJobsTests.View3D));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave characteristics
                // switched off.
                setting.SetValue(true);
            }
        }

        [Fact]
        public void AnExhibitWithoutMainCharacteristicsListsTheRestAndShowsNoneIn3D()
        {
            var data = Kiosk.CopyServerData();
            var file = Path.Combine(data, "api", "ru", "exhibit", "102.json");
            // Blanks exhibit 102's main_specification in the copied Russian data; the exact JSON
            // text is replaced by an empty string.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"main_specification\":\"Конструкционная скорость, км/ч\\n100\\nВес, т\\n254\"", "\"main_specification\":\"\""));
            using var kiosk = ExhibitJobsTests.OpenCard(1, data);
            // The extended panel still lists the remaining characteristics even though the main
            // ones are empty.
            kiosk.Run($"click {ExhibitJobsTests.Card}/showCharacteristicsButtons", "wait 1");
            Assert.Contains("\"Осевая формула\"", kiosk.Show($"{ExhibitJobsTests.Card}/extendedCharacteristicsPanel"));

            // Escape closes the extended panel before the 3D button is pressed on the card.
            kiosk.Run("key Escape", "wait 1", $"click {ExhibitJobsTests.Card}/view3DButtons");
            kiosk.WaitShown("diesel_te3", "SceneTrain3D");
            Assert.DoesNotContain("characteristicsContainer", kiosk.Show(ExhibitJobsTests.View3D));
        }

        /// <summary>Loads the bundle "model" with a fresh loader: the asset it holds and how many downloads it took.</summary>
        private static (string, int) Load(MemoryLoader loader)
        {
            var task = loader.GetBundleByName("model");
            Assert.True(HeadlessPlayer.WaitUntil(() => task.IsCompleted, 5));
            // The bundle text served by MemoryLoader names one asset, so index 0 is the asset the
            // loader ended up with.
            var asset = task.Result.GetAllAssetNames()[0];
            // Unloads everything so the next loader can load the same bundle again, since Unity
            // will not load a bundle that is already loaded.
            AssetBundle.UnloadAllAssetBundles(true);
            return (asset, loader.Downloads);
        }
    }
}
