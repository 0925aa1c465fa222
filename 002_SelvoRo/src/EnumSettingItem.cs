/*
 * Fills a dropdown from an enum setting's entries in list order and writes the picked entry back.
 */
using System.Linq;
using TMPro;
using UnityEngine;

    public class EnumSettingItem : SettingItem
    {
        [SerializeField] private TMP_Text label;
        [SerializeField] private TMP_Dropdown input;

        public override void Setup(SettingAttributes attributes)
        {
            var data = attributes as EnumSettingAttributes;
            label.text = data.VerboseName;
            input.options = data.Values.Select(v => new TMP_Dropdown.OptionData(v.verbosedValue)).ToList();
            // The selected index is the position of the entry that matches the current value, or
            // -1 when none matches; the listener maps an index back to its entry.
            input.value = data.Values.FindIndex(v => v.value == data.GetValue<EnumSettingValue>().value);
            input.onValueChanged.AddListener(newValue => {
                data.SetValue(data.Values[newValue]);
            });
        }
    }
