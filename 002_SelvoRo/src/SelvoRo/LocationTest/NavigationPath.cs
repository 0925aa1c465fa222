using UnityEngine;

namespace SelvoRo.LocationTest
{
	/// <summary>
	/// The path drawn as a mesh.
	/// </summary>
	[RequireComponent(typeof(MeshFilter))]
	public class NavigationPath : MonoBehaviour
	{
		public void ClearMesh()
		{
			GetComponent<MeshFilter>().mesh.Clear();
		}
	}
}
