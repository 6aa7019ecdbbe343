// Stand-in for XNA Game Studio (Microsoft.Xna.Framework.Graphics): draws nothing, only records what a frame drew.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SaveStateMode { None, SaveState }
    [Flags] public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum TextureUsage { None, Linear, Tiled, AutoGenerateMipMap }
    public enum SurfaceFormat { Color, Unknown }

    public class PresentationParameters
    {
        public int BackBufferWidth = 800, BackBufferHeight = 600;
        public bool EnableAutoDepthStencil = true;
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
        public Rectangle TitleSafeArea { get { return new Rectangle(X, Y, Width, Height); } } // the whole screen on Windows
    }

    public class GraphicsDevice
    {
        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        readonly object recordLock = new object();
        List<string> recorded = new List<string>();

        public GraphicsDevice() : this(new PresentationParameters()) { }
        public GraphicsDevice(PresentationParameters pp)
        {
            PresentationParameters = pp;
            Viewport = new Viewport { Width = pp.BackBufferWidth, Height = pp.BackBufferHeight };
        }

        /// <summary>
        /// Does nothing in this stub; XNA clears the render target to the color.
        /// </summary>
        public void Clear(Color color) { }

        /// <summary>Discards what was recorded so far.</summary>
        public void Present() { lock (recordLock) recorded.Clear(); }

        internal void Record(string item, bool once)
        {
            lock (recordLock) if (!once || !recorded.Contains(item)) recorded.Add(item);
        }

        internal string TakeFrame()
        {
            lock (recordLock) { string s = string.Join(" ", recorded); recorded.Clear(); return s; }
        }
    }

    public class Texture2D : IDisposable
    {
        /// <summary>Asset name it was loaded under by a ContentManager (null for textures made with new).</summary>
        public string Name { get; set; }
        internal Texture2D() { }
        public Texture2D(GraphicsDevice device, int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        { }
        /// <summary>
        /// Ignores the data in this stub; XNA copies the pixels into the texture.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct { }
        public void Dispose() { }
    }

    public class SpriteFont { }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectTechnique
    {
        public List<EffectPass> Passes { get; } = new List<EffectPass>();
    }

    public class Effect
    {
        public EffectTechnique CurrentTechnique { get; set; } = new EffectTechnique();
        public void Begin() { }
        public void End() { }
    }

    public class SpriteBatch
    {
        public GraphicsDevice GraphicsDevice { get; private set; }
        public SpriteBatch(GraphicsDevice device) { GraphicsDevice = device; }

        public void Begin() { }
        /// <summary>
        /// Ignores the blend, sort and state modes and the transform, which XNA applies to the
        /// batch.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transform) { }
        public void End() { }

        /// <summary>
        /// Records the texture's asset name once per frame instead of drawing; XNA draws into the
        /// destination rectangle tinted by color.
        /// </summary>
        public void Draw(Texture2D texture, Rectangle destination, Color color) { Record(texture); }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color, float rotation,
                         Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { Record(texture); }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color) { GraphicsDevice.Record(text, false); }

        void Record(Texture2D texture)
        {
            if (texture != null && texture.Name != null) GraphicsDevice.Record(texture.Name, true);
        }
    }

    public struct Color
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        public Color(int r, int g, int b, int a) { R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a); }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        static byte Clamp(int v) { return (byte)Math.Max(0, Math.Min(255, v)); }

        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color(L(a.R, b.R, t), L(a.G, b.G, t), L(a.B, b.B, t), L(a.A, b.A, t));
        }
        static int L(byte a, byte b, float t) { return (int)Math.Round(a + (b - a) * t); }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }
        public override bool Equals(object o) { return o is Color && this == (Color)o; }
        public override int GetHashCode() { return (R << 24) | (G << 16) | (B << 8) | A; }
        public override string ToString() { return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}"; }
    }
}
