/*
 * End-to-end menu tests that boot the kiosk and drive it with headless player commands, checking
 * what `show` prints afterwards. They cover the archive browser launch, the info panel and Escape,
 * the English switch, the settings panel with its DLC toggle and cache actions, and the DLC
 * download, delete and run. Boot, SwitchToEnglish, SetField and the path constants are shared with
 * MenuRulesTests through a static import.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SelvoRo.UI;
using UnityEngine;
using Xunit;

namespace SelvoRo.Tests
{
    /// <summary>S7 archive, S8 info panel, S9 language, S10 settings, S11 DLC: through the start, against the content server.</summary>
    public class MenuJobsTests
    {
        internal const string Menu = "UIRoot/MainScreenDesktop";
        internal const string Rows = Menu + "/settingsPanel/content";
        internal const string Dlc = Menu + "/DownloadController";
        /// <summary>
        /// The input of the third boolean row in the settings panel, which shows or hides the
        /// DownloadController.
        /// </summary>
        internal const string DlcToggle = Rows + "/BooleanSettingItem[2]/input";

        /// <summary>A kiosk start (or restart), up to its menu.</summary>
        internal static Kiosk Boot(Kiosk earlier = null, string serverData = null, params string[] args)
        {
            var kiosk = new Kiosk(earlier, serverData, true, args);
            kiosk.WaitForMenu();
            return kiosk;
        }

        internal static void SwitchToEnglish(Kiosk kiosk)
        {
            // Waits first for the ENG label, then for the loading screen to go, because the
            // content reloads for the new language.
            kiosk.Run($"click {Menu}/LanguageDropdown/mainButton", $"click {Menu}/LanguageDropdown/content/engButton");
            kiosk.WaitShown("label \"ENG\"", Menu + "/LanguageDropdown");
            kiosk.WaitUntil(() => !kiosk.Show(Menu + "/LanguageDropdown").Contains("loadingScreen"));
        }

        /// <summary>
        /// Writes a private instance field by reflection. A wrong name makes GetField return null,
        /// and the call then throws.
        /// </summary>
        internal static void SetField(Object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void ArchiveButtonStartsTheBrowserWithTheLanguagesAddressAndTheOverrideWins()
        {
            // Overrides the English archive address through a start argument.
            using var kiosk = Boot(args: new[] { "--overrideEnArchiveDocsUrl", "http://archive.example/en" });
            var log = Path.Combine(kiosk.DataPath, "browser.log");
            var browser = Path.Combine(kiosk.DataPath, "browser.sh");
            File.WriteAllText(browser, $"#!/bin/sh\necho \"$@\" >> '{log}'\n");
            if (!System.OperatingSystem.IsWindows()) File.SetUnixFileMode(browser, (UnixFileMode)0b111_101_101);
            // Points ExternalWebView's private browserPath at that script.
            SetField(Object.FindObjectOfType<ExternalWebView>(true), "browserPath", browser);

            kiosk.Run($"click {Menu}/archiveButton");
            kiosk.WaitUntil(() => File.Exists(log));
            // In Russian the address comes from the local content server, followed by the language
            // and a cache path.
            Assert.StartsWith($"-url http://127.0.0.1:{kiosk.Port}/content/archive/ru.html -lang ru -cachePath ", File.ReadAllText(log));

            SwitchToEnglish(kiosk);
            kiosk.Run($"click {Menu}/archiveButton");
            // A second log line means the browser was started again, this time with the overriding
            // English address.
            kiosk.WaitUntil(() => File.ReadAllLines(log).Length == 2);
            Assert.StartsWith("-url http://archive.example/en -lang en ", File.ReadAllLines(log)[1]);
        }

        [Fact]
        public void InfoButtonOpensTheInfoPanelAndEscapeClosesItFirst()
        {
            using var kiosk = Boot();
            kiosk.Run($"click {Menu}/infoButton");
            Assert.Contains("infoScreen", kiosk.Show(Menu));

            kiosk.Run("key Escape");
            Assert.DoesNotContain("infoScreen", kiosk.Show(Menu));
            // Escape closed the panel instead of quitting the kiosk.
            Assert.False(HeadlessPlayer.HasQuit);
        }

        [Fact]
        public void EnglishSwitchesTextsContentAndRebuildsTheList()
        {
            using var kiosk = Boot();
            kiosk.Run($"click {Menu}/exhibitsButton");
            kiosk.WaitShown("\"Паровозы\"", "UIRoot");
            // The list is built once in Russian and then left, so the English check below shows a
            // rebuilt list.
            kiosk.Run("click UIRoot/TrainListScreen/backButton");
            kiosk.WaitShown("archiveButton", "UIRoot");

            SwitchToEnglish(kiosk);
            kiosk.Run($"click {Menu}/exhibitsButton");
            var list = kiosk.WaitShown("\"Steam locomotives\"", "UIRoot/TrainListScreen");
            Assert.Contains("nameText \"All\"", list);
            Assert.DoesNotContain("Паровозы", list);
            // English content is cached in its own cache_en folder.
            Assert.True(Directory.EnumerateFiles(Path.Combine(kiosk.DataPath, "cache_en")).Any());
        }

        [Fact]
        public void SettingsPanelListsEverySettingByCategoryTogglesTheDlcAndRunsTheCacheActions()
        {
            using var kiosk = Boot();
            // The shortcut toggles the settings panel; the short wait lets its rows build.
            kiosk.Run("key LeftControl+LeftShift+S", "wait 0.1");
            var rows = kiosk.Show(Rows);
            Assert.Equal(new[] { "Фотогалерея", "Интерфейс", "Сцена", "Кэш" },
                Regex.Matches(rows, "TMP_Text\\(Clone\\) \"(.*)\"").Select(m => m.Groups[1].Value));
            // Twelve setting rows in all, under the four category headings checked above.
            Assert.Equal(12, Regex.Matches(rows, "SettingItem\\(Clone\\)").Count);
            Assert.DoesNotContain("DownloadController", kiosk.Show(Menu));

            kiosk.Run($"click {DlcToggle}");
            Assert.Contains("DownloadController", kiosk.Show(Menu));
            kiosk.Run($"click {DlcToggle}");
            Assert.DoesNotContain("DownloadController", kiosk.Show(Menu));

            kiosk.Run($"click {Rows}/ActionSettingItem[0]/button");
            // The first action opens the data folder as a file URL.
            Assert.Contains("file://" + kiosk.DataPath, Application.OpenedUrls);

            kiosk.Run($"click {Rows}/ActionSettingItem[1]/button");
            kiosk.WaitShown("InfoPanel \"Обновление данных экспонатов\"", "Fader");
            kiosk.WaitShown("InfoPanel \"Загрузка текстур экспонатов: ", "Fader");
            var info = (TMPro.TMP_Text)typeof(Overlay).GetField("infoText", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The second action refreshes data, then textures, then bundles. It is finished when
            // the static Overlay text reads 3/3 and the text is hidden, with up to 60 allowed.
            kiosk.WaitUntil(() => info.text == "Загрузка бандлов: 3/3" && !info.gameObject.activeSelf, 60);
            foreach (var model in new[] { "steam_em", "diesel_te3", "steam_ov" })
                Assert.True(File.Exists(Path.Combine(kiosk.DataPath, "Bundles", model)));

            kiosk.Run("key LeftControl+LeftShift+S");
            Assert.DoesNotContain("settingsPanel", kiosk.Show(Menu));
        }

        [Fact]
        public void DlcDownloadsStaysInstalledDeletesAfterYesAndRunsItsProgram()
        {
            // Not a using declaration, because Boot(first) below restarts with this run's data
            // path and port after it is disposed.
            var first = Boot();
            var folder = Path.Combine(first.DataPath, "museum_guide");
            using (first)
            {
                // Opens settings, enables the DLC and closes settings again.
                first.Run("key LeftControl+LeftShift+S", "wait 0.1", $"click {DlcToggle}", "key LeftControl+LeftShift+S");
                first.Run($"click {Dlc}/downloadButton");
                Assert.DoesNotContain("installImage", first.WaitShown("settingsButton", Dlc));
                Assert.True(File.Exists(Path.Combine(folder, "run.sh")));
                // A finished install leaves the extracted run.sh and removes temp.zip.
                Assert.False(File.Exists(Path.Combine(folder, "temp.zip")));
            }

            // After the restart the DLC is still installed, so it offers settings instead of
            // download.
            using var kiosk = Boot(first);
            var dlc = kiosk.Show(Dlc);
            Assert.Contains("settingsButton", dlc);
            Assert.DoesNotContain("downloadButton", dlc);

            kiosk.Run($"click {Dlc}/settingsButton", $"click {Dlc}/settingsPanel/deleteButton");
            Assert.Contains("questionText \"Вы действительно хотите удалить\\nАудиогид?\"", kiosk.Show(Dlc + "/dialog"));
            // No closes the dialog and keeps the files.
            kiosk.Run($"click {Dlc}/dialog/noButton");
            Assert.DoesNotContain("dialog", kiosk.Show(Dlc));
            Assert.True(File.Exists(Path.Combine(folder, "run.sh")));

            kiosk.Run($"click {Dlc}/settingsPanel/deleteButton", $"click {Dlc}/dialog/yesButton");
            // Yes removes the whole folder and the controller offers a download again.
            Assert.False(Directory.Exists(folder));
            Assert.Contains("downloadButton", kiosk.Show(Dlc));
            Assert.DoesNotContain("settingsPanel", kiosk.Show(Dlc));

            kiosk.Run($"click {Dlc}/downloadButton");
            kiosk.WaitShown("settingsButton", Dlc);
            kiosk.Run($"click {Dlc}/settingsButton", $"click {Dlc}/settingsPanel/runButton");
            Assert.True(HeadlessPlayer.HasQuit);
            // Running the program quits the kiosk; the started file must appear within 10000 ms.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists(Path.Combine(folder, "started")), 10000));
        }
    }
}
