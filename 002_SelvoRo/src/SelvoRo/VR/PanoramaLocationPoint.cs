/*
 * A map dot for one panorama. Init tints it red when the panorama has exhibits and draws a route
 * line from the dot to each given neighbour position. TapLocationPoint relays taps through OnTap.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI.ProceduralImage;
using System.Collections.Generic;
using UnityEngine.Events;

namespace SelvoRo.VR {
    public class PanoramaLocationPoint : MonoBehaviour {
        [SerializeField] private ProceduralImage innerCircle;
        private LineRoute routeLine;
        public UnityEvent OnTap = new UnityEvent();
        public void TapLocationPoint()
        {
            OnTap.Invoke();
        }

        public void Init(IFactory<Vector3, Vector3, LineRoute> linesFactory, List<Vector3> pointLocationsList, bool hasExhibit = false)
        {
            if (hasExhibit)
            {
                innerCircle.color = new Color32(246, 46, 46, 255);
            }
            foreach (var point in pointLocationsList)
            {
                // A zero vector ends Init at once, so points after it in the list get no line.
                if (point == Vector3.zero)
                {
                    return;
                }
                // Each line is parented to this dot. The field keeps only the last line created.
                routeLine = linesFactory.Create(transform.position, point);
                routeLine.transform.SetParent(transform);
            }
        }
    }
}
