/*
 * Base for settings that hold a value. Reads come from an override, a cache or PlayerPrefs, in
 * that order. Writes update the cache and PlayerPrefs, then raise OnValueChanged.
 */
using System;
using UnityEngine.Events;

    public abstract class ValuableSettingAttributes : SettingAttributes
    {
        public UnityEvent<object, object> OnValueChanged = new UnityEvent<object, object>();
        private object overridedValue;
        private object cachedValue;
        private bool hasCachedValue;
        private bool isValueOverrided;

        public bool IsValueOverrided { get => isValueOverrided; }

        public ValuableSettingAttributes(SettingType type, string name, string verboseName, string group, string hint, object defaultValue) 
            : base(type, name, verboseName, group, hint)
        {
            // Only a missing key receives the default, so a value saved earlier survives restarts.
            if(!UnityEngine.PlayerPrefs.HasKey(name))
                SetValue(defaultValue);
        }

        public virtual T GetValue<T>()
        {
            if (isValueOverrided)
                return (T)overridedValue;

            if (!hasCachedValue)
            {
                // hasCachedValue is set only by SetValue, so until then each read goes back to
                // PlayerPrefs.
                cachedValue = (T)PlayerPrefsExt.Get(Type, Name);
            }
            
            return (T)cachedValue;
        }

        public virtual void SetValue(object value)
        {
            if (isValueOverrided)
                throw new Exception($"{Name} value is overrided by command line arguments");

            var oldValue = GetValue<object>();
            // Equality compares the boxed values, so writing 3 over a stored 3 neither saves nor
            // raises the event.
            if (Equals(oldValue, value))
                return;

            cachedValue = value;
            hasCachedValue = true;
            PlayerPrefsExt.Set(Type, Name, cachedValue);
            
            OnValueChanged.Invoke(oldValue, value);
        }

        /// <summary>
        /// Once overridden, reads return newValue and SetValue throws.
        /// </summary>
        public void OverrideValue(object newValue)
        {
            overridedValue = newValue;
            isValueOverrided = true;
        }
    }
