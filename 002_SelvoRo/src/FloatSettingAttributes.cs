/*
 * A numeric setting holding a float, which PlayerPrefsExt saves and reads through
 * PlayerPrefs.SetFloat and GetFloat.
 */
using UnityEngine;
using UnityEngine.Events;

    public class FloatSettingAttributes : ValuableSettingAttributes
    {
        public FloatSettingAttributes(
            string name, 
            string verboseName, 
            string group, 
            string hint, 
            object defaultValue
            ) : base(SettingType.FLOAT, name, verboseName, group, hint, defaultValue) { }
    }
