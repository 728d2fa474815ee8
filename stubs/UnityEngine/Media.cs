// Stand-in for Unity's engine (UnityEngine): cameras, animators, audio (no sound device), renderers,
// materials, textures, sprites and canvas groups.
using System.Collections.Generic;

namespace UnityEngine;

public class Camera : Behaviour
{
    public float fieldOfView = 60;

    // The first enabled camera, active in the hierarchy, on an object tagged "MainCamera".
    public static Camera main
    {
        get
        {
            foreach (var c in EngineLoop.cameras)
                if (!c.destroyed && c.enabled && c.go.activeInHierarchy && c.go.tag == "MainCamera") return c;
            return null;
        }
    }
}

public class Animator : Behaviour
{
    readonly Dictionary<string, float> floats = new();
    readonly Dictionary<string, bool> bools = new();
    public float speed = 1;

    public void SetFloat(string name, float value) => floats[name] = value;

    // Moves toward value, by deltaTime / dampTime of the remaining distance.
    public void SetFloat(string name, float value, float dampTime, float deltaTime)
    {
        float cur = GetFloat(name);
        floats[name] = dampTime <= 0 ? value : cur + (value - cur) * Mathf.Min(1, deltaTime / dampTime);
    }

    public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
}

public class AudioClip : Object
{
    /// <summary>
    /// The length, channel count, frequency and stream arguments are ignored in this stub, so the
    /// clip holds only its name; Unity builds a clip with that many samples, channels and that
    /// frequency.
    /// </summary>
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
}

// No sound device: the clip played last is remembered.
public class AudioSource : Behaviour
{
    public AudioClip lastClip;

    public void PlayOneShot(AudioClip clip, float volumeScale = 1) => lastClip = clip;

    /// <summary>
    /// Does nothing in this stub; Unity creates a temporary audio source at the position, plays the
    /// clip on it and destroys it afterwards.
    /// </summary>
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }
}

public class Material : Object
{
    readonly Dictionary<int, float> floats = new();
    public Material(Shader shader) { }
    internal Material() { }
    public void SetFloat(int nameID, float value) => floats[nameID] = value;
    public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0;
}

public class Renderer : Component
{
    public bool enabled = true;
    public Material material { get; set; }
}

public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }

public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

public class Texture2D : Object
{
    readonly Color[] pixels;
    public int width { get; }
    public int height { get; }

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false)
    {
        this.width = width;
        this.height = height;
        pixels = new Color[width * height];
    }

    public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
    /// <summary>
    /// Coordinates out of range are always clamped to the edge here; Unity clamps or repeats them
    /// according to the texture's wrap mode.
    /// </summary>
    public Color GetPixel(int x, int y) => pixels[Mathf.Max(0, Mathf.Min(height - 1, y)) * width + Mathf.Max(0, Mathf.Min(width - 1, x))];

    // Four bytes a pixel, RGBA, rows from the bottom.
    public void LoadRawTextureData(byte[] data)
    {
        for (int i = 0; i < pixels.Length && i * 4 + 3 < data.Length; i++)
            pixels[i] = new Color(data[i * 4] / 255f, data[i * 4 + 1] / 255f, data[i * 4 + 2] / 255f, data[i * 4 + 3] / 255f);
    }

    public void Apply() { }
}

public sealed class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public Vector2 pivot { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
        new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
}

public class CanvasGroup : Behaviour
{
    float a = 1;
    public float alpha { get => a; set => a = Mathf.Clamp01(value); }
    public bool interactable = true, blocksRaycasts = true;
}
