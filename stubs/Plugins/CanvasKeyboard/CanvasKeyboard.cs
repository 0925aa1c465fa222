// Stand-in for Canvas Keyboard (TalesFromTheRift): the on-screen keyboard that types into an input object.
using UnityEngine;

namespace TalesFromTheRift
{
    /// <summary>One keyboard at a time, placed on the given canvas; it types into inputObject.</summary>
    public class CanvasKeyboard : MonoBehaviour
    {
        public enum CanvasKeyboardType { ASCIICapable }

        public GameObject inputObject;
        public CanvasKeyboardType keyboardType;

        static CanvasKeyboard open;

        public static CanvasKeyboard Open(Canvas canvas, GameObject inputObject = null, CanvasKeyboardType keyboardType = CanvasKeyboardType.ASCIICapable)
        {
            Close();
            var keyboard = new GameObject("CanvasKeyboard");
            if (canvas != null) keyboard.transform.SetParent(canvas.transform, false);
            open = keyboard.AddComponent<CanvasKeyboard>();
            open.inputObject = inputObject;
            open.keyboardType = keyboardType;
            return open;
        }

        public static void Close()
        {
            if (open != null) Destroy(open.gameObject);
            open = null;
        }
    }
}
