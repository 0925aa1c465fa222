/*
 * Shows a float setting in a text field and saves edits once editing ends.
 */
using TMPro;
using UnityEngine;


    public class FloatSettingItem : SettingItem
    {
        [SerializeField] private TMP_Text label;
        [SerializeField] private TMP_InputField input;

        public override void Setup(SettingAttributes attributes)
        {
            FloatSettingAttributes data = attributes as FloatSettingAttributes;
            label.text = data.VerboseName;
            input.text = data.GetValue<float>().ToString();
            input.onEndEdit.AddListener(newValue => {
                // Text that does not parse as a float is ignored, and the stored value stays as it
                // was.
                if (float.TryParse(newValue, out var value))
                    data.SetValue(value);
            });
        }
    }
