/*
 * Shows an int setting in a text field and saves edits once editing ends.
 */
using TMPro;
using UnityEngine;

    public class IntSettingItem : SettingItem
    {
        [SerializeField] private TMP_Text label;
        [SerializeField] private TMP_InputField input;

        public override void Setup(SettingAttributes attributes)
        {
            IntSettingAttributes data = attributes as IntSettingAttributes;
            label.text = data.VerboseName;
            input.text = data.GetValue<int>().ToString();
            input.onEndEdit.AddListener(newValue => {
                // Non-integer text such as 2.5 fails int.TryParse and leaves the setting
                // unchanged.
                if (int.TryParse(newValue, out var value))
                    data.SetValue(value);
            });
        }
    }
