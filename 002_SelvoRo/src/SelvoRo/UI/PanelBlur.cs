using UnityEngine;

namespace SelvoRo.UI
{
	/// <summary>
	/// The blurred backdrop of a panel: Show brings the panel back fully opaque (its own Hide fades
	/// its CanvasGroup out), Hide hides it.
	/// </summary>
	public class PanelBlur : MonoBehaviour
	{
		public void Show()
		{
			gameObject.SetActive(true);
			var group = GetComponent<CanvasGroup>();
			if (group) group.alpha = 1f;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
