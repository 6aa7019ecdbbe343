using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using princess_xna;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace princess_xna_tests
{
    /// <summary>
    /// Drives the game as the stand-in's Run does: frames stepped with keys held
    /// </summary>
    static class game_run
    {
        /// <summary>
        /// Static, like the keyboard, storage root and trial flag set in start. The assembly
        /// attribute keeps tests from running at once over them.
        /// </summary>
        public static game_t game;

        /// <summary>
        /// Starts a new game on an empty storage device; the copy is a trial unless the test says otherwise
        /// </summary>
        public static game_t start(bool trial = true, string storage = null)
        {
            Guide.SimulateTrialMode = trial;
            // A fresh folder per start, so no save from another test is found.
            StorageDevice.StorageRoot = storage ?? new_storage();
            Keyboard.SetKeys();
            game = new game_t();
            game.Tick();
            return game;
        }

        public static string new_storage()
        {
            return Path.Combine(Path.GetTempPath(), "princess_xna_tests", Guid.NewGuid().ToString("N"));
        }

        public static void step(int frames = 1, params Keys[] keys)
        {
            Keyboard.SetKeys(keys);
            for (int i = 0; i < frames; i++)
                game.Tick();
            // Keys are released afterwards so the next step holds only the keys it is given.
            Keyboard.SetKeys();
        }

        /// <summary>
        /// A key pressed for one frame, then released for one
        /// </summary>
        public static void press(Keys key)
        {
            step(1, key);
            step(1);
        }

        /// <summary>
        /// Steps frames (keys held) until the condition holds; false if it never did
        /// </summary>
        public static bool until(Func<bool> cond, int max_frames = 3000, params Keys[] keys)
        {
            // At most max_frames frames are stepped. The condition is tested once more after the
            // last frame, so the result reflects the final state.
            for (int i = 0; i < max_frames && !cond(); i++)
                step(1, keys);
            return cond();
        }

        public static game_state_t state() { return get<game_state_t>(game, "state"); }

        public static menu_screen_t screen() { return menu_t.gi == null ? null : get<menu_screen_t>(menu_t.gi, "screen"); }

        /// <summary>
        /// Padded with spaces so only whole names match: duke/duke is not found in
        /// duke/duke_wing_spread.
        /// </summary>
        public static bool drawn(string tex) { return (" " + Microsoft.Xna.Framework.Game.LastFrame + " ").Contains(" " + tex + " "); }

        /// <summary>
        /// From the start to the main menu's items, through the logo and press start
        /// </summary>
        public static void to_main_menu()
        {
            set(typeof(ms_main_t), "sel_item_idx", 0); // story, as on a first start
            until(() => screen() is ms_main_t && drawn("main/press_start") && !game.get_fade().is_fading());
            press(Keys.Space);
            if (!until(() => drawn("main/story_sel") && !game.get_fade().is_fading()))
                throw new TimeoutException("the main menu's items never showed");
        }

        /// <summary>
        /// Starts a level as score attack and story map do, and closes its tutorial popup
        /// </summary>
        public static void play(int world_idx, int level_idx)
        {
            // Cleared so the wait below sees the new level, not the old one.
            level_t.gi = null; // a level an earlier test left running
            game.set_world_level(world_idx, level_idx);
            game.set_next_state(game_state_t.level);
            until(() => level_t.gi != null);
            if (hud_t.gi.is_tut_displayed())
                press(Keys.Space);
        }

        /// <summary>
        /// A private or static member of the game, read or set by reflection
        /// </summary>
        public static T get<T>(object obj, string name) { return (T)field(obj, name).GetValue(obj is Type ? null : obj); }

        public static void set(object obj, string name, object value) { field(obj, name).SetValue(obj is Type ? null : obj, value); }

        static FieldInfo field(object obj, string name)
        {
            // Walks the base types, since GetField does not return private fields declared in a
            // base class.
            for (Type type = obj as Type ?? obj.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
                if (f != null)
                    return f;
            }
            throw new MissingFieldException(name);
        }
    }
}
