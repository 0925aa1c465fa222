/*
 * Marker component for pagination circle prefabs; it holds no state or behavior.
 */
using UnityEngine;

namespace SelvoRo.UI
{
    public class PageCircle : MonoBehaviour
    {
    }
}
