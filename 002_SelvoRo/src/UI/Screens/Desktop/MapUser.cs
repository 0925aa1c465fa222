/*
 * Exposes two inspector-assigned rect transforms, the object's own and a direction one, through
 * read-only properties.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Src.UI.Screens.Desktop {
    public class MapUser : MonoBehaviour {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private RectTransform direction;

        public RectTransform RectTransform => rectTransform;

        public RectTransform Direction => direction;
    }
}
