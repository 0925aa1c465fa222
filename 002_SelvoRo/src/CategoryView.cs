/*
 * Shows one exhibit group's name beside a toggle and raises OnSelected with itself whenever the
 * toggle turns on; turning it off raises nothing.
 */
using SelvoRo.Exhibits;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public class CategoryView : MonoBehaviour
{
	[SerializeField] TMP_Text nameText;
	[SerializeField] CustomToggle toggle;

	public UnityEvent<CategoryView> OnSelected;
	public ExhibitGroup CurrentInfo { get; private set; }
	public bool IsReady;

	void Start()
	{
		// Rebuilds the parent layout at once so the sizes fit the name text.
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
	}

	[Inject]
	public void Construct([InjectOptional] ExhibitGroup info)
	{
		CurrentInfo = info;
		nameText.text = info.Name;
		// The toggle is reset before the listener is attached, so this initial state change never
		// reaches OnSelected.
		Deselect();
		toggle.onValueChanged.AddListener((value) =>
		{
			if(value)
				OnSelected.Invoke(this);
		});
	}

	public void Select()
	{
		toggle.isOn = true;
	}

	public void Deselect()
	{
		toggle.isOn = false;
	}
}
