/*
 * A whole-number setting saved as a PlayerPrefs int, the same storage that ENUM settings use.
 */
using UnityEngine;
using UnityEngine.Events;

    public class IntSettingAttributes : ValuableSettingAttributes
    {
        public IntSettingAttributes(
            string name, 
            string verboseName, 
            string group, 
            string hint, 
            object defaultValue) : base(SettingType.INT, name, verboseName, group, hint, defaultValue) { }
    }
