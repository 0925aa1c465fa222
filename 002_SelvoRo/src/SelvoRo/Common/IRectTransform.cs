/*
 * Lets implementers expose their Unity RectTransform through one read-only property.
 */
using UnityEngine;

namespace SelvoRo.Common
{
  public interface IRectTransform
  {
    RectTransform RectTransform { get; }
  }
}
