/*
 * A serializable post effect built around a shader. Its material is created on the first read of
 * Mat. The material is named from the resources folder, then the RenderTexturePath that a subclass
 * supplies, then "/Source".
 */
using System;
using UnityEngine;

[Serializable]
public class PhysicalPostEffect
{
    [SerializeField]
    protected Shader shader;

    private const string RESOURCES_PATH = "PostEffects/";

    protected Material mat;
    protected virtual string RenderTexturePath { get; }
    public string name => shader.name;

    protected virtual void Setup()
    {
        Debug.Log("Remember to implement Setup method if needed");
    }

    protected Material Mat
    {
        get
        {
            if (mat == null)
            {
                mat = new Material(shader);
                mat.name = RESOURCES_PATH + RenderTexturePath + "/Source";
            }

            return mat;
        }
    }
}
