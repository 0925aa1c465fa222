/*
 * A text setting whose value is converted with ToString and saved with PlayerPrefs.SetString.
 */
using UnityEngine;
using UnityEngine.Events;

    public class StringSettingAttributes : ValuableSettingAttributes
    {
        public StringSettingAttributes(
            string name, 
            string verboseName, 
            string group, 
            string hint, 
            object defaultValue) : base(SettingType.STRING, name, verboseName, group, hint, defaultValue) { }
    }
