/*
 * Defines a choice setting whose entries pair a stored int with display text. Only the chosen
 * entry's int is stored in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

    [Serializable]
    public struct EnumSettingValue { 
        public int value;
        public string verbosedValue;
        public string description;
        public UnityEngine.Object userData;

        public EnumSettingValue(int value, string verbosedValue, string description = "", UnityEngine.Object userData = null)
        {
            this.value = value;
            this.verbosedValue = verbosedValue;
            this.description = description;
            this.userData = userData;
        }
    }

    public class EnumSettingAttributes : ValuableSettingAttributes
    {
        public List<EnumSettingValue> Values;

        public EnumSettingAttributes(
            string name, 
            string verboseName,
            string group, 
            string hint,
            List<EnumSettingValue> values, 
            object defaultValue) : base(SettingType.ENUM, name, verboseName, group, hint, defaultValue)
        { 
            Values = values;
        }

        public override T GetValue<T>()
        {
            var value = base.GetValue<int>();
            // Maps the stored int back to the first entry with that value; if none matches, Find
            // returns a default entry. With entries 1 and 2 and a stored 2, the entry for 2 is
            // returned.
            return (T)(object)Values.Find(v => v.value == value);
        }

        public override void SetValue(object value)
        {
            // Expects an EnumSettingValue and keeps only its int.
            var val = (EnumSettingValue)value;
            base.SetValue(val.value);
        }
    }
