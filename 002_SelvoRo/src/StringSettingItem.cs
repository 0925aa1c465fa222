/*
 * Settings row for a text value: shows the setting's name and current value, and writes the edited
 * text back to the setting when editing ends.
 */
using SelvoRo.Exhibits;
using TMPro;
using UnityEngine;

public class StringSettingItem : SettingItem
{
	[SerializeField] TMP_Text label;
	[SerializeField] TMP_InputField input;
	
	public override void Setup(SettingAttributes attributes)
	{
		var data = attributes as StringSettingAttributes;
		label.text = data.VerboseName;
		input.text = data.GetValue<string>();
		// The value is saved only when editing ends, not on every keystroke.
		input.onEndEdit.AddListener(newValue =>
		{
			data.SetValue(newValue);
		});
	}
}
