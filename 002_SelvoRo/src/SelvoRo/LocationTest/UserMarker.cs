/*
 * Empty component that marks the user's object. PathView reads its transform position as the
 * user's location.
 */
using UnityEngine;

namespace SelvoRo.LocationTest
{
    public class UserMarker : MonoBehaviour
    {
    }
}
