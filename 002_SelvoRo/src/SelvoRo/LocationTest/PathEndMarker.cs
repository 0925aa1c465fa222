/*
 * Maps a 2D map point to this marker's local position: x goes to x, y goes to z, and the height is
 * fixed at 2.25. For example, setting (3,4) places it at (3,2.25,4), and reading it back gives
 * (3,4).
 */
using UnityEngine;

namespace SelvoRo.LocationTest
{
	public class PathEndMarker : MonoBehaviour
	{
		public Vector2 Position
		{
			get => new Vector2(transform.localPosition.x, transform.localPosition.z);
			set
			{
				transform.localPosition = new Vector3(value.x, 2.25f, value.y);
			}
		}
	}
}
