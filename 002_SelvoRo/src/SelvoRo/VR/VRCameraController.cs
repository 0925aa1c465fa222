/*
 * Turns mouse, touch and scroll input into look rotation and field-of-view zoom for a child
 * camera, and keeps an arrow anchor level with the camera's heading. Update reads input each
 * frame, but a drag turns the camera only if it began off the UI and ControlDrag has not disabled
 * dragging. The look angles are kept in currentEulerAngles and written to the camera, so code that
 * turns the camera directly must then call SetCurrentEulerAngles and ResetAnchor, as
 * SetCameraAngle and the smooth tween do. FovEffect and EnableFovEffect return DOTween tweens for
 * callers to sequence.
 */
using DG.Tweening;
using SelvoRo.Utils;
using System.Linq;
using UnityEngine;
using Zenject;
using SelvoRo;
using UnityEngine.EventSystems;

namespace SelvoRo.VR
{
    public class VRCameraController : MonoBehaviour
    {
        [SerializeField] private Transform arrowAnchor;
        [SerializeField] private Transform arrowBase;      
        [SerializeField] private Transform poiBase;

        /// <summary>
        /// Degrees of turn per pixel of drag: a 20 px drag turns the camera 2 degrees at 0.1.
        /// </summary>
        [SerializeField] private float mouseSensitivity = 0.1f;

        /// <summary>
        /// Field-of-view degrees per second per unit of scroll, scaled by Time.deltaTime in Update.
        /// </summary>
        [SerializeField] private float mouseWheelSpeed = 5f;
        [SerializeField] private float freeRotationSpeed = 0.005f;

        /// <summary>
        /// Field of view drops by the change in finger distance times this factor times
        /// Time.deltaTime.
        /// </summary>
        private float pinchZoomFactor = 2f; 

        private float currentFingersDistance;
        private float previousFingersDistance;
        private Vector2 mouseDeltaPosition;
        private float mouseWheelValue ;
        private bool fovEffectEnable;

        private const float FOVEFFECTSPEED = 4f;

        /// <summary>
        /// Pitch limits for dragging: a negative x tilts the camera up, so the view goes at most 89
        /// degrees up and 25 degrees down.
        /// </summary>
        private const float CAMERAUPPERANGLE = -89;
        private const float CAMERALOWERANGLE = 25;
        /// <summary>
        /// Range for pinch and wheel zoom; the tweens below go outside it (100 and 55) because they
        /// set the field of view directly.
        /// </summary>
        private const float MINFOV = 15;
        private const float MAXFOV = 60;
        private const float ENDFOV = 55f;
        private const float INITIALFOV = 100f;

        private const float ARROWBASEDISTANSE = 35;

        public Camera VRCamera { get; private set; }
        public Transform ArrowBase { get { return arrowBase; } }
        public Transform PoiBase { get { return poiBase; } }
        
        private Vector2 pointerPosition;
        private Vector3 prevPointerPosition;

        private bool isFreeRotation;
        private Sequence sequence;
        /// <summary>
        /// Pitch is wrapped once by 360, so a transform reading of 350 becomes -10 and the clamp to
        /// -89..25 works on it.
        /// </summary>
        private Vector3 currentEulerAngles {
            get { return _current_euler_angles;  }
            set {
                 _current_euler_angles =  value;

                if (_current_euler_angles.x > 180)
                {
                    _current_euler_angles.x -= 360;
                }else if (_current_euler_angles.x < -180)
                {
                    _current_euler_angles.x += 360;
                }

            }
        }
        private Vector3 _current_euler_angles;
        private bool isDragDisable;
        /// <summary>
        /// Set when a press starts off the UI; rotation and pinch run only while it is set, and
        /// mouse-up clears it.
        /// </summary>
        private bool is_proper_drag_start;


        [Inject]
        public void Construct()
        {
            // Needs a Camera among the children; it starts disabled, and the stored angles start
            // from this object's rotation.
            VRCamera = transform.GetComponentInChildren<Camera>();
            VRCamera.enabled = false;
            currentEulerAngles = transform.eulerAngles;
        }

        /// <summary>
        /// Narrows the field of view to 55 degrees over 0.5 s; VRTourManager plays it after the
        /// widening tween.
        /// </summary>
        public Tween FovEffect()
        {
            return VRCamera.DOFieldOfView(ENDFOV, 0.5f);
        }

        
        private void Update()
        {           
            if (isFreeRotation)
            {
                // Turns about world up by freeRotationSpeed each frame, not scaled by frame time,
                // and leaves currentEulerAngles unchanged.
                VRCamera.transform.Rotate(0, freeRotationSpeed, 0, Space.World);
            }

           
            if(Input.GetMouseButtonDown(0) || Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                // A press that starts over UI never begins a drag, so working a UI element does
                // not turn the camera.
                if(!UnityUtils.IsPointerOnUIProper())
                {
                    prevPointerPosition = Input.mousePosition;
                    is_proper_drag_start = true;
                }
            }

            if(Input.GetMouseButtonUp(0))
            {
                is_proper_drag_start = false;
            }


            if (is_proper_drag_start)
            {
                // Touch case
                if (Input.touchCount > 0)
                {
                    pointerPosition = Input.touches.FirstOrDefault().position;

                    if (!GetCurrentControlDrag() && Input.touchCount == 1)
                    {
                        var touchDeltaPosition = Input.touches.FirstOrDefault().deltaPosition;

                        // Example: a delta of (10, 20) at 0.1 gives (-2, 1, 0); subtracting it
                        // raises pitch by 2 and lowers yaw by 1.
                        currentEulerAngles = currentEulerAngles - new Vector3(-touchDeltaPosition.y, touchDeltaPosition.x, 0) * mouseSensitivity;
                        
                        currentEulerAngles = new Vector3(Mathf.Clamp(currentEulerAngles.x, CAMERAUPPERANGLE, CAMERALOWERANGLE), currentEulerAngles.y, 0);
                        VRCamera.gameObject.transform.eulerAngles = currentEulerAngles;
                    }

                    ResetAnchor();

                    if (!UnityUtils.IsPointerOnUI(pointerPosition) && Input.touchCount > 1)
                    {
                        var secondFingerPosition = Input.touches[1].position;

                        currentFingersDistance = Vector2.Distance(pointerPosition, secondFingerPosition);

                        // Zero marks the first frame of a pinch; skipping that frame avoids a jump
                        // from a distance measured against 0.
                        if (previousFingersDistance != 0)
                        {                           
                            // Spreading from 100 to 130 px at 0.016 s per frame lowers the field
                            // of view by 30 × 2 × 0.016 = 0.96 degrees, then clamps it to 15..60.
                            VRCamera.fieldOfView = Mathf.Clamp(VRCamera.fieldOfView - (currentFingersDistance - previousFingersDistance) * pinchZoomFactor * Time.deltaTime, MINFOV, MAXFOV);
                        }

                        previousFingersDistance = currentFingersDistance;
                    }
                    else
                    {
                        previousFingersDistance = 0;
                    }
                }
                else if (Input.GetMouseButton(0))
                {
                    pointerPosition = Input.mousePosition;

                    if (!GetCurrentControlDrag())
                    {
                        // Motion since the last frame, because prevPointerPosition is moved up
                        // below.
                        var curAngleMouseDeltaOffset = Input.mousePosition - prevPointerPosition;
                        currentEulerAngles = currentEulerAngles - new Vector3(-curAngleMouseDeltaOffset.y, curAngleMouseDeltaOffset.x, 0) * mouseSensitivity;
                        
                        currentEulerAngles = new Vector3(Mathf.Clamp(currentEulerAngles.x, CAMERAUPPERANGLE, CAMERALOWERANGLE), currentEulerAngles.y, 0);

                        VRCamera.gameObject.transform.eulerAngles = currentEulerAngles;
                    }

                    ResetAnchor();

                    prevPointerPosition = pointerPosition;

                }
            }

            mouseWheelValue = Input.mouseScrollDelta.y;
            if (mouseWheelValue != 0 && !UnityUtils.IsPointerOnUIProper())
            {
                // A scroll of 1 at 0.016 s per frame lowers the field of view by 1 × 5 × 0.016 =
                // 0.08 degrees.
                VRCamera.fieldOfView = Mathf.Clamp(VRCamera.fieldOfView - mouseWheelValue * mouseWheelSpeed * Time.deltaTime, MINFOV, MAXFOV);
            }
        }

        public Tween EnableFovEffect()
        {
            // Widens to 100 degrees over 0.25 s, the first half of the jump effect VRTourManager
            // builds.
            return VRCamera.DOFieldOfView(INITIALFOV, 0.25f);
        }

        public void ControlDrag(bool isDisable)
        {
            isDragDisable = isDisable;
        }

        private bool GetCurrentControlDrag()
        {
            return isDragDisable;
        }
        public void SetCameraAngle(Vector3 angle)
        {
            // Sets the rotation at once, then copies it back so the next drag continues from here.
            VRCamera.gameObject.transform.eulerAngles = angle;
            SetCurrentEulerAngles();
            ResetAnchor();
        }

        public Tween SetCameraAngleSmoothTween(Vector3 angle, float duration)
        {
            // Uses in-out sine easing. OnUpdate keeps the stored angles and the anchor in step
            // each frame, and OnKill syncs them again when the tween ends or is killed, so a later
            // drag starts from the real orientation.
            return VRCamera.gameObject.transform.DORotate(angle, duration).SetEase(Ease.InOutSine).OnUpdate(() =>
            {
                SetCurrentEulerAngles();
                ResetAnchor();

            }).OnKill(() =>
            {
                SetCurrentEulerAngles();
                ResetAnchor();
            });
        }

        public void SetCurrentEulerAngles()
        {
            // Transform euler angles come back in 0..360, so the setter turns the pitch into its
            // signed form.
            currentEulerAngles = VRCamera.transform.eulerAngles;
        }

        public void ResetAnchor()
        {
            // The anchor takes only the camera's yaw, so the arrow base stays level whatever the
            // pitch.
            arrowAnchor.eulerAngles = new Vector3(0, currentEulerAngles.y, 0);

            // Puts the arrow base 35 units ahead of the anchor along that level heading.
            arrowBase.position = arrowAnchor.position + arrowAnchor.forward * ARROWBASEDISTANSE;
        }
    }
}
