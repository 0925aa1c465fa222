/*
 * Binds a boolean setting to a labelled toggle and writes each change of the toggle back into the
 * setting.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

    public class BooleanSettingItem : SettingItem
    {
        [SerializeField] private TMP_Text label;
        [SerializeField] private Toggle input;

        public override void Setup(SettingAttributes attributes)
        {
            BooleanSettingAttributes data = attributes as BooleanSettingAttributes;
            label.text = data.VerboseName;
            // Assigned before the listener exists, so loading the stored value does not call
            // SetValue.
            input.isOn = data.GetValue<bool>();
            input.onValueChanged.AddListener((bool newValue) => {
                data.SetValue(newValue);
            });
        }
    }
