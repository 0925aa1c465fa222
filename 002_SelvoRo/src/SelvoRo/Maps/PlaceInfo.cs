/*
 * Enumerates kinds of visitor services on a map and categories of map objects.
 */
using UnityEngine;

namespace SelvoRo.Maps
{
  public enum ServiceType
  {
    Cafe, Wc, Shop, Cash,
    Child_center,
    Cloak_room,
    Disabled_toilet,
    Elevator,
    Changing_room,
    Exit
  }

  public enum MapObjectType { Service, Exhibit, Other }
}
