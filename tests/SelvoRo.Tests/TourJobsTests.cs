/*
 * Drives the panorama tour through the start: arrows and POIs with their info panel, minimap
 * jumps, resizing and dragging, camera turning and zoom, and routing on the enlarged map.
 * TourRulesTests imports the shared helpers here statically. Container resolves services from the
 * SceneContext of the scene root named Main, Private reads a non-public instance field by
 * reflection, and OpenTour takes a kiosk from the menu into the tour. State is checked through
 * Show output, resolved services and private fields.
 */
using System;
using System.Linq;
using System.Reflection;
using SelvoRo.LocationTest;
using SelvoRo.UI;
using SelvoRo.UI.Desktop;
using SelvoRo.VR;
using Src.UI.Screens.Desktop;
using UnityEngine;
using Xunit;
using Zenject;

namespace SelvoRo.Tests
{
    /// <summary>S6 panorama tour, S12 Escape on the tour, S14 map and route: through the start, against the content server.</summary>
    public class TourJobsTests
    {
        /// <summary>
        /// Scene paths of the arrow root, the POI root and the info panel, used in Run and Show
        /// commands.
        /// </summary>
        internal const string Arrows = "VRCameraController/arrowBase", Pois = "VRCameraController/poiBase", Panel = "UIRoot/OutOfMuseumScreen/infoPanel";

        /// <summary>
        /// First throws if no scene root is named Main, so Container is used only once the scene
        /// has loaded.
        /// </summary>
        internal static DiContainer Container => HeadlessPlayer.SceneRoots.First(r => r.name == "Main").GetComponent<SceneContext>().Container;

        /// <summary>
        /// Looks the field up on the runtime type, so a private field declared in a base class is
        /// not found.
        /// </summary>
        internal static T Private<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        internal static Kiosk OpenTour(Kiosk kiosk)
        {
            kiosk.WaitForMenu();
            kiosk.Run("click UIRoot/MainScreenDesktop/museum360Button");
            // The arrow to p2 appearing means the first panorama is loaded and the tour can take
            // input.
            kiosk.WaitShown("NavigationPoint p2", Arrows);
            return kiosk;
        }

        // A POI ignores taps while its name is typed in; a user taps again.
        private static void ClickUntil(Kiosk kiosk, string path, Func<bool> done)
        {
            // At most 50 clicks 0.1 s apart, stopping as soon as done holds.
            for (var i = 0; i < 50 && !done(); i++) kiosk.Run("click " + path, "wait 0.1");
            // Fails if the condition still does not hold after every try.
            Assert.True(done());
        }

        [Fact]
        public void ArrowsJumpAndThePanoramasPoisOpenTheirPanelThenEscapeQuits()
        {
            using var kiosk = OpenTour(new Kiosk());
            var tour = Container.Resolve<VRTourManager>();
            var material = Private<Renderer>(HeadlessPlayer.SceneRoots.First(r => r.name == "FlipSphere(Clone)").GetComponent<FlipSphere>(), "vrSphera").sharedMaterial;
            // The ?. makes a missing texture compare as null, so the wait simply goes on.
            kiosk.WaitUntil(() => material.GetTexture("firstPanoramaTexture")?.width == 80); // 8K after the 2K one
            Assert.Equal("p1", tour.CurrentPanorama.PanoramaId);
            // Directly after opening, p1 shows no POI; the round trip to p2 and back is what
            // brings the main POI up.
            Assert.DoesNotContain("InfoPoint", kiosk.Show(Pois));

            kiosk.Run("tap " + Arrows + "/NavigationPoint p2");
            kiosk.WaitShown("NavigationPoint p3", Arrows);
            kiosk.Run("tap " + Arrows + "/NavigationPoint p1");
            var pois = kiosk.WaitShown("InfoPointObjectMain", Pois);
            // Only the main POI is shown at first; its child POIs appear after its circle button
            // is clicked.
            Assert.DoesNotContain("Тендер", pois);

            kiosk.Run("click " + Pois + "/InfoPointObjectMain/circleBtn");
            kiosk.WaitShown("Тендер", Pois);
            // The first child is the photo POI; its panel carries the cabin name and the photo
            // caption.
            ClickUntil(kiosk, Pois + "/InfoPointObject[0]/circleBtn", () => kiosk.Show("UIRoot").Contains("infoPanel"));
            var panel = kiosk.Show(Panel);
            Assert.Contains("nameText \"Кабина машиниста\"", panel);
            Assert.Contains("descriptionText \"Пульт управления\"", panel);
            // While the info panel is open, the main POI is hidden; closing the panel brings it
            // back.
            Assert.DoesNotContain("InfoPointObjectMain", kiosk.Show(Pois));

            var infoPanel = Private<POIInfoPanel>(Find<OutOfMuseumScreen>(), "infoPanel");
            // Close is clicked only once the panel reports itself opened.
            kiosk.WaitUntil(() => infoPanel.IsOpened);
            kiosk.Run("click " + Panel + "/closeButton");
            kiosk.WaitShown("InfoPointObjectMain", Pois);
            // The panel must be fully gone before the next POI is clicked, or the check below
            // would read the old panel.
            kiosk.WaitUntil(() => !kiosk.Show("UIRoot").Contains("infoPanel"));

            ClickUntil(kiosk, Pois + "/InfoPointObject[1]/circleBtn", () => kiosk.Show("UIRoot").Contains("infoPanel"));
            panel = kiosk.Show(Panel);
            Assert.Contains("nameText \"Тендер\"", panel);
            Assert.Contains("Тендер вмещал 23 т угля", panel);
            Assert.DoesNotContain("Пульт управления", panel); // no photo caption left from the photo POI

            // Escape on the tour quits, just as it does on the menu.
            kiosk.Run("key Escape");
            Assert.True(HeadlessPlayer.HasQuit);
        }

        [Fact]
        public void TheMinimapJumpsResizesAndDragsWithinBoundsTheViewTurnsAndZoomsAndTheNextVisitStartsAtTheFirstPanorama()
        {
            using var kiosk = OpenTour(new Kiosk());
            var tour = Container.Resolve<VRTourManager>();
            var map = Container.Resolve<MapCamera>().uiCameraTransform;
            const string screen = "UIRoot/OutOfMuseumScreen", points = screen + "/locationPointsHolder";
            var holder = kiosk.Show(points);
            // Three location points, and two lines for the p1 to p2 and p2 to p3 links.
            Assert.Equal(3, holder.Split('\n').Count(l => l.Contains("LocationPoint")));
            Assert.Equal(2, holder.Split('\n').Count(l => l.Contains("linePrefab"))); // p1-p2 and p2-p3, each linked from both ends
            Assert.Contains("MapUser", holder);

            kiosk.Run("click " + points + "/LocationPointWithoutExhibit[1]/button");
            // isBusy going false marks the end of the jump to p3.
            kiosk.WaitUntil(() => tour.CurrentPanorama.PanoramaId == "p3" && !tour.isBusy);

            var miniMap = (RectTransform)Private<RectTransform>(Find<OutOfMuseumScreen>(), "miniMap");
            // The waits before and after the click let the resize animation settle before sizes
            // are read.
            kiosk.Run("wait 1", "click " + screen + "/mapSizeButton", "wait 1");
            Assert.Equal(724, miniMap.sizeDelta.x);
            Assert.Equal(85, map.position.y, 2);
            kiosk.Run("click " + screen + "/mapSizeButton", "wait 1");
            // A second click returns the map to its smaller size and camera height.
            Assert.Equal(424, miniMap.sizeDelta.x);
            Assert.Equal(45, map.position.y, 2);

            var x = map.position.x;
            kiosk.Run("drag " + screen + "/mask 100 0");
            Assert.True(map.position.x < x - 2); // the map follows the pointer
            // Forty drags of 200 go far past the edge, so the position ends at its clamp of -161.
            for (var i = 0; i < 40; i++) kiosk.Run("drag " + screen + "/mask 200 0");
            Assert.Equal(-161, map.position.x, 2);

            var camera = Container.Resolve<VRCameraController>().VRCamera;
            var yaw = camera.transform.eulerAngles.y;
            kiosk.Run("drag FlipSphere/vrSphera 200 0");
            // A 200-pixel drag turns the yaw by 20 degrees, 0.1 degree per pixel; Repeat wraps a
            // start of 10 to 350.
            Assert.Equal(Mathf.Repeat(yaw - 20, 360), camera.transform.eulerAngles.y, 1);
            var fov = camera.fieldOfView;
            kiosk.Run("scroll 6");
            // Each scroll step narrows the field of view by 5/60 degree, so 6 steps take off 0.5.
            Assert.Equal(fov - 6 * 5 / 60f, camera.fieldOfView, 3);

            kiosk.Run("click " + screen + "/backButton");
            kiosk.WaitShown("MainScreenDesktop", "UIRoot");
            kiosk.WaitUntil(() => tour.CurrentPanorama == null); // reset once the fade has gone, before the menu takes a click
            Assert.DoesNotContain("NavigationPoint", kiosk.Show());
            kiosk.Run("click UIRoot/MainScreenDesktop/museum360Button");
            kiosk.WaitUntil(() => kiosk.Show("UIRoot").Contains("OutOfMuseumScreen") && !tour.isBusy);
            // The new visit starts at p1, not at p3 where the last one ended.
            Assert.Equal("p1", tour.CurrentPanorama.PanoramaId);
            // Only p1's arrows are shown, so no arrow left from p3 remains.
            Assert.DoesNotContain("NavigationPoint p3", kiosk.WaitShown("NavigationPoint p2", Arrows));

            // The exhibit point jumps to its panorama, and the main POI's label opens the exhibit
            // screen with its title.
            kiosk.Run("click " + points + "/LocationPointWithExhibit/button");
            kiosk.WaitShown("labelBtn", Pois);
            kiosk.Run("click " + Pois + "/InfoPointObjectMain/labelBtn");
            kiosk.WaitShown("titleText \"Паровоз Эм-721-83\"", "UIRoot");
        }

        /// <summary>
        /// Returns the first component of type T under UIRoot.
        /// </summary>
        private static T Find<T>() where T : Component => HeadlessPlayer.SceneRoots.First(r => r.name == "UIRoot").GetComponentInChildren<T>();

        [Fact]
        public void AGroundTapOnTheEnlargedMapRoutesToTheNearestVertexAndArrivalClearsIt()
        {
            using var kiosk = new Kiosk();
            kiosk.WaitForMenu();
            // Goes to the 360 screen through ScreensService instead of a menu button; the returned
            // value is discarded.
            _ = Container.Resolve<ScreensService>().GoTo<Screen360Desktop>();
            kiosk.WaitUntil(() => HeadlessPlayer.SceneRoots.Any(r => r.name == "SelvoRo(Clone)" && r.activeSelf)); // Map-SelvoRo
            var app = Container.Resolve<AppMapController>();
            // The route is drawn in the line renderer held in PathView's private edgePrefab field.
            var line = Private<LineRenderer>(app.PathView, "edgePrefab");

            // The point count before any route, compared after a tap on the small map.
            var blank = line.positionCount;
            kiosk.Run("tap GroundPlaneView", "wait 0.5");
            Assert.Equal(blank, line.positionCount); // the small minimap takes no taps

            // The map is enlarged first, and a second of waiting passes before the tap that should
            // route.
            kiosk.Run("click UIRoot/Screen360Desktop/miniMapButton", "wait 1", "tap GroundPlaneView");
            // from the user (origin, vertex 0) over 1 to vertex 3 (12,14), nearest to the tap at (10,10); 4 points smoothed 7 times
            Assert.Equal(4 << 7, line.positionCount);
            // The path end lies near vertex 3, raised to a height of 2.
            Assert.True(Vector3.Distance(new Vector3(12, 2, 14), app.PathView.PathEnd) < 2);
            // The last line point lies at the user, so the points run from the target back to the
            // user.
            Assert.True(Vector3.Distance(new Vector3(0, -0.5f, 0), line.GetPosition(line.positionCount - 1)) < 2);

            var arrived = false;
            app.PathView.OnPathEndReached.AddListener(() => arrived = true);
            // The marker is about 1.4 from vertex 3 at (12,14), inside the reach checked in
            // TourRulesTests.
            app.UserMarker.transform.position = new Vector3(11, 0, 13); // the visitor walks there
            // The next tap recomputes the route, finds the user at the end, fires the listener and
            // clears the line.
            kiosk.Run("tap GroundPlaneView");
            Assert.True(arrived);
            Assert.Equal(0, line.positionCount);
        }
    }
}
