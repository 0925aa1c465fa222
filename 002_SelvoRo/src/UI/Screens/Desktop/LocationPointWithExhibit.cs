/*
 * A map marker whose button raises OnClick with the VRUnit given through SetVRData;
 * LocationPointWithoutExhibit inherits this behaviour unchanged.
 */
using SelvoRo.VR;
using UnityEngine;
using UnityEngine.UI;

namespace Src.UI.Screens.Desktop {
    public class LocationPointWithExhibit : MonoBehaviour {
        
        public readonly UnityEngine.Events.UnityEvent<VRUnit> OnClick = new UnityEngine.Events.UnityEvent<VRUnit>();
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Button button;
        private VRUnit vrUnit;
        
        public RectTransform RectTransform => rectTransform;

        private void Start()
        {
            // The unit is read at click time, so SetVRData works before or after Start; the unit
            // is null if it was never set.
            button.onClick.AddListener(() =>
            {
                OnClick?.Invoke(vrUnit);
            });
        }

        public void SetVRData(VRUnit vrUnit)
        {
            this.vrUnit = vrUnit;
        }
    }

    public class LocationPointWithoutExhibit : LocationPointWithExhibit { }
}
