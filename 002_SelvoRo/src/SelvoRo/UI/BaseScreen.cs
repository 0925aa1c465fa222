/*
 * Abstract screen: Show activates the GameObject and then awaits the subclass PreShow, Hide
 * deactivates it, and subclasses answer Close.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace SelvoRo.UI
{
	public abstract class BaseScreen : MonoBehaviour
	{
		private Canvas canvas;

		public abstract bool Close();

		protected abstract Task PreShow();

		public async Task Show()
		{
			gameObject.SetActive(true);

			await PreShow();
		}

		public virtual async Task Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
