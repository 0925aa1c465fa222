/*
 * Contract for list rows: exposes their transform and object and refreshes from an untyped item.
 */
using SelvoRo.Maps;
using SelvoRo.UI;
using UnityEngine;
using Zenject;

namespace SelvoRo.UI
{
  public interface IDynamicListViewItem
  {
    RectTransform RectTransform { get; }
    GameObject GameObject { get; }
    void UpdateInfo(object item);
  }
}
