/*
 * Keeps a process-wide list of registered settings and looks them up by name to read values and
 * attach change listeners. Each lookup takes the first entry with a matching name, so with
 * duplicate names the earliest registration wins. A name that is missing, or that belongs to a
 * setting without a value, causes a NullReferenceException.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public static class Settings
{
    public static bool IsInitialized { get; private set; }

    private static List<SettingAttributes> items = new();
    public static IReadOnlyList<SettingAttributes> Items => items;

    /// <summary>
    /// Only sets the flag; nothing in this class checks it.
    /// </summary>
    public static void MarkAsInitialized()
    {
        IsInitialized = true;
    }

    public static T Get<T>(string key)
    {
        return items
            .Where(i => i is ValuableSettingAttributes)
            .Cast<ValuableSettingAttributes>()
            .FirstOrDefault(i => i.Name == key)
            .GetValue<T>();
    }

    public static void RegisterSetting(SettingAttributes attrs)
    {
        items.Add(attrs);
    }

    public static void AddListener(string key, UnityAction<object, object> action, bool updateNow = false)
    {
        ValuableSettingAttributes attrs = items.FirstOrDefault(i => i.Name == key) as ValuableSettingAttributes;
        attrs.OnValueChanged.AddListener(action);
        if(updateNow)
            action(attrs.GetValue<object>(), attrs.GetValue<object>());
    }

    public static void ListenToAny(UnityAction action, params string[] keys)
    {
        foreach(string key in keys)
        {
            Debug.Log(key);
            (items.FirstOrDefault(i => i.Name == key) as ValuableSettingAttributes).OnValueChanged.AddListener((_, _) => action());
        }
    }

    public static void RemoveListener(string key, UnityAction<object, object> action)
    {
        (items.FirstOrDefault(i => i.Name == key) as ValuableSettingAttributes).OnValueChanged.RemoveListener(action);
    }

    public static void RemoveAllListeners(params string[] keys)
    {
        foreach(string key in keys)
        {
            (items.FirstOrDefault(i => i.Name == key) as ValuableSettingAttributes).OnValueChanged.RemoveAllListeners();
        }
    }
}
