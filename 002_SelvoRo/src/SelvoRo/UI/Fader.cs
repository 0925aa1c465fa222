/*
 * Fades a full-screen image in or out over 0.3 seconds. FadeIn activates the image and raises
 * alpha from 0 to 1. FadeOut lowers it from 1 to 0 and deactivates the image when done.
 */
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SelvoRo.UI {
	public class Fader : MonoBehaviour {
		[SerializeField] private Image fadeImage;
		private float duration = 0.3f;
		private Color fadeColor => fadeImage.color;

		public async Task FadeIn() {
			fadeImage.gameObject.SetActive(true);
			SetAlpha( 0f );
			var tween = fadeImage.DOFade( 1f, duration ).SetEase( Ease.InOutCirc );
			// Polls every millisecond and ends when the tween completes or is killed.
			while ( tween.IsActive() && !tween.IsComplete() ) {
				await Task.Delay( 1 );
			}
		}

		public async Task FadeOut(){
			SetAlpha( 1f );
			var  tween = fadeImage.DOFade( 0f, duration ).SetEase( Ease.InOutCirc ).OnComplete( () => {
				fadeImage.gameObject.SetActive( false );
			} );
			
			while ( tween.IsActive() && !tween.IsComplete() ) {
				await Task.Delay( 1 );
			}
		}

		public void SetAlpha (float alpha) {
			fadeImage.color = new Color( fadeColor.r, fadeColor.g, fadeColor.b, alpha );
		}
	}
}
