// Stand-in for XNA Game Studio (Microsoft.Xna.Framework.Audio): silent sounds that advance with the game's frames.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public enum SoundState { Playing, Paused, Stopped }

    public class SoundEffect
    {
        public TimeSpan Duration { get; private set; }
        internal SoundEffect(TimeSpan duration) { Duration = duration; }
        public SoundEffectInstance CreateInstance() { return new SoundEffectInstance(this); }
    }

    /// <summary>
    /// Instances make no sound here, and their position moves only through AdvanceAll, once per
    /// Game.Tick, so playback follows frame count instead of real time as in XNA.
    /// </summary>
    public class SoundEffectInstance : IDisposable
    {
        static readonly List<SoundEffectInstance> playing = new List<SoundEffectInstance>();

        readonly SoundEffect sound;
        double position;
        public float Volume { get; set; } = 1.0f;
        public bool IsLooped { get; set; }
        public SoundState State { get; private set; } = SoundState.Stopped;

        internal SoundEffectInstance(SoundEffect sound) { this.sound = sound; }

        public void Play()
        {
            if (State == SoundState.Playing) return;
            if (State == SoundState.Stopped) position = 0;
            State = SoundState.Playing;
            lock (playing) if (!playing.Contains(this)) playing.Add(this);
        }
        public void Pause() { if (State == SoundState.Playing) State = SoundState.Paused; }
        public void Resume() { if (State == SoundState.Paused) State = SoundState.Playing; }
        public void Stop() { State = SoundState.Stopped; position = 0; }
        public void Dispose() { Stop(); }

        /// <summary>Called by Game.Tick at the end of every frame.</summary>
        internal static void AdvanceAll(double seconds)
        {
            lock (playing)
            {
                foreach (SoundEffectInstance i in playing.ToArray()) i.Advance(seconds);
                playing.RemoveAll(i => i.State == SoundState.Stopped);
            }
        }

        void Advance(double seconds)
        {
            if (State == SoundState.Playing && !Playback.Advance(ref position, sound.Duration, IsLooped, seconds)) Stop();
        }
    }

    /// <summary>Time of a sound or a video: false once it reaches its end unlooped; looped, it wraps.</summary>
    internal static class Playback
    {
        internal static bool Advance(ref double position, TimeSpan length, bool looped, double seconds)
        {
            double duration = length.TotalSeconds;
            position += seconds;
            if (position < duration - 1e-6) return true;
            if (!looped) return false;
            position = duration > 0 ? Math.Max(0, position - duration) % duration : 0;
            return true;
        }
    }
}
