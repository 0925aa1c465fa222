/*
 * Kinds of value a setting can hold, plus an action entry.
 */
using SelvoRo.Bundles;
using SelvoRo.Common;
using SelvoRo.Localization;
using UnityEngine;

public enum SettingType
{
  FLOAT,
  INT,
  STRING,
  BOOLEAN,
  ENUM,
  ACTION
}
