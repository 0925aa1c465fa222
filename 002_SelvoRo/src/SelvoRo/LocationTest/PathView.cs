/*
 * Draws and keeps up to date the route from the user marker to a destination graph vertex.
 * GetPathFromUserToPoint finds the vertex nearest the user and asks Graph.ShortestPath for a route
 * only when that vertex or the destination has changed. It redraws on every call. DrawPath turns
 * the vertex numbers into points, adds a point under the user, smooths the line, and checks
 * whether the user is close enough to the destination. If so, it raises OnPathEndReached and
 * clears the line. The line width follows the map camera height through the OnCameraMoved listener
 * set up in Construct.
 */
using SelvoRo.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using System.Linq;
using System.Threading.Tasks;

namespace SelvoRo.LocationTest
{
    public class PathView : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer edgePrefab;
        [SerializeField]
        private NavigationPath arPath;
        /// <summary>
        /// Scale factor in UpdatePathWidth, multiplied by 0.01 and by the camera height.
        /// </summary>
        [SerializeField]
        private float pathDistanceKoef;
        /// <summary>
        /// Exponent applied to the scaled camera height in UpdatePathWidth.
        /// </summary>
        [SerializeField]
        private float pathDistanceCurveExp;

        public UnityEvent OnPathEndReached = new UnityEvent();
        public UnityEvent OnPathDestroyed = new UnityEvent();
        private UserMarker _userMarker;
        private Graph _graph;
        private List<int> _path = new List<int>();

        /// <summary>
        /// Nearest vertex and destination used for the cached _path. The value -1 means there is
        /// none yet, so the first valid call always works out a route.
        /// </summary>
        private int _prevNearUserVert = -1;
        private int _destinationVert = -1;

        /// <summary>
        /// The first point of the drawn line, or the zero vector when the line is empty.
        /// </summary>
        public Vector3 PathEnd => edgePrefab.positionCount > 0 ? edgePrefab.GetPosition(0) : new Vector3();

        [Inject]
        public void Construct(Graph graph, UserMarker userMarker, MapCameraController mapCameraController)
        {
            _userMarker = userMarker;
            _graph = graph;
            // InitGraph runs before any path query, and only when a graph was injected.
            _graph?.InitGraph();

            mapCameraController.OnCameraMoved.AddListener(() => UpdatePathWidth(mapCameraController));
        }

        private void UpdatePathWidth(MapCameraController mapCameraController)
        {
            // Width is (0.01 * pathDistanceKoef * cameraHeight) raised to pathDistanceCurveExp.
            // For example, a factor of 100, a height of 20 and an exponent of 0.5 give sqrt(20),
            // about 4.47.
            edgePrefab.widthMultiplier = Mathf.Pow(0.01f * pathDistanceKoef * mapCameraController.transform.position.y, pathDistanceCurveExp);
        }

        public void ClearPath()
        {
            edgePrefab.positionCount = 0;
            arPath.ClearMesh();
        }

        public void GetPathFromUserToPoint(int destinationPointNumber)
        {
            // A negative destination, such as the -1 left after reaching the end, does nothing.
            // The line is not redrawn.
            if (destinationPointNumber < 0)
            {
                return;
            }

            int nearestVertexNumber = NearestVertexNumber(_userMarker.transform.position);
            if (_prevNearUserVert != nearestVertexNumber ||
               destinationPointNumber != _destinationVert)
            {
                Debug.Log("Near to user vert/destination point changed, recalculate path!");
                _destinationVert = destinationPointNumber;
                _prevNearUserVert = nearestVertexNumber;
                _path = _graph.ShortestPath(nearestVertexNumber, _destinationVert);
            }
            // The redraw happens even when the cached route is reused, because the appended user
            // point moves with the marker.
            DrawPath(_path);            

        }

        private async void Start()
        {
            // Waits 200 ms after Start and then draws toward the stored destination if the object
            // is still active. While _destinationVert is still -1, this does nothing.
            await Task.Delay(200);
            if (!gameObject.activeSelf)
            {
                return;
            }
            GetPathFromUserToPoint(_destinationVert);
        }

        /// <summary>
        /// Нарисовать путь по координатам графовых вертеков
        /// </summary>
        private void DrawPath(List<int> path)
        {
            List<Vector3> pathPoints = new List<Vector3>();
            path.ForEach(vert =>
            {
                pathPoints.Add(_graph.GetVertice(vert).GetViewPosition());
            });

            //на расстоянии от точки пользователя под ним
            //это делается для красоты
            var up = _userMarker.transform.position;
            // Half a unit below the user's position. It becomes the last point before smoothing.
            pathPoints.Add(new Vector3(up.x, up.y - 0.5f, up.z));
            // Chaikin corner-cutting over the vertex points and the user point, called with 0.5
            // and 7, so the line drawn is a smoothed curve rather than the raw polyline.
            pathPoints = MathUtils.GetCurveSmoothingChaikin(pathPoints, 0.5f, 7);
            edgePrefab.positionCount = pathPoints.Count;
            edgePrefab.SetPositions(pathPoints.ToArray());

            var pe = _graph.GetVertice(_destinationVert);
            // Only x and z are compared, so height is ignored. A user within 3 units of the
            // destination vertex counts as having arrived.
            if (Vector2.Distance(new Vector2(up.x, up.z), new Vector2(pe.X, pe.Z)) < 3f)
            {
                OnPathEndReached.Invoke();
                ClearPath();
                _destinationVert = -1; //на случай, если уже не стоит на экране
            }
        }

        private int NearestVertexNumber(Vector3 from)
        {
            // Linear scan over all vertices. Ties keep the first vertex found because the test is
            // strict, and an empty vertex list returns 0.
            int near = 0;
            float minDist = float.MaxValue;
            foreach (var vert in _graph.Vertices)
            {
                float d = Vector3.Distance(from, vert.GetViewPosition());
                if (d < minDist)
                {
                    minDist = d;
                    near = vert.Number;
                }
            }
            return near;
        }

        /// <summary>
        /// Преобразовать координаты точки из пространства сцены AR в пространство моделей
        /// </summary>
        /// <param name="arspace">Трансформ трекед ImageTarget</param>
        /// <param name="arspaceoffset">Матрица трансформации из арфаундейшн (арскейл и сдвиг)</param>
        /// <param name="pos">Координаты точки для преобразовнаия</param>
        /// <returns></returns>
        private Vector3 ARSpaceToUnity(Transform arspace, Matrix4x4 arspaceoffset, Vector3 pos)
        {
            pos = arspace.worldToLocalMatrix.MultiplyPoint(pos);
            pos = arspaceoffset.MultiplyPoint(pos);
            return pos;
        }

        /// <summary>
        /// Reverses ARSpaceToUnity: it applies the inverse offset matrix first and then maps from
        /// the tracked transform's local space to world space.
        /// </summary>
        private Vector3 UnityToARSpace(Transform arspace, Matrix4x4 arspaceOffset, Vector3 pos)
        {
            pos = arspaceOffset.inverse.MultiplyPoint(pos);
            pos = arspace.localToWorldMatrix.MultiplyPoint(pos);
            return pos;
        }
    }
}
