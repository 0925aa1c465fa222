/*
 * Checks the rules under the tour and the route, using the helpers imported from TourJobsTests.
 * The first test edits a copy of the server data: it adds a video POI and gives panoramas exhibit
 * 102, which has no POIs. It then checks POI order, north-angle turning and that jumps still work.
 * The texture test builds its own sphere through the factory. The arrival test resets
 * HeadlessPlayer and builds PathView by hand on a two-vertex graph.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelvoRo.LocationTest;
using SelvoRo.VR;
using UnityEngine;
using Xunit;
using Zenject;
using static SelvoRo.Tests.TourJobsTests;

namespace SelvoRo.Tests
{
    /// <summary>The rules the tour and the route rest on: POI placement, north angle, panorama textures, arrival.</summary>
    public class TourRulesTests
    {
        [Fact]
        public void PoisAfterAnUnsupportedOneArePlacedAnExhibitWithoutPoisBlocksNoJumpAndArrowsAndPoisTurnByTheNorthAngle()
        {
            var data = Kiosk.CopyServerData();
            var exhibit = Path.Combine(data, "api", "ru", "exhibit", "101.json");
            // The video POI is spliced in before the object with id 3; Replace changes nothing if
            // that exact text is missing.
            File.WriteAllText(exhibit, File.ReadAllText(exhibit).Replace("{\"id\":3,", // a video POI (type 5) before the tender
                "{\"id\":9,\"exhibit_id\":101,\"short_name\":\"Видео\",\"type\":5,\"x360\":1,\"y360\":0,\"z360\":5,\"photo\":[]},{\"id\":3,"));
            var panoramas = Path.Combine(data, "api", "ru", "panorama.json");
            // Replace changes every occurrence, so each panorama with an empty button list gets
            // exhibit 102.
            File.WriteAllText(panoramas, File.ReadAllText(panoramas).Replace("\"exhibits_buttons\":[],", "\"exhibits_buttons\":[102],")); // 102 has no POIs

            using var kiosk = OpenTour(new Kiosk(serverData: data));
            var tour = Container.Resolve<VRTourManager>();
            kiosk.Run("click UIRoot/OutOfMuseumScreen/locationPointsHolder/LocationPointWithExhibit/button");
            kiosk.WaitUntil(() => tour.VrPois.Count > 0 && !tour.isBusy);
            // The video POI (type 5) is dropped while the photo and tender POIs keep their order
            // after the main point.
            Assert.Equal(new[] { POIType.MainPoint, (POIType)2, (POIType)1 }, tour.VrPois.Select(p => p.PoiType)); // the tender (type 1) too

            // p1: north angle 15; the arrow to p2 is at 100 from north, the main POI at (0, -0.5, 6)
            var arrow = GameObject.Find("NavigationPoint p2");
            // The arrow at 100 from north, less the north angle of 15, gives 85.
            Assert.Equal(85, arrow.transform.localEulerAngles.y, 2);
            var main = tour.VrPois.First(p => p.PoiType == POIType.MainPoint).transform.position;
            // The main POI's stored point is turned by minus the north angle around the vertical
            // axis.
            var expected = Quaternion.Euler(0, -15, 0) * new Vector3(0, -0.5f, 6);
            Assert.True(Vector3.Distance(expected, main) < 1e-3f, $"{main} != {expected}");

            kiosk.Run("tap " + Arrows + "/NavigationPoint p2");
            kiosk.WaitUntil(() => tour.CurrentPanorama.PanoramaId == "p2" && GameObject.Find("NavigationPoint p3") != null);
            // The jump to p3 must still work though p2 has exhibit 102 and no POIs; the two-second
            // wait lets p2 settle.
            kiosk.Run("wait 2", "tap " + Arrows + "/NavigationPoint p3");
            kiosk.WaitUntil(() => tour.CurrentPanorama.PanoramaId == "p3" && !tour.isBusy);
        }

        [Fact]
        public void TheSphereTakes8KOnlyWhenCachedAndUpgrades2KAfterwards()
        {
            using var kiosk = new Kiosk();
            kiosk.WaitForMenu();
            // A sphere of its own from the factory, apart from the tour's, so only these calls set
            // its textures.
            var sphere = Container.Resolve<IFactory<FlipSphere>>().Create();
            var material = Private<Renderer>(sphere, "vrSphera").sharedMaterial;
            // Builds a unit whose 2K and 8K paths follow from the panorama id.
            VRUnit Unit(string id) => new VRUnit { PanoramaId = id, Photo2K = $"/pano/{id}_2k.png", Photo8K = $"/pano/{id}_8k.png" };
            var content = Container.Resolve<SelvoRo.Content.ContentService>();
            // Fetches p2's 8K texture first so it is cached before the sphere asks for it.
            var cached = content.GetTexture("/pano/p2_8k.png");
            kiosk.WaitUntil(() => cached.IsCompleted);

            var lerp = sphere.LerpUnits(Unit("p2"), Unit("p3"));
            kiosk.WaitUntil(() => lerp.IsCompleted);
            Assert.Equal(80, material.GetTexture("firstPanoramaTexture").width); // 8K, already cached
            Assert.Equal(20, material.GetTexture("secondPanoramaTexture").width); // 2K

            // Asks for high-resolution textures, and the second panorama is raised to 8K.
            sphere.SetHighresTextures();
            kiosk.WaitUntil(() => material.GetTexture("secondPanoramaTexture").width == 80);
            // The first texture is the same object the cache returned, not a second load.
            Assert.Same(cached.Result, material.GetTexture("firstPanoramaTexture"));
        }

        [Fact]
        public void ThePathEndIsReachedWithinThreeUnitsOnTheGroundWhateverTheHeight()
        {
            // No kiosk runs here, so the player state is reset before building components by hand.
            HeadlessPlayer.Reset();
            // Two vertices 20 apart on the x axis, joined by one edge.
            var graph = new Graph
            {
                Vertices = new List<GraphVertice> { new GraphVertice { Number = 0 }, new GraphVertice { Number = 1, X = 20 } },
                Edges = new List<GraphEdge> { new GraphEdge { Vertice0 = 0, Vertice1 = 1 } }
            };
            var user = Resources.BuildBlank<UserMarker>();
            var path = Resources.BuildBlank<PathView>();
            path.Construct(graph, user, Resources.BuildBlank<MapCameraController>());
            var reached = 0;
            path.OnPathEndReached.AddListener(() => reached++);

            // At x 16.9 the user is 3.1 from vertex 1 on the ground, and the height of 50 does not
            // count.
            user.transform.position = new Vector3(16.9f, 50, 0);
            path.GetPathFromUserToPoint(1);
            Assert.Equal(0, reached);
            Assert.NotEqual(Vector3.zero, path.PathEnd);

            // At x 17.1 the distance is 2.9, inside three, so the end is reached.
            user.transform.position = new Vector3(17.1f, 50, 0);
            path.GetPathFromUserToPoint(1);
            Assert.Equal(1, reached);
            Assert.Equal(Vector3.zero, path.PathEnd); // cleared
        }
    }
}
