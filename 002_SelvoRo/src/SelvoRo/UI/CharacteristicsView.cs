using DG.Tweening;
using SelvoRo.Train;
using SelvoRo.UI.Desktop;
using TMPro;
using UnityEngine;
using Zenject;

namespace SelvoRo.UI {
	/// <summary>
	/// Characteristic coupe's info piece view
	/// </summary>
	public class CharacteristicsView : MonoBehaviour {
        #region Injected fields
        [SerializeField] private TMP_Text title;
        [SerializeField] private TMP_Text text;
        [SerializeField] private bool applyAnimation = true;
        [SerializeField] private RectTransform animPart;
        private Tweener tween;
		#endregion

        /// <summary>
        /// Function which injects info into characteristics
        /// </summary>
        /// <param name="ch">Characteristic pair struct, holds both title and text info</param>
		[Inject]
		public void Construct ([InjectOptional] CharacteristicPair ch) {
			if (ch == null) {
				return;
			}

			UpdateFromData( ch );
		}

		/// <summary>
		/// Public function to manually update info in the component
		/// </summary>
		/// <param name="ch">Characteristic pair struct, holds both title and text info</param>
		public void UpdateFromData (CharacteristicPair ch) {
			// A running count-up would keep writing the old number, so new data restarts it.
			ResetAnimation();
			title.text = ch.Characteristic;
			text.text = ch.Value;

			Animate();
		}

        /// <summary>
        /// Animates info part of a component (text)
        /// </summary>
        public void Animate() {
	        // A running animation is left to finish instead of restarting.
	        if (tween != null && tween.IsActive() && tween.IsPlaying()) {
		        return;
	        }
	        
	        if (animPart == null) {
		        return;
	        }
	        
	        if (!applyAnimation) return;

	        // Kills any paused or finished tween before a new one is created.
	        ResetAnimation();

            animPart.anchoredPosition = Vector2.zero;
            var targetPosX = -101.31f;
	        var alpha = 0f;
	        // Only integer values count up; other text is shown as is while the panel slides.
	        var animateText = int.TryParse( text.text, out var targetTextValue );
            tween = DOTween.To(() => alpha, a => alpha = a, 1f, 2f)
				.SetEase(Ease.InOutSine)
				.OnUpdate(() => {
					// The object may be destroyed mid-tween, so the tween stops itself.
					if (animPart == null) {
						tween.Kill();
						return;
					}
					var animPartPos = animPart.anchoredPosition;
					animPartPos.x = targetPosX * alpha;
					animPart.anchoredPosition = animPartPos;
					if (animateText) {
						// CeilToInt makes the counter reach exactly the target when alpha hits 1.
						text.text = Mathf.CeilToInt(targetTextValue * alpha).ToString();
					}
				});
        }

        /// <summary>
        /// Immediately resets animated element to original state.
        /// If original animation is looped, most, likely there will be no changes.
        /// </summary>
        public void ResetAnimation() {
	        tween?.Kill();
        }

        /// <summary>
        /// Unity callback, calls when destroyed. Kills animations of this object.
        /// </summary>
        private void OnDestroy () => ResetAnimation();
    }
}
