/*
 * Point-of-interest kinds, numbered from 1 so no kind equals the default 0.
 */
using SelvoRo.Localization;
using UnityEngine;

namespace SelvoRo.VR
{
  public enum POIType
  {
    Description = 1,
    Photo = 2,
    Arscenario = 3,
    MainPoint = 4
  }
}
