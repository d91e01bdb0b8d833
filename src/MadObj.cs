using UnityEngine;

/// <summary>
/// Base of the modder-authored placeholders; Converter_MO registers them by name and type and turns them into game components.
/// </summary>
public class MadObj : MonoBehaviour
{
}
