/*
 * Base for UI rows that bind themselves to a setting description through Setup.
 */
using UnityEngine;

    public abstract class SettingItem : MonoBehaviour
    {
        public abstract void Setup(SettingAttributes attributes);
    }
