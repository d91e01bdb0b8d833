/*
 * Logs warnings about mesh data that is inconsistent or cannot be read, and never changes the
 * mesh. ScanMesh casts the object to Mesh and returns after logging if the cast fails. It then
 * checks that each per-vertex attribute array has vertexCount entries. Separate try blocks check
 * triangle indices and vertex and bounds values, so a read failure in one block still lets the
 * other run.
 */
using System.Linq;
using UnityEngine;

public static class Dev_MeshRuntimeSanity
{
    public static void ScanMesh(Object inObj, string context = "")
    {
        var mesh = inObj as Mesh;
        Debug.Log("T " + inObj.name + ": " + mesh);
        if (!mesh)
            return;

        int v = mesh.vertexCount;
        if (v <= 0) Debug.LogWarning(context + ": vertexCount <= 0");

        // A missing array becomes length 0, which CheckLen skips; with 24 vertices, 24 normals is
        // silent and 12 normals warns.
        CheckLen(context, "normals", mesh.normals?.Length ?? 0, v);
        CheckLen(context, "tangents", mesh.tangents?.Length ?? 0, v);
        CheckLen(context, "uv", mesh.uv?.Length ?? 0, v);
        CheckLen(context, "uv2", mesh.uv2?.Length ?? 0, v);
        CheckLen(context, "colors", mesh.colors?.Length ?? 0, v);

        // Triangles: may throw if not readable
        try
        {
            var tris = mesh.triangles; // throws if isReadable==false or data missing
            if (tris.Length % 3 != 0)
                Debug.LogWarning(context + ": triangles length not multiple of 3");

            // Valid indices run from 0 to v-1; with v = 4, an index of 4 triggers the warning.
            if (tris.Any(t => t < 0 || t >= v))
                Debug.LogWarning(context + ": triangle index out of range");
        }
        catch
        {
            Debug.LogWarning(context + ": triangles not accessible (isReadable off + compression?)");
        }

        // Vertices / bounds: also may throw if not readable
        try
        {
            var vs = mesh.vertices; // same accessibility rules as triangles
            if (vs.Any(p => !IsFinite(p)))
                Debug.LogWarning(context + ": NaN/Inf in vertices");

            var b = mesh.bounds;
            if (!IsFinite(b.center) || !IsFinite(b.extents))
                Debug.LogWarning(context + ": NaN/Inf in bounds");
        }
        catch
        {
            Debug.LogWarning(context + ": vertices not accessible (isReadable off + compression?)");
        }
    }

    /// <summary>
    /// A length of 0 means the channel is absent, so only a non-empty array of the wrong size is
    /// reported.
    /// </summary>
    private static void CheckLen(string ctx, string name, int len, int v)
    {
        if (len != 0 && len != v)
            Debug.LogWarning($"{ctx}: {name}.Length {len} != vertexCount {v}");
    }

    private static bool IsFinite(Vector3 p) => IsFinite(p.x) && IsFinite(p.y) && IsFinite(p.z);
    /// <summary>
    /// Public so callers can test single floats; both NaN and either infinity count as non-finite.
    /// </summary>
    public static bool IsFinite(float f) => !float.IsNaN(f) && !float.IsInfinity(f);
}
