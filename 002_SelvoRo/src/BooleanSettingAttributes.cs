/*
 * A yes/no setting; PlayerPrefsExt stores its value as the int 1 or 0 and reads it back as true
 * only for 1.
 */
using UnityEngine;
using UnityEngine.Events;

    public class BooleanSettingAttributes : ValuableSettingAttributes
    {
        public BooleanSettingAttributes(
            string name, 
            string verboseName, 
            string group, 
            string hint, 
            object defaultValue) : base(SettingType.BOOLEAN, name, verboseName, group, hint, defaultValue) { }
    }
