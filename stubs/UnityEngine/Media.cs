// A plain stand-in for the Unity engine: textures (decoded and encoded with StbImageSharp and
// StbImageWriteSharp), sprites, silent audio, and the rendering types that draw nothing.
using System;
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int mWidth, mHeight;
        public int width => mWidth;
        public int height => mHeight;
    }

    public class RenderTexture : Texture { }

    /// <summary>RGBA pixels, rows from the bottom up as in the engine.</summary>
    public class Texture2D : Texture
    {
        internal Color32[] mPixels;
        public Texture2D(int w, int h) { mWidth = w; mHeight = h; mPixels = new Color32[w * h]; }
        /// <summary>
        /// The format and mipmap arguments are ignored, and every texture holds four bytes per
        /// pixel.
        /// </summary>
        public Texture2D(int w, int h, TextureFormat f, bool mipmap) : this(w, h) { }

        public bool LoadImage(byte[] data)
        {
            try
            {
                var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                mWidth = img.Width; mHeight = img.Height; mPixels = new Color32[mWidth * mHeight];
                for (int y = 0; y < mHeight; y++)
                    for (int x = 0; x < mWidth; x++)
                    { int s = ((mHeight - 1 - y) * mWidth + x) * 4; mPixels[y * mWidth + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]); }
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// The raw bytes are always read with alpha first, whatever format was asked for; Unity
        /// reads them in the texture's own format.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < mPixels.Length && i * 4 + 3 < data.Length; i++) mPixels[i] = new Color32(data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3], data[i * 4]);
        }
        public byte[] EncodeToPNG()
        {
            var raw = new byte[mWidth * mHeight * 4];
            for (int y = 0; y < mHeight; y++)
                for (int x = 0; x < mWidth; x++)
                { var c = mPixels[y * mWidth + x]; int d = ((mHeight - 1 - y) * mWidth + x) * 4; raw[d] = c.r; raw[d + 1] = c.g; raw[d + 2] = c.b; raw[d + 3] = c.a; }
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(raw, mWidth, mHeight, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public void Apply() { }
        public Color32[] GetPixels32() => (Color32[])mPixels.Clone();
        public Color[] GetPixels() => Array.ConvertAll(mPixels, c => (Color)c);
        public void SetPixels(Color[] colors) { for (int i = 0; i < mPixels.Length && i < colors.Length; i++) mPixels[i] = colors[i]; }
        /// <summary>
        /// This returns the nearest pixel with no blending, unlike Unity, which interpolates
        /// between the four neighbouring pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (mWidth == 0 || mHeight == 0) return Color.clear;
            int x = Mathf.Clamp((int)(u * mWidth), 0, mWidth - 1), y = Mathf.Clamp((int)(v * mHeight), 0, mHeight - 1);
            return mPixels[y * mWidth + x];
        }
        internal Texture2D Copy() => new Texture2D(mWidth, mHeight) { mPixels = (Color32[])mPixels.Clone(), name = name };
    }

    public static class ImageConversion { public static bool LoadImage(Texture2D tex, byte[] data) => tex.LoadImage(data); }

    public class Sprite : Object
    {
        Texture2D mTexture;
        public Texture2D texture => mTexture;
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot, pixels per unit, extrude, mesh type and border are all dropped.
        /// </summary>
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { mTexture = t, rect = r };
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float pixelsPerUnit) => Create(t, r, pivot);
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu, uint extrude, SpriteMeshType m) => Create(t, r, pivot);
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu, uint extrude, SpriteMeshType m, Vector4 border) => Create(t, r, pivot);
    }

    public class Font : Object { }
    /// <summary>
    /// Find always makes a new shader with the given name, unlike Unity, which returns null for a
    /// shader it cannot find.
    /// </summary>
    public class Shader : Object { public static Shader Find(string n) => new Shader { name = n }; }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> mFloats = new System.Collections.Generic.Dictionary<string, float>();
        public Material(Shader s) { }
        public Material(Material m) { color = m.color; foreach (var kv in m.mFloats) mFloats[kv.Key] = kv.Value; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string n, float v) => mFloats[n] = v;
        public float GetFloat(string n) => mFloats.TryGetValue(n, out var v) ? v : 0;
    }

    public class Renderer : Component { public Material material { get; set; } = new Material((Shader)null); public Material sharedMaterial { get => material; set => material = value; } }

    /// <summary>Silent audio: a clip has a length, a source plays for that long.</summary>
    public class AudioClip : Object { internal float mLength; public float length => mLength; }

    public class AudioSource : Behaviour
    {
        float mStartedAt = -1, mOffset;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying => mStartedAt >= 0 && clip != null && (loop || mOffset + Time.time - mStartedAt < clip.length);
        public float time { get => mStartedAt < 0 ? mOffset : mOffset + Time.time - mStartedAt; set { mOffset = value; if (mStartedAt >= 0) mStartedAt = Time.time; } }
        public void Play() { mOffset = 0; mStartedAt = Time.time; }
        public void Pause() { mOffset = time; mStartedAt = -1; }
        public void Stop() { mOffset = 0; mStartedAt = -1; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// This is always null here, unlike Unity, which gives the enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => null;
        public Ray ViewportPointToRay(Vector3 p) => new Ray(p, new Vector3(0, 0, 1));
    }
    public struct RaycastHit { public Transform transform => null; public Vector3 point => Vector3.zero; }
    /// <summary>
    /// Every raycast misses here, and the hit is left at its default value.
    /// </summary>
    public static class Physics { public static bool Raycast(Ray r, out RaycastHit hit) { hit = default; return false; } public static bool Raycast(Ray r, out RaycastHit hit, float d) => Raycast(r, out hit); public static bool Raycast(Vector3 o, Vector3 d, out RaycastHit hit, float dist) => Raycast(new Ray(o, d), out hit); public static bool Raycast(Vector3 o, Vector3 d, out RaycastHit hit, float dist, int mask) => Raycast(new Ray(o, d), out hit); }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor => ScaleOf(gameObject);
        public static void ForceUpdateCanvases() { }
        internal static float ScaleOf(GameObject go)
        {
            var s = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<UI.CanvasScaler>(go.mComponents));
            // Only the screen width is used, and the scaler's width-or-height match setting is
            // ignored.
            if (s == null || s.uiScaleMode != UI.CanvasScaler.ScaleMode.ScaleWithScreenSize || s.referenceResolution.x <= 0) return 1;
            return Screen.width / s.referenceResolution.x;
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}
