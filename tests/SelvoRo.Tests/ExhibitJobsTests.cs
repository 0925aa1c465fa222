/*
 * Drives the kiosk app end to end through a Kiosk object. Each test opens the exhibit list or a
 * card with the helpers at the bottom, sends text commands to Run (click, drag, key, type, wait)
 * and reads back the text that Show returns for a path in the UI tree. Cards, Texts and Pages pick
 * names, quoted values and loaded images out of that text with regular expressions, so the tests
 * depend on its layout. Some tests copy the server data and edit one exhibit's JSON to reach a
 * case the stock data lacks. Each Kiosk is disposed with using, and the settings test restores
 * what it changes in finally.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace SelvoRo.Tests
{
    /// <summary>S2 exhibit list, S3 search, S4 exhibit card, S5 3D view: through the start, against the content server.</summary>
    public class ExhibitJobsTests
    {
        /// <summary>
        /// Paths of the four screens; the tests append child names and [n] indexes to them.
        /// </summary>
        internal const string List = "UIRoot/TrainListScreen", Search = "UIRoot/TrainSearchScreen", Card = "UIRoot/TrainInfoScreen", View3D = "UIRoot/Train3DViewScreen";

        [Fact]
        public void TheListShowsCategoriesAndModelledExhibitsAndACategoryFiltersThem()
        {
            using var kiosk = OpenList();
            var list = "";
            // list is assigned inside the condition, so the dump that first showed all three 8x8
            // icons is the one checked below, with no second read.
            kiosk.WaitUntil(() => Regex.Matches(list = kiosk.Show(List), @"img \[image 8x8\]").Count == 3); // each icon downloaded
            // The first entry, "Все", is the unfiltered category; the CategoryView indexes below
            // count from it.
            Assert.Equal(new[] { "Все", "Паровозы", "Тепловозы", "Вагоны и дрезины" }, Texts(kiosk.Show($"{List}/categoriesContent"), "nameText"));
            // Cards returns names in dump order, so this also checks the order of the list.
            Assert.Equal(new[] { "Паровоз Эм-721-83", "Тепловоз ТЭ3-7640", "Паровоз Ов-324" }, Cards(list));
            Assert.Contains("typeText \"Тепловоз\"", list);

            // CategoryView[1] is "Паровозы", which keeps only the two steam locomotives; the wait
            // gives the list time to rebuild.
            kiosk.Run($"click {List}/categoriesContent/CategoryView[1]/toggle", "wait 0.5");
            Assert.Equal(new[] { "Паровоз Эм-721-83", "Паровоз Ов-324" }, Cards(kiosk.Show(List)));
            // CategoryView[3] is "Вагоны и дрезины", and none of the listed exhibits falls in it,
            // so no card is left.
            kiosk.Run($"click {List}/categoriesContent/CategoryView[3]/toggle", "wait 0.5");
            Assert.Empty(Cards(kiosk.Show(List)));

            kiosk.Run($"click {List}/backButton");
            // WaitShown waits until the given text appears under the path and returns that dump,
            // as the later asserts on its result rely on.
            kiosk.WaitShown("MainScreenDesktop", "UIRoot");
        }

        [Fact]
        public void EscapeWalksBackThroughTheScreenHistory()
        {
            using var kiosk = OpenList();
            kiosk.Run($"click {List}/searchButton");
            // The search screen is opened from the list, so the history is main menu, list,
            // search.
            kiosk.WaitShown("TrainSearchScreen", "UIRoot");
            kiosk.Run("key Escape");
            // Both halves are checked so the wait ends only once the search screen is gone and the
            // list is back, not while both are shown.
            kiosk.WaitUntil(() => kiosk.Show("UIRoot").Contains("TrainListScreen") && !kiosk.Show("UIRoot").Contains("TrainSearchScreen"));
            kiosk.Run("key Escape");
            // A second Escape pops the list too and lands on the main menu.
            kiosk.WaitUntil(() => kiosk.Show("UIRoot").Contains("MainScreenDesktop") && !kiosk.Show("UIRoot").Contains("TrainListScreen"));
        }

        [Fact]
        public void SearchMatchesNameOrTypeIgnoringCaseShowsTipsAndOpensTheCard()
        {
            using var kiosk = OpenList();
            kiosk.Run($"click {List}/searchButton");
            // With an empty field the prompt is shown and the clear button is not.
            Assert.Contains("\"Введите название экспоната\"", kiosk.WaitShown("TrainSearchScreen", "UIRoot"));
            Assert.DoesNotContain("clearFieldButton", kiosk.Show(Search));

            // Upper case "ПАРОВОЗ" still finds both "Паровоз" names, so matching ignores case.
            Assert.Equal(new[] { "Паровоз Эм-721-83", "Паровоз Ов-324" }, Typed(kiosk, "ПАРОВОЗ"));
            // "Пассажирский" is not in "Вагон-салон № 1", so this hit comes from the exhibit's
            // type; it also shows that search covers exhibits the list did not show.
            Assert.Equal(new[] { "Вагон-салон № 1" }, Typed(kiosk, "Пассажирский"));
            // "САЛОН" matches the same car through its name.
            Assert.Equal(new[] { "Вагон-салон № 1" }, Typed(kiosk, "САЛОН"));
            Assert.Empty(Typed(kiosk, "xyz"));
            // A query with no hits shows this message instead of the prompt.
            Assert.Contains("\"По вашему запросу ничего не найдено\"", kiosk.Show(Search));

            // Clearing empties the input, brings the prompt back and removes every result.
            kiosk.Run($"click {Search}/clearFieldButton", "wait 0.1");
            var search = kiosk.Show(Search);
            Assert.Contains("[input \"\"]", search);
            Assert.Contains("\"Введите название экспоната\"", search);
            Assert.Empty(Cards(search));

            // Lower case "тэ3" leaves one result, so the click below needs no [n] index.
            Typed(kiosk, "тэ3");
            kiosk.Run($"click {Search}/exhibitsContent/TrainInfoItemButton");
            Assert.Contains("titleText \"Тепловоз ТЭ3-7640\"", kiosk.WaitShown("TrainInfoScreen", "UIRoot"));
            // Back from a card opened by search returns to search, and back from search to the
            // list.
            kiosk.Run($"click {Card}/backButton");
            kiosk.WaitShown("TrainSearchScreen", "UIRoot");
            kiosk.Run($"click {Search}/backButton");
            kiosk.WaitShown("TrainListScreen", "UIRoot");
        }

        [Fact]
        public void TheCardShowsItsExhibitWithCarouselPanelsAndFullPhotoAndEscapeClosesPanelsFirst()
        {
            // Card 0 of the unfiltered list is "Паровоз Эм-721-83", which has model, blueprints,
            // history and extended characteristics, hence RightPanelFull.
            using var kiosk = OpenCard(0);
            var card = kiosk.Show(Card);
            Assert.Contains("subtitleText \"Паровоз\"", card);
            Assert.Contains("descriptionText \"Грузовой паровоз серии Э.\"", card);
            Assert.Contains("RightPanelFull", card);
            // Four pages: the current one and its neighbour loaded, the far ones not.
            kiosk.WaitUntil(() => Pages(kiosk)[1]);
            Assert.Equal(new[] { true, true, false, false }, Pages(kiosk));
            // The numbers count up to their values.
            Assert.InRange(int.Parse(Texts(kiosk.Show($"{Card}/RightPanelFull"), "text")[0]), 1, 64);
            kiosk.Run("wait 2");
            // Texts keeps dump order, so titles and values interleave; speed comes first although
            // this exhibit's main_specification lists weight first.
            Assert.Equal(new[] { "Конструкционная скорость, км/ч", "65", "Вес в рабочем состоянии, т", "102" },
                Texts(kiosk.Show($"{Card}/RightPanelFull"), "title", "text"));

            // Three drags of 400 pixels to the left move from page 0 to page 3, the last; each
            // wait lets the carousel settle before the next drag.
            kiosk.Run($"drag {Card}/photoCarousel -400 0", "wait 1", $"drag {Card}/photoCarousel -400 0", "wait 1", $"drag {Card}/photoCarousel -400 0", "wait 1");
            kiosk.WaitUntil(() => Pages(kiosk)[3]);
            // On the last page the first page's image is no longer loaded, while pages 1 to 3 are.
            Assert.Equal(new[] { false, true, true, true }, Pages(kiosk));
            kiosk.Run($"click {Card}/photoCarousel/zoomInButton", "wait 1");
            // When zoomed in, zoomOut is an active button; after zooming out it shows as "button
            // off".
            Assert.Contains("zoomOutButton [button]", kiosk.Show($"{Card}/photoCarousel"));
            kiosk.Run($"click {Card}/photoCarousel/zoomOutButton", "wait 1");
            Assert.Contains("zoomOutButton [button off]", kiosk.Show($"{Card}/photoCarousel"));

            kiosk.Run($"click {Card}/showDescriptionButton");
            Assert.Contains("\"Паровозы серии Э строили с 1912 года; модификация Эм — самая массовая.\"", kiosk.Show($"{Card}/descriptionPanel"));
            // Escape closes the open panel but leaves the card, as the test name says panels close
            // first.
            kiosk.Run("key Escape", "wait 1");
            Assert.DoesNotContain("descriptionPanel", kiosk.Show(Card));
            kiosk.Run($"click {Card}/showHistoricalInfoButtons");
            // The history panel is checked once its 16x9 picture has loaded.
            var history = kiosk.WaitShown("image 16x9", $"{Card}/historicalInfoPanel");
            Assert.Contains("\"Эм-721-83 водил грузовые поезда на равнинных линиях до 1970-х годов.\"", history);
            kiosk.Run($"click {Card}/historicalInfoPanel/closeButton", "wait 1", $"click {Card}/blueprintsGalleryButtons");
            // This exhibit has two blueprint items.
            Assert.Equal(2, Regex.Matches(kiosk.WaitShown("image", $"{Card}/blueprintsPanel"), "ScrollItemWithImage").Count);
            // The wait lets the characteristics panel finish opening before its text is read.
            kiosk.Run("key Escape", "wait 1", $"click {Card}/showCharacteristicsButtons", "wait 2");
            Assert.Contains("\"Осевая формула\"", kiosk.Show($"{Card}/extendedCharacteristicsPanel"));
            kiosk.Run("key Escape", "wait 1");

            // A click on the carousel shows the photo full: carouselItems replaces menuItems and
            // the page buttons appear.
            kiosk.Run($"click {Card}/photoCarousel", "wait 1");
            card = kiosk.Show(Card);
            Assert.Contains("carouselItems", card);
            Assert.DoesNotContain("menuItems", card);
            Assert.Contains("nextButtonTransform", card);
            // Only the shown page's dot is on, whichever way the page changes (it is the last page here).
            kiosk.Run($"click {Card}/photoTransform/prevButtonTransform", "wait 1", $"click {Card}/photoTransform/prevButtonTransform", "wait 1",
                $"click {Card}/photoTransform/nextButtonTransform", "wait 1");
            // From the last page, index 3: prev gives 2, prev gives 1, next gives 2, so only the
            // third dot is on.
            Assert.Equal(new[] { "off", "off", "on", "off" },
                Regex.Matches(kiosk.Show($"{Card}/photoCarousel/Pagination"), @"PageCircle\(Clone\) \[(on|off)\]").Select(m => m.Groups[1].Value));
            // The next exhibit keeps the page buttons on the photo while it is shown full.
            kiosk.Run($"click {Card}/ChangeExhibitButtons/nextButton");
            Assert.Contains("nextButtonTransform", kiosk.Show($"{Card}/photoTransform"));
            // Escape first leaves the full photo and restores the menu, not the card.
            kiosk.Run("key Escape", "wait 1");
            card = kiosk.Show(Card);
            Assert.Contains("menuItems", card);
            Assert.DoesNotContain("carouselItems", card);
            // Back within the fade-out still leaves the menu.
            kiosk.Run($"click {Card}/photoCarousel", "key Escape", "wait 1");
            Assert.Contains("menuItems", kiosk.Show(Card));

            // With no panel or full photo open, Escape closes the card and returns to the list.
            kiosk.Run("key Escape");
            kiosk.WaitUntil(() => !kiosk.Show("UIRoot").Contains("TrainInfoScreen") && kiosk.Show("UIRoot").Contains("TrainListScreen"));
        }

        [Fact]
        public void TheRightPanelFitsEachExhibitsContentAndNextWrapsAround()
        {
            // The trolley comes with no photo list and no scan landmark.
            var data = Kiosk.CopyServerData();
            // Exhibit 105 is the trolley.
            var trolley = Path.Combine(data, "api", "ru", "exhibit", "105.json");
            // Replace must find this exact serialized photo array in the stock file, or the edit
            // does nothing.
            File.WriteAllText(trolley, File.ReadAllText(trolley).Replace("\"photo\":[{\"id\":1051,\"photo\":\"/img/105/p1.png\",\"photo2000\":\"/img/105/p1_2000.png\",\"description\":null}]", "\"photo\":null"));
            // The kiosk starts on the edited copy of the server data.
            using var kiosk = OpenCard(0, data);
            // Card 0 of the unfiltered list walked with next: all five exhibits, including the two
            // the list did not show, then back to the first.
            var expected = new[]
            {
                ("Паровоз Эм-721-83", "RightPanelFull"),       // model, blueprints, history, extended
                ("Тепловоз ТЭ3-7640", "RightPanelNoBlueprints"), // model, history, extended
                ("Вагон-салон № 1", "RightPanelNoModel"),       // blueprints, history, extended
                ("Паровоз Ов-324", "RightPanelButtonsOnly"),   // model, blueprints
                ("Дрезина ручная", "RightPanelHistoricalInfo"), // history
                ("Паровоз Эм-721-83", "RightPanelFull"),
            };
            foreach (var (title, panel) in expected)
            {
                var card = kiosk.Show(Card);
                Assert.Contains($"titleText \"{title}\"", card);
                // The regex takes only lines indented by exactly two spaces, the card's direct
                // children, and RightPanelContainer is dropped, so exactly one panel variant may
                // be active.
                Assert.Equal(new[] { panel }, Regex.Matches(card, @"^  (RightPanel\w+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).Where(n => n != "RightPanelContainer"));
                kiosk.Run($"click {Card}/ChangeExhibitButtons/nextButton");
            }
        }

        [Fact]
        public void NextAndPreviousWrapInsideTheChosenCategory()
        {
            using var kiosk = OpenList();
            // In "Паровозы" the list holds Эм-721-83 then Ов-324, so button [1] opens Ов-324.
            kiosk.Run($"click {List}/categoriesContent/CategoryView[1]/toggle", "wait 0.5", $"click {List}/exhibitsScrollRect/Content/TrainInfoItemButton[1]", "wait 1");
            Assert.Contains("titleText \"Паровоз Ов-324\"", kiosk.Show(Card));
            // Next from the last exhibit of the category wraps to its first, Эм-721-83, and not to
            // the diesel that follows in the full list.
            kiosk.Run($"click {Card}/ChangeExhibitButtons/nextButton");
            Assert.Contains("titleText \"Паровоз Эм-721-83\"", kiosk.Show(Card));
            // Two steps back from Эм-721-83: Ов-324, then wrap round to Эм-721-83 again.
            kiosk.Run($"click {Card}/ChangeExhibitButtons/prevButton", $"click {Card}/ChangeExhibitButtons/prevButton");
            Assert.Contains("titleText \"Паровоз Эм-721-83\"", kiosk.Show(Card));
        }

        [Fact]
        public void TheCardTakesTheFirstTwoMainCharacteristicsSpeedFirstAndTheGridPacksTwentyRows()
        {
            var data = Kiosk.CopyServerData();
            // Exhibit 101 is Эм-721-83, card 0.
            var file = Path.Combine(data, "api", "ru", "exhibit", "101.json");
            // Each segment is an escaped newline, a name and a value, e.g. "\nПараметр 1\n1" for i
            // = 1; Substring(2) drops the leading two-character escape, giving 20 rows.
            var rows = string.Concat(Enumerable.Range(1, 20).Select(i => $"\\nПараметр {i}\\n{i}")).Substring(2);
            File.WriteAllText(file, File.ReadAllText(file)
                .Replace("\"main_specification\":\"Вес в рабочем состоянии, т\\n102\\nКонструкционная скорость, км/ч\\n65\"",
                    "\"main_specification\":\"Длина, мм\\n18790\\nВес, т\\n102\\nСкорость, км/ч\\n65\"")
                .Replace("\"extended_specification\":\"Годы выпуска\\n1931–1957\\nОсевая формула\\n0-5-0\\nДлина, мм\\n18790\\nМощность, л.с.\\n1500\"",
                    $"\"extended_specification\":\"{rows}\""));
            using var kiosk = OpenCard(0, data);
            kiosk.Run("wait 2");
            // Of the three main rows only length and weight, the first two, are shown, and weight
            // comes first; speed, third, is left out.
            Assert.Equal(new[] { "Вес, т", "Длина, мм" }, Texts(kiosk.Show($"{Card}/RightPanelFull"), "title"));

            kiosk.Run($"click {Card}/showCharacteristicsButtons");
            // With 20 rows the grid packs its cells with no vertical spacing.
            Assert.Equal(new Vector2(40, 0), GridSpacing());
            // Next opens Тепловоз ТЭ3-7640 with its stock rows, whose grid keeps a vertical
            // spacing of 60.
            kiosk.Run("key Escape", "wait 1", $"click {Card}/ChangeExhibitButtons/nextButton", $"click {Card}/showCharacteristicsButtons");
            Assert.Equal(new Vector2(40, 60), GridSpacing());
        }

        [Fact]
        public void ASecondStartReadsTheIconFromTheDiskCache()
        {
            var data = Kiosk.CopyServerData();
            // The first start reads from the copied data so its icon can be deleted below.
            var first = OpenList(new Kiosk(serverData: data));
            using (first)
            {
                var index = Path.Combine(first.DataPath, "cache_ru", "cache.json");
                // Waits until the cache index under the data path records the icon, and only then
                // disposes the first kiosk.
                first.WaitUntil(() => File.Exists(index) && File.ReadAllText(index).Contains("/img/101/icon.png"));
            }
            // With the icon gone from the server copy, only the disk cache can still supply it.
            File.Delete(Path.Combine(data, "content", "img", "101", "icon.png"));

            // The second kiosk is built from the first so that it starts on the same data and its
            // cache.
            using var second = OpenList(new Kiosk(first));
            second.WaitShown("img [image 8x8]", $"{List}/exhibitsScrollRect/Content/TrainInfoItemButton[0]");
        }

        [Fact]
        public void The3DViewShowsTheModelTurnsItAndSwitchesExhibits()
        {
            using var kiosk = new Kiosk();
            kiosk.WaitForMenu();
            kiosk.Run("click UIRoot/MainScreenDesktop/expo3DButton");
            // Nothing chosen yet: the fallback exhibit 104, its model from the bucket, kept on disk.
            Assert.Contains("AssetLoadingPanel", kiosk.WaitShown("Title \"Паровоз Ов-324\"", View3D));
            // The model of exhibit 104 is steam_ov, instantiated under SceneTrain3D.
            var view = kiosk.WaitShown("steam_ov", "SceneTrain3D");
            kiosk.WaitUntil(() => !kiosk.Show(View3D).Contains("AssetLoadingPanel"));
            // The downloaded bundle is kept under the data path's Bundles folder.
            Assert.True(File.Exists(Path.Combine(kiosk.DataPath, "Bundles", "steam_ov")));
            Assert.Equal(new[] { "Скорость, км/ч", "Вес, т" }, Texts(kiosk.Show($"{View3D}/characteristicsContainer"), "title"));

            // The test reads the scene object itself to measure how far it turns.
            var scene = HeadlessPlayer.SceneRoots.First(r => r.name == "SceneTrain3D(Clone)").transform;
            var turned = scene.eulerAngles.y;
            kiosk.Run("wait 1");
            // Left alone, the model turns on its own by about 4 degrees in one second.
            Assert.InRange(scene.eulerAngles.y - turned, 3f, 5f);
            turned = scene.eulerAngles.y;
            kiosk.Run($"drag {View3D}/inputRect -100 0");
            // A 100-pixel drag to the left adds about 50 degrees, roughly half a degree per pixel.
            Assert.InRange(scene.eulerAngles.y - turned, 45f, 55f);

            // pos2 order: 104, 101, then 102 (no position), wrapping round.
            kiosk.Run($"click {View3D}/nextButton");
            kiosk.WaitShown("steam_em", "SceneTrain3D");
            Assert.Contains("titleText \"Паровоз Эм-721-83\"", kiosk.Show($"{View3D}/topSlider"));
            // From 101, prev gives 104 and another prev wraps to 102, whose model is diesel_te3.
            kiosk.Run("wait 2", $"click {View3D}/prevButton", "wait 1", $"click {View3D}/prevButton");
            kiosk.WaitShown("diesel_te3", "SceneTrain3D");
            kiosk.WaitUntil(() => !kiosk.Show(View3D).Contains("AssetLoadingPanel"));
            // The numbers count up to this exhibit's values, though 104's count-up was still running.
            kiosk.Run("wait 2");
            Assert.Equal(new[] { "100", "254" }, Texts(kiosk.Show($"{View3D}/characteristicsContainer"), "text"));
            kiosk.Run($"click {View3D}/listButton");
            // The 3D list holds the three exhibits of the pos2 order.
            Assert.Equal(3, Cards(kiosk.Show($"{View3D}/exp3DList")).Length);
            kiosk.Run($"click {View3D}/exp3DList/content/TrainInfoItemButton[0]");
            // The two dumps are joined so one Contains finds the title in the 3D screen once the
            // model is shown.
            Assert.Contains("Title \"Паровоз Эм-721-83\"", kiosk.WaitShown("steam_em", "SceneTrain3D") + kiosk.Show(View3D));
            kiosk.WaitUntil(() => !kiosk.Show(View3D).Contains("AssetLoadingPanel"));

            // The toggle hides the controls and a second click brings them back.
            kiosk.Run($"click {View3D}/toggleUIButton");
            Assert.DoesNotContain("nextButton", kiosk.Show(View3D));
            kiosk.Run($"click {View3D}/toggleUIButton");
            Assert.Contains("nextButton", kiosk.Show(View3D));

            // Dragging the top slider 600 pixels down opens the card of the current exhibit in
            // place of the 3D view.
            kiosk.Run($"drag {View3D}/topSlider 0 -600");
            Assert.Contains("titleText \"Паровоз Эм-721-83\"", kiosk.WaitShown("TrainInfoScreen", "UIRoot"));
            Assert.DoesNotContain("Train3DViewScreen", kiosk.Show("UIRoot"));
            // Escape returns to the 3D view, which loads its model again before the back button is
            // used.
            kiosk.Run("key Escape");
            kiosk.WaitShown("Train3DViewScreen", "UIRoot");
            kiosk.WaitUntil(() => !kiosk.Show(View3D).Contains("AssetLoadingPanel"));
            kiosk.Run($"click {View3D}/backButton");
            kiosk.WaitShown("MainScreenDesktop", "UIRoot");
        }

        [Fact]
        public void FromTheCardThe3DViewOpensItsExhibitAndHonoursTheSettings()
        {
            // These settings live outside the kiosk, so the finally block below restores both to
            // true for the other tests.
            var settings = Settings.Items.OfType<ValuableSettingAttributes>();
            // Card 1 is Тепловоз ТЭ3-7640, whose model is diesel_te3.
            using var kiosk = OpenCard(1);
            try
            {
                settings.First(s => s.Name == "show3DSlider").SetValue(false);
                settings.First(s => s.Name == "show3DCharacteristics").SetValue(false);
                kiosk.Run($"click {Card}/view3DButtons");
                kiosk.WaitShown("diesel_te3", "SceneTrain3D");
                var view = kiosk.Show(View3D);
                Assert.DoesNotContain("topSlider", view);
                Assert.DoesNotContain("characteristicsContainer", view);
                // Opened from the card, the view has a close button instead of the back button.
                Assert.DoesNotContain("backButton", view);

                kiosk.Run($"click {View3D}/closeButton");
                // Closing the view returns to the card it came from.
                kiosk.WaitUntil(() => kiosk.Show("UIRoot").Contains("TrainInfoScreen") && !kiosk.Show("UIRoot").Contains("Train3DViewScreen"));
            }
            finally
            {
                settings.First(s => s.Name == "show3DSlider").SetValue(true);
                settings.First(s => s.Name == "show3DCharacteristics").SetValue(true);
            }
        }

        private static Kiosk OpenList(Kiosk kiosk = null)
        {
            // With no kiosk given, a new one on the default server data is started.
            kiosk ??= new Kiosk();
            kiosk.WaitForMenu();
            kiosk.Run("click UIRoot/MainScreenDesktop/exhibitsButton");
            // Waits for at least one card, so the list has been filled.
            kiosk.WaitUntil(() => Cards(kiosk.Show("UIRoot")).Length > 0);
            return kiosk;
        }

        /// <summary>The card of the n-th exhibit of the list.</summary>
        internal static Kiosk OpenCard(int n, string serverData = null)
        {
            // A null serverData starts on the default data.
            var kiosk = OpenList(new Kiosk(serverData: serverData));
            kiosk.Run($"click {List}/exhibitsScrollRect/Content/TrainInfoItemButton[{n}]");
            // The wait lets the card screen open before the check below.
            kiosk.Run("wait 1");
            Assert.Contains("TrainInfoScreen", kiosk.Show("UIRoot"));
            return kiosk;
        }

        private static string[] Typed(Kiosk kiosk, string text)
        {
            // The short wait lets the result list update before it is read.
            kiosk.Run($"type {Search}/searchInputField {text}", "wait 0.1");
            return Cards(kiosk.Show(Search));
        }

        /// <summary>
        /// Only a button line followed directly by its nameText line counts; names are returned in
        /// dump order.
        /// </summary>
        private static string[] Cards(string shown) => Regex.Matches(shown, @"TrainInfoItemButton\(Clone\) \[button\]\n\s*nameText ""([^""]*)""").Select(m => m.Groups[1].Value).ToArray();

        private static string[] Texts(string shown, params string[] names) =>
            Regex.Matches(shown, $@"^\s*(?:{string.Join("|", names)}) ""([^""]*)""$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>For each page of the card's carousel: whether its image is loaded.</summary>
        private static bool[] Pages(Kiosk kiosk) =>
            kiosk.Show($"{Card}/photoCarousel/Content").Split("ScrollItemWithImage").Skip(1).Select(p => p.Contains("[image ")).ToArray();

        /// <summary>
        /// Takes the first active GridLayoutGroup found, so the characteristics grid must be the
        /// only active one when it is called.
        /// </summary>
        private static Vector2 GridSpacing() => Object.FindObjectsOfType<UnityEngine.UI.GridLayoutGroup>()
            .First(g => g.gameObject.activeInHierarchy).spacing;
    }
}
