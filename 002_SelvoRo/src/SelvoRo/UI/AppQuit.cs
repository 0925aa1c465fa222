using UnityEngine;
using UnityEngine.UI;

namespace SelvoRo.UI
{
	/// <summary>
	/// The quit button of a screen.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class AppQuit : MonoBehaviour
	{
		private void Awake()
		{
			GetComponent<Button>().onClick.AddListener(Quit);
		}

		public void Quit()
		{
			Application.Quit();
		}
	}
}
