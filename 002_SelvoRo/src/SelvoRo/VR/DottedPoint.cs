/*
 * Empty Unity component that only serves as a marker.
 */
using UnityEngine;

namespace SelvoRo.VR
{
    public class DottedPoint : MonoBehaviour
    {
    }
}
