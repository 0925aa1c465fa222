/*
 * Holds a single version string under the desktop field.
 */
using UnityEngine;

public struct VersionData
{
  public string desktop;
}
