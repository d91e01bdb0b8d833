/*
 * Holds per-frame values for a compute shader; Apply copies each field into the shader uniform of
 * the same name, so names must match the shader's.
 */
using UnityEngine;

class ConstantBufferVariable
{
    public int FrameIndex;
    public Vector2 FrameOffset;
    public float GrainStrange;
    public float VignetteStrange;

    public static void Apply(ComputeShader shader, ConstantBufferVariable buffer)
    {
        shader.SetInt("FrameIndex", buffer.FrameIndex);
        shader.SetVector("FrameOffset", buffer.FrameOffset);
        shader.SetFloat("GrainStrange", buffer.GrainStrange);
        shader.SetFloat("VignetteStrange", buffer.VignetteStrange);
    }
}
