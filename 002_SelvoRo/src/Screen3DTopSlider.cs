using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SelvoRo.UI
{
	/// <summary>
	/// A strip pulled down by dragging: released past completeDistance it raises OnComplete,
	/// otherwise it goes back up.
	/// </summary>
	public class Screen3DTopSlider : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		[SerializeField] private float completeDistance = 540f;

		public UnityEvent OnComplete = new UnityEvent();

		private RectTransform Rect => (RectTransform)transform;

		public void OnDrag(PointerEventData eventData)
		{
			Rect.anchoredPosition = new Vector2(0f, Mathf.Clamp(Rect.anchoredPosition.y + eventData.delta.y, -completeDistance, 0f));
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (Rect.anchoredPosition.y <= -completeDistance)
				OnComplete.Invoke();
			else
				Rect.anchoredPosition = Vector2.zero;
		}
	}
}
