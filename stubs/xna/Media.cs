// Stand-in for XNA Game Studio (Microsoft.Xna.Framework.Media): videos that advance with the game's frames and show no picture.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState { Stopped, Playing, Paused }

    public class Video
    {
        public TimeSpan Duration { get; private set; }
        public string Name { get; private set; }
        internal Video(string name, TimeSpan duration) { Name = name; Duration = duration; }
    }

    public class VideoPlayer : IDisposable
    {
        static readonly List<VideoPlayer> players = new List<VideoPlayer>();

        Texture2D frame;
        double position;
        public Video Video { get; private set; }
        public MediaState State { get; private set; } = MediaState.Stopped;
        public TimeSpan PlayPosition { get { return TimeSpan.FromSeconds(position); } }
        public bool IsLooped { get; set; }

        public VideoPlayer() { lock (players) players.Add(this); }

        public void Play(Video video)
        {
            Video = video;
            // One texture per Play, never updated while the video runs, unlike XNA, where
            // GetTexture gives the frame currently decoded.
            frame = new Texture2D { Name = video.Name };
            position = 0;
            State = MediaState.Playing;
        }
        public void Stop() { State = MediaState.Stopped; position = 0; }
        public void Pause() { if (State == MediaState.Playing) State = MediaState.Paused; }
        public void Resume() { if (State == MediaState.Paused) State = MediaState.Playing; }

        /// <summary>While playing or paused, a texture named after the video's asset; null when stopped.</summary>
        public Texture2D GetTexture() { return State == MediaState.Stopped ? null : frame; }

        public void Dispose() { Stop(); lock (players) players.Remove(this); }

        /// <summary>Called by Game.Tick at the end of every frame.</summary>
        internal static void AdvanceAll(double seconds)
        {
            lock (players) foreach (VideoPlayer p in players.ToArray()) p.Advance(seconds);
        }

        void Advance(double seconds)
        {
            if (State == MediaState.Playing && !Audio.Playback.Advance(ref position, Video.Duration, IsLooped, seconds)) Stop();
        }
    }
}
