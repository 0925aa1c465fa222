/*
 * Shows the current exhibit's blueprint photos in a carousel, and fades the panel out and
 * deactivates it when the close button is pressed.
 */
using DG.Tweening;
using SelvoRo.Exhibits;
using SelvoRo.UI;
using UnityEngine;
using Zenject;

public class BlueprintsPanel : MonoBehaviour
{
	[SerializeField] UnityEngine.UI.Button closeButton;
	[SerializeField] PhotoCarousel carousel;
	
	ExhibitsService exhibitsService;

	[Inject]
	void Construct(ExhibitsService exhibitsService)
	{
		this.exhibitsService = exhibitsService;
	}

	
	void Awake()
	{
		closeButton.onClick.AddListener(Hide);
	}

	public void Refill()
	{
		// Clearing first keeps photos from a previously shown exhibit out of the carousel.
		carousel.Clear();
		carousel.Fill(exhibitsService.CurrentExhibit.BlueprintsInfos);
	}
	
	public void Hide()
	{
		var alpha = 1f;
		// Tweens a local float from 1 to 0 over half a second; onUpdate copies it into the
		// CanvasGroup alpha, and the panel turns off only when the fade completes.
		Tween tween = DOTween.To(() => alpha, (float v) => alpha = v, 0f, 0.5f);
		tween.onUpdate += () =>
		{
			GetComponent<CanvasGroup>().alpha = alpha;
		};
		tween.onComplete += () =>
		{
			gameObject.SetActive(false);
		};
	}
}
