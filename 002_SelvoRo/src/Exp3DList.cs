/*
 * Fills content with one button per short exhibit whose full record has a 3D model, after
 * destroying the previous buttons. Clicking a button sets that exhibit as current, hides the list
 * and raises OnChanged. Show needs Construct to have run first, because it reads both injected
 * services.
 */
using SelvoRo.Common;
using SelvoRo.Exhibits;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
	/// <summary>
	/// Picker of the exhibits that have a 3D model; a pick makes that exhibit the current one.
	/// </summary>
	public class Exp3DList : MonoBehaviour
	{
		[SerializeField] private TrainInfoItemButton itemPrefab;
		[SerializeField] private Transform content;

		public UnityEvent OnChanged = new UnityEvent();

		private ExhibitsService exhibitsService;
		private PrefabCreator prefabCreator;

		[Inject]
		public void Construct(ExhibitsService exhibitsService, PrefabCreator prefabCreator)
		{
			this.exhibitsService = exhibitsService;
			this.prefabCreator = prefabCreator;
		}

		public void Show()
		{
			gameObject.SetActive(true);
			// Destroy takes effect at the end of the frame, so the old children still sit under
			// content while the new items are added.
			foreach (Transform old in content)
				Destroy(old.gameObject);

			foreach (var info in exhibitsService.ShortExhibits)
			{
				if (!exhibitsService.GetExhibitById(info.Id).Has3DModel) continue;
				var item = prefabCreator.Create(itemPrefab, content);
				item.Item = info;
				item.GetComponent<Button>().onClick.AddListener(() =>
				{
					exhibitsService.SetCurrentTrainInfo(info);
					Hide();
					OnChanged.Invoke();
				});
				item.UpdateInfo();
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
