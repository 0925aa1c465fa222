/*
 * The main POI marker is a pulsing circle button plus a label that grows up a dotted line of dots
 * made by the factory. Construct builds an endlessly looping pulse. Init places the marker,
 * formats a two-line rich-text label and builds the line hidden at zero scale. StartIncreasing
 * pauses the pulse and scales the dots, then the label, up in order. ResetIncreasing restarts the
 * pulse and shrinks everything in reverse. isInteractable blocks a new grow or shrink until the
 * current one finishes. The marker is shown only in standalone mode, and the separate label button
 * raises OnTapMainPOIlabel.
 */
using DG.Tweening;
using SelvoRo.Excursions;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using Zenject;

namespace SelvoRo.VR {
    public class InfoPointObjectMain : InfoPointObjectBase {
        [SerializeField] private Button labelBtn;
        [SerializeField] private Button circleBtn;
        [SerializeField] private Canvas canvas;
        [SerializeField] private TMP_Text poiName;
        [SerializeField] private TMP_Text arrowGlife;
        [SerializeField] private ProceduralImage innerCircle;

        [SerializeField] private RectTransform circle1;
        [SerializeField] private RectTransform circle2;
        [SerializeField] private RectTransform circle3;

        [SerializeField] private UniformModifier titleBackground;
        [SerializeField] private RectTransform dotsRoot;
        [SerializeField] private RectTransform labelTransform;

        private VRCameraController vrCamera;
        private ExhibitPOIInfo currentPoiInfo;
        public ExhibitPOIInfo CurrentPoiInfo { get => currentPoiInfo; }

        private IFactory<DottedPoint> dottedPointFactory;

        [Inject]
        public void Construct(VRCameraController vrCamera, IFactory<DottedPoint> dottedPointFactory)
        {
            this.vrCamera = vrCamera;
            this.dottedPointFactory = dottedPointFactory;

            // The pulse is built in Construct so it exists before Init or any animation touches
            // it. It punch-scales the button by 0.3 for 1 s, loops forever (-1) and starts after a
            // 2.5 s delay.
            pulsating_tween = DOTween.Sequence();
            pulsating_tween.Append(circleBtn.transform.DOPunchScale(Vector3.one * 0.3f, 1, 0, 0))
                .SetLoops(-1)
                .SetEase(Ease.InOutCubic)
                .SetDelay(2.5f);
        }

        public override void Init(Transform camTransform, Vector3 pointPosition, ExhibitPOIInfo poiInfo, Transform poiBase, bool standaloneMode, string exhibitType)
        {
            canvas.worldCamera = camTransform.gameObject.GetComponentInChildren<Camera>();
            transform.position = pointPosition;
            var rotation = Quaternion.LookRotation(pointPosition - Vector3.zero);
            transform.rotation = rotation;

            currentPoiInfo = poiInfo;
            poiName.text = currentPoiInfo.ShortName;
            gameObject.transform.SetParent(poiBase);

            IsActivated = true;
            PoiType = (POIType)currentPoiInfo.Type;

            SubscribeButtons(circleBtn);

            // When the POI gives no length, 13 dots are used.
            dottedLineSize =  poiInfo.DottedLineLenght ?? DEFAULT_DOTS_LENGHT;

            gameObject.SetActive(standaloneMode);
            IsPoiMarkerVisible = standaloneMode;

            //create label
            poiName.text = "<b>"+poiName.text+"</b> \r\n<size=80%>"+exhibitType;
            arrowGlife.gameObject.SetActive(true);
            poiName.alignment = TextAlignmentOptions.BottomLeft; 
            poiName.rectTransform.sizeDelta = new Vector2(poiName.rectTransform.sizeDelta.x,  poiName.rectTransform.sizeDelta.y * 2);
            labelBtn.transform.localScale = Vector3.one;
            SubscribeMainPOILabel(labelBtn);    

            canvas.sortingOrder = 2;
            CreateDottedLine(dottedLineSize);
        }

        /// <summary>
        /// Dots are stacked 7 units apart, starting at y = 0, and the label goes one step past the
        /// last dot. With 13 dots they sit at 0 to 84 and the label at 91. The list order, dots
        /// bottom to top and then the label, is the order they grow in.
        /// </summary>
        private void CreateDottedLine(int dottedLineSize)
        {
            var y = 0f;
            for (int i = 0; i < dottedLineSize; i++)
            {
                currentPoint = dottedPointFactory.Create();
                var lineOb = currentPoint.gameObject.transform;
                listForAnimation.Add(lineOb);
                lineOb.SetParent(dotsRoot);
                lineOb.localScale = Vector3.zero;
                lineOb.rotation = lineOb.parent.rotation;
                lineOb.localPosition = new Vector3(0, y, 0);
                y += 7f;
            }
            labelTransform.localPosition = new Vector3(0, y, 0);
            labelTransform.localScale = Vector3.zero;
            listForAnimation.Add(labelTransform);
        }

        private Sequence pulsating_tween;
        private bool isInteractable = true;
        private List<Transform> listForAnimation = new List<Transform>();
        private const int DEFAULT_DOTS_LENGHT = 13;
        private int dottedLineSize;
        private DottedPoint currentPoint;

        public virtual void StartIncreasing()
        {
            if (!isInteractable)
            {
                return;
            }

            // Complete and then Pause stops the pulse at its end scale so it does not fight the
            // growing line.
            pulsating_tween.Complete();
            pulsating_tween.Pause();
            isInteractable = false;

            // The whole grow takes about 1 s. With 13 dots plus the label, each of the 14 steps
            // lasts 1/14 s.
            var basicDuration =  1f / listForAnimation.Count;

            Sequence sequence = DOTween.Sequence();
            foreach (var t in listForAnimation)
            {
                // Append returns the sequence itself, so OnKill is set on the whole sequence and
                // re-enables interaction once every step is done.
                sequence.Append(t.DOScale(1, basicDuration))
                    .OnKill(()=> 
                    {
                        isInteractable = true;
                    });
            }
        }

        private void ResetIncreasing()
        {
            if (!isInteractable)
            {
                return;
            }

            // Restart(true) includes the 2.5 s delay again before pulsing resumes.
            pulsating_tween.Restart(true);
            isInteractable = false;
            // The list is reversed so the label shrinks first and the dots follow top to bottom,
            // each in 0.05 s. OnKill reverses it back so the next grow runs bottom-up again.
            listForAnimation.Reverse();
            Sequence sequence = DOTween.Sequence();
            foreach (var t in listForAnimation)
            {
                sequence.Append(t.DOScale(0, 0.05f));
            }
            sequence.OnKill(() => 
            {
                listForAnimation.Reverse();
                isInteractable = true;
            });
        }

        private void SubscribeButtons(Button btn) {
            // Toggle point between active and usual state
            btn.onClick.AddListener(() => {
                // Like InfoPointObject, the tap is ignored while a grow or shrink is running, and
                // a true IsActivated means the next tap opens.
                if (!isInteractable)
                    return;

                if (IsActivated) {
                    ChangeSpriteToActiv();
                } else {
                    ChangeSpriteToUsual();
                }

                OnTapInfoPointObject.Invoke(this);

            });
        }

        /// <summary>
        /// The label tap only raises its event and ignores isInteractable.
        /// </summary>
        private void SubscribeMainPOILabel(Button label)
        {
            label.onClick.AddListener(() =>
            {
                OnTapMainPOIlabel.Invoke();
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

        /// <summary>
        /// Opening grows the line and enlarges the outer ring from 24 to 35 units;
        /// ChangeSpriteToUsual reverses both.
        /// </summary>
        private void ChangeSpriteToActiv()
        {
            IsActivated = false;
            StartIncreasing();
            circle3.sizeDelta = new Vector2(35f, 35f);
        }

        public override void ChangeSpriteToUsual()
        {
            IsActivated = true;
            ResetIncreasing();
            circle3.sizeDelta = new Vector2(24, 24);
        }

        private void OnDestroy()
        {
            // The pulse loops forever, so it is killed here along with the object.
            pulsating_tween.Kill(false);
        }
    }
}
