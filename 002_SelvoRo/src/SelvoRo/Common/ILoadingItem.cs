/*
 * Declares a three-state loading status and a load-and-free contract.
 */
using UnityEngine;

namespace SelvoRo.Common
{
  public enum LoadingState
  {
    Unloaded,
    Loaded,
    Loading
  }
  public interface ILoadingItem
  {
    public void Load();
    public void Free();
  }
}
