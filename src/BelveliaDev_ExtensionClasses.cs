/*
 * Holds one Vector2 extension method that assigns a Vector3's x and y to its Vector2 parameter.
 */
using UnityEngine;

public static class BelveliaDev_ExtensionClasses
{

    public static void FromVector3(this Vector2 vector2, Vector3 vector3)
    {
        vector2.x = vector3.x;
        vector2.y = vector3.y;
    }

}
