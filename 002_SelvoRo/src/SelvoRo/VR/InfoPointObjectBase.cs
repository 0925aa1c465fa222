/*
 * Base component for POI markers. It holds the shared flags and events and offers no-op virtual
 * Init, ControlAnimation and ChangeSpriteToUsual, so callers can treat every marker kind alike.
 * The setters are protected, so only subclasses change PoiType, IsActivated and IsAlreadyShow.
 */
using SelvoRo.Excursions;
using UnityEngine;
using UnityEngine.Events;

namespace SelvoRo.VR {
    public class InfoPointObjectBase : MonoBehaviour {
        

        /// <summary>
        /// Subclasses set this in Init to match whether they made the GameObject active.
        /// </summary>
        public bool IsPoiMarkerVisible = false;

        public POIType PoiType { get; protected set; }
        public bool IsActivated { get; protected set; }
        public bool IsAlreadyShow { get; protected set; }


        public virtual void Init(Transform cameraTransform, Vector3 pointPosition, ExhibitPOIInfo poiInfo, Transform poiRoot, bool standaloneMode, string exhibitType) { }
        
        public virtual void ControlAnimation(bool isActive) { }

        public virtual void ChangeSpriteToUsual() { }

        /// <summary>
        /// The events are created at field initialization, so an Invoke call in a subclass never
        /// finds them null.
        /// </summary>
        public UnityEvent<ExhibitPOIInfo> OnTapOpen = new UnityEvent<ExhibitPOIInfo>();
        public UnityEvent<ExhibitPOIInfo> OnTapClose = new UnityEvent<ExhibitPOIInfo>();
        public UnityEvent<InfoPointObjectBase> OnTapInfoPointObject = new UnityEvent<InfoPointObjectBase>();
        public UnityEvent OnTapMainPOIlabel = new UnityEvent();
    }

}
