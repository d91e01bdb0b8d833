using UnityEngine;

/// <summary>
/// Base of the mod-facing Effect_DebrisGenerator; nothing reads members of its own.
/// </summary>
public class Debris_Generator : MonoBehaviour
{
}
