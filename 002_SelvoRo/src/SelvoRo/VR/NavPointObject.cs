/*
 * NavButtons maps one JSON link to another panorama, with optional angles. NavPointObject is the
 * arrow sprite for such a link. It is placed around an arrow base by angle and swaps between
 * active and inactive sprites.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace SelvoRo.VR {
    [System.Serializable]
    public class NavButtons
    {
        [JsonProperty("next_panorama_id")] 
        public string NextPanoramaID;

        [JsonProperty("angle")]
        public float? Angle;

        [JsonProperty("arrowAngle")]
        public float? ArrowAngle;


    }

    public class NavPointObject : MonoBehaviour {
        [SerializeField] private Sprite activeSprite;
        [SerializeField] private Sprite inactiveSprite;

        public string PanoramaID { get; private set; }
        public bool IsActivated { get; private set; }

        private const float FORWARDOFFSET = 5f;

        private SpriteRenderer selfRenderer;

        /// <summary>
        /// The arrow is yawed by arrowAngle under the base and then moved 5 units back along its
        /// new forward, so arrows at different angles sit on a circle of radius 5 around the base.
        /// The sprite renderer is found here, so Activate and Deactivate need Init to have run.
        /// </summary>
        public void Init(string panoramaID, Transform arrowBase, float arrowAngle) {
            this.PanoramaID = panoramaID;
            transform.SetParent(arrowBase);

            transform.localEulerAngles = new Vector3(0, arrowAngle, 0);
            transform.position = arrowBase.position - transform.forward * FORWARDOFFSET;

            selfRenderer = GetComponentInChildren<SpriteRenderer>();

            IsActivated = false;
        }

        public void Activate() {
            selfRenderer.sprite = activeSprite;
            IsActivated = true;
        }

        public void Deactivate() {
            selfRenderer.sprite = inactiveSprite;
            IsActivated = false;
        }
    }
}
