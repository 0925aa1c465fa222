using UnityEngine;
using UnityEngine.EventSystems;

namespace SelvoRo.UI
{
	/// <summary>
	/// A drag over this rect turns the scene's model: half a degree per pixel.
	/// </summary>
	public class Scene3DUserInputRect : MonoBehaviour, IDragHandler
	{
		public SceneTrain3D scene;

		public void OnDrag(PointerEventData eventData)
		{
			scene.Rotate(-eventData.delta.x * 0.5f);
		}
	}
}
