/*
 * Holds a camera and a UI camera transform for other code to read.
 */
using UnityEngine;

namespace Src.UI.Screens.Desktop {
    public class MapCamera : MonoBehaviour {
        public Camera camera;
        public Transform uiCameraTransform;
    }
}
