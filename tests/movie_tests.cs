/*
 * Drives the game frame by frame through its movie state. It checks which movies play, where the
 * summary place leads, and what the summary screen shows after a won level. Hidden fields are
 * reached with the reflective get and set helpers. win ends a level, and movies_until records
 * movie names from the text of each drawn frame, stepping until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using princess_xna;
using Xunit;
using static princess_xna_tests.game_run;

namespace princess_xna_tests
{
    public class movie_tests
    {
        // the movies drawn, in order, while stepping until the condition holds
        static List<string> movies_until(Func<bool> cond, int max_frames = 3000)
        {
            var seen = new List<string>();
            // The condition is checked before every step and once more by the assertion after the
            // loop, so a counter kept inside it ends two above the number of steps taken.
            for (int i = 0; i < max_frames && !cond(); i++)
            {
                step();
                // Takes the first space-separated token of the frame text that starts with movie/;
                // a frame that draws no movie adds nothing.
                string movie = Game.LastFrame.Split(' ').FirstOrDefault(t => t.StartsWith("movie/"));
                // Consecutive frames showing the same movie collapse into one entry: frames
                // drawing A, A, B, B, A give [A, B, A].
                if (movie != null && (seen.Count == 0 || seen[seen.Count - 1] != movie))
                    seen.Add(movie);
            }
            // Fails the test if max_frames steps pass without the condition holding, rather than
            // returning a partial list.
            Assert.True(cond());
            return seen;
        }

        /// <summary>
        /// Sets duke_t's score and best combo count by reflection, then kills the monster; callers
        /// then wait for the movie state that the win leads to.
        /// </summary>
        static void win(int score, int combo)
        {
            set(duke_t.gi, "score", score);
            set(duke_t.gi, "highest_combo_cnt", combo);
            monster_t.gi.kill();
        }

        static void to_summary_place()
        {
            // The place is chosen before the movie state is requested, so the movie state starts
            // at the summary.
            movie_t.gi.set_place(movie_t.place_t.summary);
            game.set_next_state(game_state_t.movie);
        }

        /// <summary>
        /// Reads the value held by a named sprite_number_t field of the summary screen.
        /// </summary>
        static int number(string name) { return get<int>(get<sprite_number_t>(summary_scr_t.gi, name), "number"); }

        static sprite_t spr(string name) { return get<sprite_t>(summary_scr_t.gi, name); }

        [Fact]
        public void a_level_won_by_suplex_plays_octosuplex_up_to_its_time_then_the_summary()
        {
            start();
            to_main_menu();
            // Nine earlier KOs of the first type, so this suplex win is the tenth and the summary
            // shows the trophy unlocked.
            get<int[]>(gprogress_t.gi, "ko_cnt")[0] = 9;
            play(0, 0);
            win(100, 3);
            Assert.True(until(() => state() == game_state_t.movie));
            int frames = 0;
            // frames counts condition checks, about one per step, so the range bounds how long
            // octosuplex runs before the summary.
            Assert.Equal(new[] { "movie/octosuplex" }, movies_until(() => { frames++; return state() == game_state_t.summary; }));
            Assert.InRange(frames, 300, 320);
            Assert.Equal(ko_type_t.suplex, game.get_ko_type());
            Assert.True(drawn("summary/bg_octo_suplex"));
            press(Keys.Space);
            // After Space the medal is visible, and only the trophy banner is drawn, since a score
            // of 100 unlocks no scrap here.
            Assert.True(spr("medal_spr").is_visible() && drawn("summary/trophy_unlocked") && !drawn("summary/scrap_unlocked"));
        }

        [Fact]
        public void the_intro_plays_the_worlds_movies_then_its_level()
        {
            set(typeof(ms_story_map_t), "sel_world_idx", 0);
            set(typeof(ms_story_map_t), "select_last_unlocked", false);
            // The story map fields are set before start so the map opens on world 0 instead of the
            // last unlocked world.
            start();
            to_main_menu();
            // The first Space leaves the main menu for the story map; the second, once the fade
            // has ended, picks the world's first level.
            press(Keys.Space);
            Assert.True(until(() => screen() is ms_story_map_t && !game.get_fade().is_fading()));
            press(Keys.Space);
            Assert.True(until(() => state() == game_state_t.movie));
            // World 0's intro runs two movies before its level, and the menu to return to is the
            // story map.
            Assert.Equal(new[] { "movie/intro_scene", "movie/octoentrance" }, movies_until(() => state() == game_state_t.level));
            Assert.Equal((world_id_t.tower, 0), (game.get_world_id(), game.get_level_idx()));
            Assert.Equal(menu_t.screen_id_t.story_map, game.get_next_menu_screen());

            // Asking for the intro place again for world 1 plays only that world's entrance movie.
            game.set_world_level(1, 0);
            movie_t.gi.set_place(movie_t.place_t.intro);
            game.set_next_state(game_state_t.movie);
            step();
            Assert.Equal(new[] { "movie/skullyentrance" }, movies_until(() => state() == game_state_t.level));
            Assert.Equal(world_id_t.cave, game.get_world_id());
        }

        [Fact]
        public void the_summary_place_leads_to_the_menu_the_credits_or_new_york()
        {
            // Each case sets flags, sends the game to the summary place and expects its
            // destination within 10 frames.
            start(trial: false);
            game.set_next_menu_screen(menu_t.screen_id_t.story_map);
            to_summary_place();
            Assert.True(until(() => screen() is ms_story_map_t, 10));

            set(gprogress_t.gi, "temple_first_finished", true);
            // With the temple just finished, the credits come instead, marked as a timed finish.
            to_summary_place();
            Assert.True(until(() => screen() is ms_credits_t, 10));
            Assert.True(get<bool>(typeof(ms_credits_t), "timed_finish"));

            set(gprogress_t.gi, "temple_first_finished", false);
            set(gprogress_t.gi, "new_york_just_unlocked", true);
            // The next menu screen is set again before this case.
            game.set_next_menu_screen(menu_t.screen_id_t.story_map);
            to_summary_place();
            // A newly unlocked New York skips the menu: its entrance movie starts on world
            // new_york, level 0, and no menu_t remains.
            Assert.True(until(() => state() == game_state_t.movie && drawn("movie/kongentrance"), 10));
            Assert.Equal((world_id_t.new_york, 0), (game.get_world_id(), game.get_level_idx()));
            Assert.Null(menu_t.gi);
        }

        [Fact]
        public void the_summary_shows_the_level_results_saves_and_in_trial_leads_to_the_upsell()
        {
            // Fresh storage, so the save file can be seen to appear.
            string storage = new_storage();
            start(trial: true, storage: storage);
            to_main_menu();
            game.set_next_menu_screen(menu_t.screen_id_t.story_map);
            play(1, 0);
            // Read before the win, because the summary's max combo number must match the level's
            // maximum combo count.
            int max_combo = level_t.gi.get_max_combo_cnt();
            // 1800 reaches gold on this level, so the medal shows gold and the world's scrap
            // unlocks, while a single KO earns no trophy.
            win(1800, 7);
            Assert.True(until(() => state() == game_state_t.summary && spr("medal_spr").is_visible()));
            Assert.Equal(1800, number("score_spr"));
            Assert.Equal(7, number("combo_spr"));
            Assert.Equal(max_combo, number("max_combo_spr"));
            // The medal sprite's sequence index is twice the medal id.
            Assert.Equal((int)medal_id_t.gold * 2, spr("medal_spr").get_seq_idx());
            Assert.True(drawn("summary/bg_skully_suplex"));
            Assert.True(until(() => drawn("summary/scrap_unlocked"), 40));
            Assert.False(drawn("summary/trophy_unlocked"));

            string save = Path.Combine(storage, "MPSMP", "gamedata.sav");
            // Nothing is saved while the summary shows; the file exists by the time the upsell
            // screen has faded in.
            Assert.False(File.Exists(save));
            step(40);
            press(Keys.Space);
            Assert.True(until(() => screen() is ms_upsell_t && !game.get_fade().is_fading()));
            Assert.True(File.Exists(save));
            // Escape leaves the upsell for the story map, which was set as the next menu screen
            // above.
            press(Keys.Escape);
            Assert.True(until(() => screen() is ms_story_map_t));
        }
    }
}
