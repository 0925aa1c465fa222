/*
 * Each frame while time is non-negative, shows the sprite at index (int)(time × frameRate). Once
 * that index passes the last frame, it holds the last frame and sets time back to −1. For example,
 * at 25 frames a second, 0.5 s shows frame 12.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SelvoRo.UI
{
	/// <summary>
	/// Plays its sprites on the Image, frameRate frames a second, once through.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class ImageSpriteAnimation : MonoBehaviour
	{
		[SerializeField] private Sprite[] frames;
		[SerializeField] private float frameRate = 25f;

		private float time = -1f;

		public void Play(float startTime)
		{
			time = startTime;
			Show();
		}

		private void Update()
		{
			if (time < 0f) return;
			time += Time.deltaTime;
			Show();
		}

		private void Show()
		{
			if (frames == null || frames.Length == 0) return;
			var frame = (int)(time * frameRate);
			if (frame >= frames.Length)
			{
				frame = frames.Length - 1;
				time = -1f;
			}

			GetComponent<Image>().sprite = frames[frame];
		}
	}
}
