/*
 * Marker for one graph vertex. It shows the vertex number and sits at the vertex's view position,
 * and every frame it turns its label to face the map camera.
 */
using SelvoRo.Utils;
using TMPro;
using UnityEngine;
using Zenject;

namespace SelvoRo.LocationTest
{
    public class GraphVerticeView : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text label;

        private MapCameraController mapCamera;

        [Inject]
        public void Construct(MapCameraController mapCamera, GraphVertice graphVertice)
        {
            this.mapCamera = mapCamera;
            // With no vertex injected, only the camera is stored. The label text and the position
            // keep their prefab values.
            if (graphVertice == null) {
                return;
            } 
            label.text = graphVertice.Number.ToString();
            transform.localPosition = graphVertice.GetViewPosition();
        }

        private void Update()
        {
            // The target is the camera position mirrored through this vertex, so the label's
            // forward axis points straight away from the camera. For example, a vertex at the
            // origin and a camera at (0,10,-5) give the target (0,-10,5).
            label.transform.LookAt(2 * transform.position - mapCamera.transform.position);
        }
    }
}
