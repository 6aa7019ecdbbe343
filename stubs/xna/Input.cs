// Stand-in for XNA Game Studio (Microsoft.Xna.Framework.Input): keys come from standard input (see Game.Run) or Keyboard.SetKeys.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        None = 0, Escape = 27, Space = 32, Left = 37, Up = 38, Right = 39, Down = 40, P = 80, X = 88, Z = 90,
    }

    public struct KeyboardState
    {
        Keys[] keys;
        internal KeyboardState(Keys[] down) { keys = down; }
        public bool IsKeyDown(Keys key) { return keys != null && Array.IndexOf(keys, key) >= 0; }
    }

    public static class Keyboard
    {
        static volatile Keys[] held = new Keys[0];

        public static KeyboardState GetState() { return new KeyboardState(held); }

        /// <summary>Test hook: holds these keys down for the following frames until called again.</summary>
        public static void SetKeys(params Keys[] keys) { held = keys == null ? new Keys[0] : (Keys[])keys.Clone(); }

        /// <summary>One line of standard input: XNA key names separated by spaces; unknown names are ignored.</summary>
        internal static void SetKeysFromLine(string line)
        {
            var keys = new List<Keys>();
            foreach (string word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Keys k;
                if (!char.IsDigit(word[0]) && word[0] != '-' && Enum.TryParse(word, out k) && Enum.IsDefined(typeof(Keys), k))
                    keys.Add(k);
            }
            SetKeys(keys.ToArray());
        }
    }

    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, DPadLeft = 4, DPadRight = 8, Start = 16, Back = 32,
        LeftStick = 64, RightStick = 128, LeftShoulder = 256, RightShoulder = 512, BigButton = 2048,
        A = 4096, B = 8192, X = 16384, Y = 32768,
        LeftThumbstickLeft = 2097152, RightTrigger = 4194304, LeftTrigger = 8388608,
        RightThumbstickUp = 16777216, RightThumbstickDown = 33554432, RightThumbstickRight = 67108864,
        RightThumbstickLeft = 134217728, LeftThumbstickUp = 268435456, LeftThumbstickDown = 536870912,
        LeftThumbstickRight = 1073741824,
    }

    public struct GamePadThumbSticks
    {
        public Vector2 Left { get; internal set; }
    }

    public struct GamePadState
    {
        public bool IsConnected { get; internal set; }
        public GamePadThumbSticks ThumbSticks { get; internal set; }
        public bool IsButtonDown(Buttons button) { return false; }
    }

    public static class GamePad
    {
        /// <summary>Player one's pad is connected with nothing pressed; the others are not connected.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState { IsConnected = playerIndex == PlayerIndex.One };
        }
    }
}
