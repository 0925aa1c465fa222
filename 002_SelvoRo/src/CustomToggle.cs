using UnityEngine.UI;

/// <summary>
/// The toggle of a category in the exhibit list.
/// </summary>
public class CustomToggle : Toggle
{
}
