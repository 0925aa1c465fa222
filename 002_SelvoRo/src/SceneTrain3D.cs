using SelvoRo.Desktop;
using UnityEngine;

namespace SelvoRo.UI
{
	/// <summary>
	/// Shows the current exhibit's model, turning it by itself and by the user's drags.
	/// </summary>
	public class SceneTrain3D : MonoBehaviour
	{
		public bool InfiniteRotation;
		public float RotationSpeed;
		public float PauseTime;
		public AssetLoadingPanel AssetLoadingPanel;

		public bool IsBusy => loading > 0;

		private GameObject model;
		private int loading;
		private int lastRequest;
		private float pauseLeft;

		/// <summary>
		/// Loads the model by its bundle name and puts a copy of it in place of the last one; only
		/// the latest request is shown.
		/// </summary>
		public async void ChangeTrain(string name)
		{
			var request = ++lastRequest;
			loading++;
			AssetLoadingPanel.Show();
			try
			{
				var prefab = await TrainsBundle.GetTrainByName(name);
				if (request != lastRequest) return;
				if (model) Destroy(model);
				model = Instantiate(prefab, transform);
				transform.rotation = Quaternion.identity;
			}
			finally
			{
				if (--loading == 0) AssetLoadingPanel.Hide();
			}
		}

		/// <summary>
		/// A turn by the user; the automatic rotation waits PauseTime seconds after it.
		/// </summary>
		public void Rotate(float degrees)
		{
			transform.Rotate(0f, degrees, 0f);
			pauseLeft = PauseTime;
		}

		private void Update()
		{
			if (pauseLeft > 0f)
				pauseLeft -= Time.deltaTime;
			else if (InfiniteRotation)
				transform.Rotate(0f, RotationSpeed * Time.deltaTime, 0f);
		}
	}
}
