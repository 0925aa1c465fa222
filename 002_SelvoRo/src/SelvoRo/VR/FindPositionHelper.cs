/*
 * Each frame, shows the world point 1.2 units ahead of this object, rounded to two decimals, in a
 * UI text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SelvoRo.VR
{
    public class FindPositionHelper : MonoBehaviour
    {
        [SerializeField] private Vector3 ObjectPoint;
        [SerializeField] private Text outputInfo;

        private void Update()
        {
            ObjectPoint = transform.position + transform.forward * 1.2f;
            outputInfo.text = $"X {System.Math.Round(ObjectPoint.x, 2)}  Y {System.Math.Round(ObjectPoint.y, 2)}  Z {System.Math.Round(ObjectPoint.z, 2)}";
        }
    }
}
