/*
 * Severity levels ordered from no logging to verbose output.
 */
using UnityEngine;
using SelvoRo.Localization;
using SelvoRo.Bundles;


public enum LogLevel
{
  NONE,
  ERROR,
  WARNING,
  VERBOSE
}
