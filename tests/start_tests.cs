/*
 * Drives the game through the game_run helpers: one test walks startup from the logo to the main
 * menu and on to story selection, the other makes startup fail and checks the exception text left
 * on the last frame.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using princess_xna;
using Xunit;
using static princess_xna_tests.game_run;

namespace princess_xna_tests
{
    public class start_tests
    {
        [Fact]
        public void start_shows_the_logo_then_the_main_menu()
        {
            start();
            Assert.Equal(game_state_t.menu, state());
            Assert.IsType<ms_rennelor_logo_t>(screen());
            Assert.True(drawn("rennelor_logo_bg"));

            // The logo screen must hand over to the main menu by itself, with no key pressed,
            // before the press-start prompt is drawn.
            Assert.True(until(() => drawn("main/press_start")));
            Assert.IsType<ms_main_t>(screen());
            press(Keys.Space);
            Assert.True(until(() => drawn("main/story_sel")));
        }

        [Fact]
        public void a_start_that_throws_shows_the_exception_on_screen()
        {
            // sprites.dat held open: game_t's constructor cannot read it and Main falls back to exc_game_t
            TextReader input = Console.In;
            try
            {
                // Main is called inside this using block, so the handle stays open for the whole
                // run.
                using (File.Open(Path.Combine(AppContext.BaseDirectory, "content", "sprites.dat"), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Console.SetIn(new StringReader("\n")); // one frame, then the input ends the run
                    typeof(game_t).Assembly.GetType("princess_xna.program_t")
                        .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                }
            }
            finally
            {
                // Restoring the real input keeps the one-line reader from leaking into later
                // tests.
                Console.SetIn(input);
            }
            // The frame text must begin with the full exception type name and a colon.
            Assert.StartsWith(typeof(IOException).FullName + ": ", Game.LastFrame);
            Assert.Contains("sprites.dat", Game.LastFrame);
            Assert.Contains("princess_xna.sprite_t.load_data()", Game.LastFrame);
        }
    }
}
