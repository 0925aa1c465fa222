/*
 * Binds an action setting to a button: clicking runs the setting's Action, and the button's child
 * text shows VerboseName.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

    public class ActionSettingItem : SettingItem
    {
        [SerializeField] private Button button;
        public override void Setup(SettingAttributes attributes)
        {
            ActionSettingAttributes data = attributes as ActionSettingAttributes;
            button.onClick.AddListener(data.Action);
            button.GetComponentInChildren<TMP_Text>().text = data.VerboseName;
        }
    }
