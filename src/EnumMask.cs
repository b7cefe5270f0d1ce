using UnityEngine;

/// <summary>
/// This creates a Toggle Drop down menu on the inspector instead of a Selected Position Dropdown Menu in the inspector
/// </summary>
public class EnumMask : PropertyAttribute
{
}
