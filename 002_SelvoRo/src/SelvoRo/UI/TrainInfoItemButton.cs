using System;
using TMPro;
using UnityEngine;
using SelvoRo.Content;
using UnityEngine.UI;
using Zenject;
using SelvoRo.Exhibits;
using SelvoRo.Utils;

namespace SelvoRo.UI
{
	public class TrainInfoItemButton : MonoBehaviour
	{
		[SerializeField] private TMP_Text nameText;
		[SerializeField] private TMP_Text typeText;

		[SerializeField] private RawImage img;
		[SerializeField] private GameObject dots;

		[Inject] private ContentService contentService;

		private RectTransform rectTransform;

		public ExhibitInfoShort Item { get; set; }

		/// <summary>
		/// Async void: the texture may arrive after the button is destroyed or reused for another
		/// item, so it is applied only to a live img still showing this item.
		/// </summary>
		private async void UpdateInfo(ExhibitInfoShort item)
		{
			Item = item;
			// The dots stay visible until a texture loads, so a failed load leaves them showing.
			dots.gameObject.SetActive(true);
			nameText.text = item.Name;
			typeText.text = item.Type;

			var texture = await contentService.GetTexture(item.Icon);

			if (img && texture && Item == item)
			{
				img.color = Color.white;
				img.texture = texture;
				img.SizeToParent();
				dots.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Reloads the stored item, and does nothing if none was ever set.
		/// </summary>
		public void UpdateInfo()
		{
			if (Item != null)
			{
				UpdateInfo(Item);
			}
		}
	}
}
