/*
 * Maps setting types onto Unity PlayerPrefs, which stores only floats, ints and strings. The
 * generic pair handles those three types directly. The SettingType overloads send INT and ENUM to
 * int storage and keep BOOLEAN as the int 1 or 0. Any other type throws ArgumentException.
 */
using System;

    public static class PlayerPrefsExt
    {
        public static T Get<T>(string key)
        {
            if(typeof(T) == typeof(float))
                return (T)Convert.ChangeType(UnityEngine.PlayerPrefs.GetFloat(key), typeof(T));
            if(typeof(T) == typeof(int))
                return (T)Convert.ChangeType(UnityEngine.PlayerPrefs.GetInt(key), typeof(T));
            if(typeof(T) == typeof(string))
                return (T)Convert.ChangeType(UnityEngine.PlayerPrefs.GetString(key), typeof(T));
            
            throw new ArgumentException("Wrong PlayerPrefs type");
        }

        public static void Set<T>(string key, object value)
        {
            if(typeof(T) == typeof(float))
            {
                UnityEngine.PlayerPrefs.SetFloat(key, Convert.ToSingle(value));
                return;
            }
            if(typeof(T) == typeof(int))
            {
                // Convert.ToInt32 rounds rather than truncates: 2.6 is stored as 3, and 2.5 as 2.
                UnityEngine.PlayerPrefs.SetInt(key, Convert.ToInt32(value));
                return;
            }
            if(typeof(T) == typeof(string))
            {
                // A null value throws at ToString.
                UnityEngine.PlayerPrefs.SetString(key, value.ToString());
                return;
            }

            throw new ArgumentException("Wrong PlayerPrefs type");
        }

        public static object Get(SettingType type, string key)
        {
            // For BOOLEAN, only a stored 1 reads as true; 0 or any other int reads as false.
            return type switch
            {
                SettingType.FLOAT => Get<float>(key),
                SettingType.INT or SettingType.ENUM => Get<int>(key),
                SettingType.STRING => Get<string>(key),
                SettingType.BOOLEAN => (Get<int>(key) == 1),
                _ => throw new ArgumentException("Wrong PlayerPrefs type"),
            };
        }

        public static void Set(SettingType type, string key, object value)
        {
            switch (type)
            {
                case SettingType.FLOAT:
                    Set<float>(key, value);
                    break;
                case SettingType.INT or SettingType.ENUM:
                    Set<int>(key, value);
                    break;
                case SettingType.STRING:
                    Set<string>(key, value);
                    break;
                case SettingType.BOOLEAN:
                    // The value must be a bool; it is stored as 1 or 0.
                    Set<int>(key, (bool)value ? 1 : 0);
                    break;
                default:
                    throw new ArgumentException("Wrong PlayerPrefs type");
            }
        }
    }
