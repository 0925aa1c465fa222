/*
 * List item showing a description and an optional sprite. It resizes the sprite's mask to fit the
 * image's aspect ratio inside the parent area, once the frame has ended.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
	public class ScrollItemWithImageAndText : MonoBehaviour
	{
		[SerializeField] private TMP_Text descriptionText;
		[SerializeField] private RectTransform maskTransform;

		[SerializeField] private Image pic;
		private Sprite img;


		[Inject]
		public void Construct([InjectOptional] Sprite image = null, [InjectOptional] string description = null)
		{
			descriptionText.text = description;
			this.img = image;
		}

		void Start()
		{
			StartCoroutine(InitImageAtEndOfFrame());
		}

		IEnumerator InitImageAtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
            InitImage();
		}

		private void InitImage()
		{
			pic.sprite = img;
			pic.preserveAspect = true;

			// A null sprite clears the image and leaves the mask size unchanged.
			if (img == null) return;

			var maskSize = (maskTransform.parent as RectTransform).sizeDelta;
			var maskRatio = maskSize.x / maskSize.y;
			var imgRatio = img.texture.width / (float)img.texture.height;

			var h = maskSize.y;
			var w = maskSize.x;

			// An image wider than the area fills the width. With a 400×300 parent, an 800×400
			// image gives a 400×200 mask, and a 300×600 image gives a 150×300 mask.
			if (imgRatio > maskRatio)
			{
				h = maskSize.x / imgRatio;
			}
			else
			{
				w = maskSize.y * imgRatio;
			}

			maskTransform.sizeDelta = new Vector2(w, h);
		}
	}
}
