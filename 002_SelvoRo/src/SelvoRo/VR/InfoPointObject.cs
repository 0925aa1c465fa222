/*
 * A tappable info-point marker on a world-space canvas. Init places it at a point facing away from
 * the origin, stores the POI data and wires the circle button, and the marker is shown only
 * outside standalone mode. A tap toggles between two states. Opening grows the inner circle, turns
 * it toward the camera and raises OnTapOpen; closing shrinks it back, raises OnTapClose and then
 * marks the point as already shown. ControlAnimation types the short name letter by letter after
 * the label's original text and erases it again. isInteractable blocks taps and typing while one
 * runs, and once IsAlreadyShow is set neither typing method runs again.
 */
using DG.Tweening;
using SelvoRo.Excursions;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Zenject;

namespace SelvoRo.VR {
    public class InfoPointObject : InfoPointObjectBase {
        [SerializeField] private Button circleBtn;
        [SerializeField] private Canvas canvas;
        [SerializeField] private TMP_Text poiName;
        [SerializeField] private TMP_Text backgroundPoiName;
        [SerializeField] private ProceduralImage innerCircle;
        [SerializeField] private RectTransform innerCircleTransform;

        [SerializeField] private RectTransform circle1;
        [SerializeField] private RectTransform circle2;
        [SerializeField] private RectTransform circle3;
        private VRCameraController vrCamera;
        private ExhibitPOIInfo currentPoiInfo;

        [Inject]
        public void Construct(VRCameraController vrCamera)
        {
            this.vrCamera = vrCamera;
        }

        public override void Init(Transform camTransform, Vector3 pointPosition, ExhibitPOIInfo poiInfo, Transform poiBase, bool standaloneMode, string exhibitType)
        {
            // A world-space canvas needs an event camera; the first Camera under the given
            // transform is used.
            canvas.worldCamera = camTransform.gameObject.GetComponentInChildren<Camera>();
            transform.position = pointPosition;
            // The direction from the origin to the point is used as forward, so the marker faces
            // outward from the sphere's center.
            var rotation = Quaternion.LookRotation(pointPosition - Vector3.zero);
            transform.rotation = rotation;

            currentPoiInfo = poiInfo;
            // The label text from the prefab is kept as a prefix that every typing step rebuilds
            // in front of the name.
            initialPOIname = poiName.text;
            // A null short name becomes empty. The typing loops then run a single step with a 0 ms
            // delay.
            titlePOI = (currentPoiInfo.ShortName ?? "");
            gameObject.transform.SetParent(poiBase);

            IsActivated = true;
            PoiType = (POIType)currentPoiInfo.Type;

            SubscribeButtons(circleBtn);

            // This is the opposite of InfoPointObjectMain, which is shown only in standalone mode.
            gameObject.SetActive(!standaloneMode);
            IsPoiMarkerVisible = !standaloneMode;
        }

        private bool isInteractable = true;
        private List<Transform> listForAnimation = new List<Transform>();
        private string initialPOIname;
        private string titlePOI;
        private const int DEFAULT_DOTS_LENGHT = 13;
        private int dottedLineSize;
        private DottedPoint currentPoint;

        protected virtual async void StartIncreasing()
        {
            if (!isInteractable)
                return;

            if (IsAlreadyShow)
                return;

            isInteractable = false;

            int characterIndex = 0;
            // The loop runs Length + 1 steps, each waiting (1 / Length) × 100 ms truncated to int.
            // For a 10-letter name that is 10 ms × 11 steps, about 110 ms in all. Any name over
            // 100 letters truncates to a 0 ms delay.
            float timeForLetter  = titlePOI.Length > 0 ? 1 / (float)titlePOI.Length : 0f;

            while (characterIndex <= titlePOI.Length)
            {
                poiName.text = initialPOIname + " " + titlePOI.Substring(0, characterIndex);
                backgroundPoiName.text = initialPOIname + " " + titlePOI.Substring(0, characterIndex);
                characterIndex++;
                await Task.Delay((int)(timeForLetter * 100));
            }
            // LookAt aims forward at the camera, and the 180° yaw then turns forward to point away
            // from it.
            transform.LookAt(vrCamera.transform);
            transform.Rotate(0, 180, 0);

            isInteractable = true;
        }

        private async void ResetIncreasing()
        {
            if (!isInteractable)
                return;

            if (IsAlreadyShow)
                return;

            isInteractable = false;

            int characterIndex = 0;
            int nameLength = titlePOI.Length;
            float timeForLetter = nameLength > 0 ? 1 / (float)nameLength : 0f;
            while (characterIndex <= nameLength)
            {
                // The prefix length counts down from the full name to 0, which leaves the original
                // text plus a trailing space.
                poiName.text = initialPOIname + " " + titlePOI.Substring(0, nameLength - characterIndex);
                backgroundPoiName.text = initialPOIname + " " + titlePOI.Substring(0, nameLength - characterIndex);
                characterIndex++;
                await Task.Delay((int)(timeForLetter * 100));
            }
            isInteractable = true;
        }

        private void SubscribeButtons(Button btn) {
            // Toggle point between active and usual state
            btn.onClick.AddListener(() => {
                // Taps are ignored while an animation or state change has interaction blocked. A
                // true IsActivated means the next tap opens the point.
                if (!isInteractable)
                    return;

                if (IsActivated) {
                    ChangeSpriteToActiv(currentPoiInfo);
                } else {
                    ChangeSpriteToUsual();
                }

                // Raised after either transition, open or close.
                OnTapInfoPointObject.Invoke(this);

            });
        }

        public override void ControlAnimation(bool isActive)
        {
            if (isActive && !IsAlreadyShow)
            {
                StartIncreasing();
            }
            else if (!isActive)
            {
                ResetIncreasing();
            }
        }

        private Vector3 old_inner_forward;
        /// <summary>
        /// Opening leaves isInteractable false, and no path in this class sets it true again until
        /// ChangeSpriteToUsual's tween ends. After opening, taps are ignored, so closing has to
        /// come from an outside call to ChangeSpriteToUsual.
        /// </summary>
        private void ChangeSpriteToActiv(ExhibitPOIInfo currentPoiInfo)
        {
            IsActivated = false;
            isInteractable = false;
            ResetIncreasing();
            
            OnTapOpen.Invoke(currentPoiInfo);

            DOTween.To(() => innerCircleTransform.localScale,
                    x => innerCircleTransform.localScale = x, new Vector3(2000, 2000, 1), 1);
            // The old orientation is saved so that closing can restore it after the circle is
            // turned toward the camera.
            old_inner_forward = innerCircleTransform.forward;
            innerCircleTransform.forward = vrCamera.VRCamera.transform.forward;
        }

        public override void ChangeSpriteToUsual()
        {
            IsActivated = true;
            isInteractable = false;

            OnTapClose.Invoke(currentPoiInfo);

            // The tween is auto-killed when it finishes, so OnKill runs SetAlreadyShown when the
            // 0.5 s shrink ends or when the tween is killed early.
            DOTween.To(() => innerCircleTransform.localScale,
                x => innerCircleTransform.localScale = x, new Vector3(1, 1, 1), 0.5f).OnKill(SetAlreadyShown);
            innerCircleTransform.forward = old_inner_forward;
        }

        /// <summary>
        /// ResetIncreasing is called while IsAlreadyShow is still false, so the name is erased once
        /// before the flag stops both typing methods for good.
        /// </summary>
        protected virtual void SetAlreadyShown()
        {          
            circle3.gameObject.GetComponent<ProceduralImage>().color = new Color(1, 1, 1);
            isInteractable = true;
            ResetIncreasing();

            IsAlreadyShow = true;
        }
    }
}
