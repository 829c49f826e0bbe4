// Stand-in for UnityEngine's asset types (Texture2D, Sprite, Material, Shader, Font, TextAsset, ScriptableObject,
// AnimationClip, RuntimeAnimatorController): plain holders of what the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        byte[] data;

        /// <summary>
        /// Gives RGB24 without mipmaps, unlike Unity's two-argument constructor, which makes RGBA32
        /// with mipmaps.
        /// </summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGB24, false) { }

        /// <summary>
        /// The format and mip chain are ignored, so every pixel always takes three bytes.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Resize(width, height); }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            data = new byte[width * height * 3];
            return true;
        }

        // There is no rendered screen: the pixels read are black.
        public void ReadPixels(Rect source, int destX, int destY) { Array.Clear(data, 0, data.Length); }
        /// <summary>
        /// Does nothing here, whereas Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public byte[] GetRawTextureData() { return (byte[])data.Clone(); }
        public void LoadRawTextureData(byte[] raw) { data = (byte[])raw.Clone(); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, whereas Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) { }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color v) ? v : new Color(0f, 0f, 0f, 0f); }

        public void CopyPropertiesFromMaterial(Material source)
        {
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }
    }

    public sealed class Font : Object
    {
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public class ScriptableObject : Object
    {
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
}
