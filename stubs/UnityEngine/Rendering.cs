// Stand-in for the Unity engine (rendering: Shader, Material, Texture, Renderer, Camera), not the engine
// itself: written for this project. Nothing is drawn; these types only hold state that code and tests read.
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Holds material, texture and renderer state in memory and draws nothing; Shader.Find here makes a
/// shader for any name, where Unity gives null for a name it cannot find.
/// </summary>
public sealed class Shader : Object
{
    private static readonly Dictionary<string, Shader> cache = new Dictionary<string, Shader>();

    private Shader(string name) => this.name = name;

    public static Shader Find(string name) => cache.TryGetValue(name, out var s) ? s : cache[name] = new Shader(name);
}

public class Material : Object
{
    // Property values by name: float (ints are stored as floats, as in Unity), Color or Texture.
    private readonly Dictionary<string, object> values = new();

    public Material(Shader shader) => this.shader = shader;
    public Material(Material source) => (shader, name, values) = (source.shader, source.name, new(source.values));

    public Shader shader { get; set; }
    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

    public void SetFloat(string name, float value) => values[name] = value;
    public float GetFloat(string name) => values.GetValueOrDefault(name) is float f ? f : 0f;
    public void SetInt(string name, int value) => values[name] = (float)value;
    public int GetInt(string name) => (int)GetFloat(name);
    public void SetColor(string name, Color value) => values[name] = value;
    public Color GetColor(string name) => values.GetValueOrDefault(name) is Color c ? c : Color.white;
    public void SetTexture(string name, Texture value) => values[name] = value;
    public Texture GetTexture(string name) => values.GetValueOrDefault(name) as Texture;
    /// <summary>
    /// True only for a property set on this material or its source, where Unity asks the shader.
    /// </summary>
    public bool HasProperty(string name) => values.ContainsKey(name);
}

public enum TextureFormat
{
    Alpha8 = 1,
    RGBA32 = 4
}

public class Texture : Object
{
    public int width { get; protected set; }
    public int height { get; protected set; }
}

public class Texture2D : Texture
{
    private byte[] data;

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
    {
        (this.width, this.height, format) = (width, height, textureFormat);
        data = new byte[width * height * (textureFormat == TextureFormat.Alpha8 ? 1 : 4)];
    }

    public TextureFormat format { get; }

    public void LoadRawTextureData(byte[] data) => this.data = (byte[])data.Clone();
    public byte[] GetRawTextureData() => (byte[])data.Clone();
    public void Apply() { }
}

public class Renderer : Component
{
    [SerializeField] private bool m_Enabled = true;
    public Material sharedMaterial;
    [System.NonSerialized] private Material ownMaterial;

    public bool enabled { get => m_Enabled; set => m_Enabled = value; }

    // First use per renderer swaps sharedMaterial for a copy this renderer owns, as Unity does.
    public Material material
    {
        get
        {
            if (ownMaterial is null || !ReferenceEquals(ownMaterial, sharedMaterial))
            {
                ownMaterial = sharedMaterial is null ? new Material((Shader)null) : new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                sharedMaterial = ownMaterial;
            }
            return ownMaterial;
        }
        set => sharedMaterial = ownMaterial = value;
    }
}

public class MeshRenderer : Renderer { }

public class SkinnedMeshRenderer : Renderer
{
    [SerializeField] private List<float> blendShapeWeights = new List<float>();

    public void SetBlendShapeWeight(int index, float value)
    {
        // Any index grows the list with zeros, where Unity keeps to the mesh's blend shape count.
        while (blendShapeWeights.Count <= index)
            blendShapeWeights.Add(0f);
        blendShapeWeights[index] = value;
    }

    public float GetBlendShapeWeight(int index) => index >= 0 && index < blendShapeWeights.Count ? blendShapeWeights[index] : 0f;
}

public class Camera : Behaviour
{
    // First enabled Camera on an active scene object (the stand-in has no tags).
    public static Camera main => EngineLoop.FindAll<Camera>().Find(c => c.enabled);
}
