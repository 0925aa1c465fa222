/*
 * Two texture resolution levels for VR content: 2K and 8K.
 */
using ModestTree;
using SelvoRo.Bundles;
using SelvoRo.Common;
using SelvoRo.Localization;
using UnityEngine;

namespace SelvoRo.VR
{
  public enum TextureQuality
  {
    Texture2K,
    Texture8K
  }
}
