/*
 * Builds the visual graph under this transform when injected. It makes one GraphVerticeView per
 * vertex through the factory and one LineRenderer per edge that passes IsEdgeCorrect. Line ends
 * use GetViewPosition, the same position the vertex views use, so lines meet the markers. A null
 * graph builds nothing and also leaves the edge prefab active.
 */
using SelvoRo.Common;
using SelvoRo.Utils;
using UnityEngine;
using Zenject;

namespace SelvoRo.LocationTest
{
    public class GraphView : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer edgePrefab;

        [Inject]
        public void Construct(PrefabCreator prefabCreator, IFactory<GraphVertice, GraphVerticeView> graphVerticeViewFactory, Graph graph)
        {
            if (graph == null) { return; }
            foreach (var gvs in graph.Vertices)
            {
                var graphVerticeView = graphVerticeViewFactory.Create(gvs);
                graphVerticeView.transform.SetParent(transform);
            }

            foreach (var edge in graph.Edges)
            {
                // Each correct edge gets a line instance, even if an endpoint lookup below fails.
                // In that case the line keeps whatever positions the prefab had.
                if (graph.IsEdgeCorrect(edge))
                {
                    var le = prefabCreator.Create<LineRenderer>(edgePrefab, transform);
                    GraphVertice vert0 = graph.GetVertice(edge.Vertice0);
                    if (vert0 != null)
                    {
                        GraphVertice vert1 = graph.GetVertice(edge.Vertice1);
                        if (vert1 != null)
                        {
                            le.SetPositions(new Vector3[] { vert0.GetViewPosition(), vert1.GetViewPosition() });
                        }
                    }
                }
            }
            edgePrefab.gameObject.SetActive(false);//disable that I don't have to delete it
        }
    }
}
