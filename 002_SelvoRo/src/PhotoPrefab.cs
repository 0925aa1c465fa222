/*
 * Stores the photo info injected into a carousel item and starts a spin on its loading indicator.
 */
using DG.Tweening;
using SelvoRo.Common;
using SelvoRo.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PhotoPrefab : MonoBehaviour
{
	[SerializeField] Image photo;
	[SerializeField] RectTransform loading;
	public PhotoInfo CurrentInfo { get; private set; }

	[Inject]
	public void Construct([InjectOptional] PhotoInfo info, ResourceService resourceService, ScreensService screensService)
	{
		// SetRelative adds 360 degrees on Z to the current rotation over 2 seconds, and
		// FastBeyond360 keeps the full turn from counting as no rotation.
		loading.DOLocalRotate(new Vector3(0f,0f,360f), 2, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear);
		CurrentInfo = info;
		loading.gameObject.SetActive(true);
	}
}
