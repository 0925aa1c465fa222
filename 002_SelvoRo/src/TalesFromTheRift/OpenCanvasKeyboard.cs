/*
 * Opens and closes a canvas keyboard in ASCII-capable mode. The input goes to inputObject, or to
 * this object when inputObject is unset or destroyed.
 */
using UnityEngine;

namespace TalesFromTheRift
{
  public class OpenCanvasKeyboard : MonoBehaviour
  {
    public Canvas CanvasKeyboardObject;
    public GameObject inputObject;

    public void OpenKeyboard()
    {
      CanvasKeyboard.Open(CanvasKeyboardObject, inputObject != null ? inputObject : gameObject, CanvasKeyboard.CanvasKeyboardType.ASCIICapable);
    }

    public void CloseKeyboard()
    {
      CanvasKeyboard.Close();
    }
  }
}
