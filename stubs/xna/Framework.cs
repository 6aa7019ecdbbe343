// Stand-in for XNA Game Studio (Microsoft.Xna.Framework): the Game loop, frame output and math types. Draws nothing.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        public TimeSpan ElapsedGameTime { get { return TimeSpan.FromSeconds(1.0 / 60.0); } }
    }

    public class GameServiceContainer : IServiceProvider
    {
        /// <summary>
        /// Always null in this stub, which has no way to add a service; XNA's container returns the
        /// service registered for the type.
        /// </summary>
        public object GetService(Type type) { return null; }
    }

    public interface IGameComponent { void Initialize(); }

    public class GameComponentCollection : List<IGameComponent> { }

    public class Game : IDisposable
    {
        const double FrameSeconds = 1.0 / 60.0;

        /// <summary>Test hook: content of the last completed frame (the text after "frame N: ").</summary>
        public static string LastFrame { get; private set; } = "";

        public GameComponentCollection Components { get; } = new GameComponentCollection();
        public GameServiceContainer Services { get; } = new GameServiceContainer();
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        /// <summary>
        /// Always true here; in XNA it reports whether the game window has focus.
        /// </summary>
        public bool IsActive { get { return true; } }

        internal GraphicsDeviceManager graphicsManager;
        bool started, exiting;
        int frame;
        string lastPrinted;
        GameTime time = new GameTime();

        public Game() { Content = new ContentManager(Services); }

        public void Exit() { exiting = true; }

        /// <summary>Test hook (as in XNA 4): runs exactly one frame, starting the game on the first call.</summary>
        public void Tick()
        {
            if (!started)
            {
                started = true;
                GraphicsDevice = graphicsManager != null ? graphicsManager.CreateDevice() : new GraphicsDevice();
                Initialize();
            }
            Update(time);
            Draw(time);
            frame++;
            string line = GraphicsDevice.TakeFrame();
            LastFrame = line;
            if (line != lastPrinted)
            {
                Console.WriteLine("frame " + frame + ": " + line);
                lastPrinted = line;
            }
            SoundEffectInstance.AdvanceAll(FrameSeconds);
            VideoPlayer.AdvanceAll(FrameSeconds);
        }

        /// <summary>
        /// Unlike XNA's window loop, this runs one Tick per console line, setting the keys from
        /// that line, and stops when input ends. It holds to 60 frames per second only when input
        /// is not redirected.
        /// </summary>
        public void Run()
        {
            bool redirected = Console.IsInputRedirected;
            Queue<string> lines = new Queue<string>();
            bool inputEnded = false;
            if (!redirected)
            {
                Thread reader = new Thread(() =>
                {
                    string l;
                    while ((l = Console.ReadLine()) != null) lock (lines) lines.Enqueue(l);
                    lock (lines) inputEnded = true;
                });
                reader.IsBackground = true;
                reader.Start();
            }
            var clock = System.Diagnostics.Stopwatch.StartNew();
            long frames = 0;
            while (!exiting)
            {
                if (redirected)
                {
                    string l = Console.ReadLine();
                    if (l == null) break;
                    Keyboard.SetKeysFromLine(l);
                }
                else
                {
                    lock (lines)
                    {
                        if (lines.Count > 0) Keyboard.SetKeysFromLine(lines.Dequeue());
                        else if (inputEnded) break;
                        else Keyboard.SetKeys(); // no line typed: a frame with no key
                    }
                }
                Tick();
                if (!redirected)
                {
                    frames++;
                    int wait = (int)(frames * 1000 / 60 - clock.ElapsedMilliseconds);
                    if (wait > 0) Thread.Sleep(wait);
                }
            }
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent c in Components) c.Initialize();
            LoadContent();
        }
        protected virtual void LoadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }

        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { if (Content != null) Content.Dispose(); }
    }

    public class PreparingDeviceSettingsEventArgs : EventArgs
    {
        public GraphicsDeviceInformation GraphicsDeviceInformation { get; }
        public PreparingDeviceSettingsEventArgs(GraphicsDeviceInformation info) { GraphicsDeviceInformation = info; }
    }

    public class GraphicsDeviceInformation
    {
        public PresentationParameters PresentationParameters { get; set; } = new PresentationParameters();
    }

    public class GraphicsDeviceManager
    {
        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;
        public bool PreferMultiSampling { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; } = true;
        public event EventHandler<PreparingDeviceSettingsEventArgs> PreparingDeviceSettings;

        public GraphicsDeviceManager(Game game) { game.graphicsManager = this; }

        internal GraphicsDevice CreateDevice()
        {
            var info = new GraphicsDeviceInformation();
            info.PresentationParameters.BackBufferWidth = PreferredBackBufferWidth;
            info.PresentationParameters.BackBufferHeight = PreferredBackBufferHeight;
            if (PreparingDeviceSettings != null) PreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(info));
            return new GraphicsDevice(info.PresentationParameters);
        }
    }

    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector2 && this == (Vector2)o; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;
        public static Matrix Identity { get { return new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 }; } }
    }
}
