/*
 * Drives the main menu and each screen it opens by pressing keys frame by frame, starting every
 * test from a fresh game. Menu screens keep their selections in static fields, which keep their
 * values between tests in the same process, so tests set those fields by reflection before start.
 * Progress is faked by writing straight into the live scores array of gprogress_t, indexed by
 * world and level. Helpers jump to a main menu item by setting its index and pressing Space, and
 * return with Escape, each waiting until no fade is running. The tests cover saving and loading,
 * reset, the trial-only unlock item, new marks, locks and medals on the story map and in score
 * attack, the trophy grid, the tutorial and scrapbook pages, the credits and the upsell screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using princess_xna;
using Xunit;
using static princess_xna_tests.game_run;

namespace princess_xna_tests
{
    public class menu_tests
    {
        /// <summary>
        /// Main menu item indices in display order; unlock, 6, appears only in trial mode.
        /// </summary>
        const int story = 0, score_attack = 1, tutorial = 2, scrapbook = 3, trophies = 4, credits = 5, unlock = 6, reset = 7, exit = 8;

        /// <summary>
        /// Returns the live array, so writes to it change progress at once.
        /// </summary>
        static int[,] scores() { return get<int[,]>(gprogress_t.gi, "scores"); }

        /// <summary>
        /// Reads a static field of the screen type, so it works whether or not that screen is open.
        /// </summary>
        static int sel(Type screen_type, string name = "sel_world_idx") { return get<int>(screen_type, name); }

        static bool ready() { return !game.get_fade().is_fading(); }

        /// <summary>
        /// Sets the main menu selection directly, skipping the key navigation, then waits until
        /// another screen is shown and no fade runs.
        /// </summary>
        static void choose(int item)
        {
            set(typeof(ms_main_t), "sel_item_idx", item);
            press(Keys.Space);
            Assert.True(until(() => !(screen() is ms_main_t) && ready()));
        }

        static void back_to_main()
        {
            press(Keys.Escape);
            Assert.True(until(() => screen() is ms_main_t && ready()));
        }

        static sprite_t[] sprs(string name) { return get<sprite_t[]>(screen(), name); }

        /// <summary>
        /// The first texture name of a sprite's data, used to tell an unlocked trophy from a locked
        /// one.
        /// </summary>
        static string tex(sprite_t spr) { return get<sprite_t.data_t>(spr, "data").tex_names[0]; }

        [Fact]
        public void press_start_loads_the_save_written_before()
        {
            // Both starts share one storage folder, so the second game finds the save written by
            // the first.
            string storage = new_storage();
            start(storage: storage);
            to_main_menu();
            scores()[0, 0] = 800;
            set(gprogress_t.gi, "new_story", false);
            save_load_t.gi.save();

            start(storage: storage);
            // Before press start the save is not loaded, so the score still reads 0; after it, the
            // saved 800 is back, and that score unlocks world 1.
            until(() => screen() is ms_main_t && drawn("main/press_start"));
            Assert.Equal(0, gprogress_t.gi.get_score(0, 0));
            to_main_menu();
            Assert.Equal(800, gprogress_t.gi.get_score(0, 0));
            Assert.False(gprogress_t.gi.get_new_story());
            Assert.True(gprogress_t.gi.is_world_unlocked(1));
        }

        [Fact]
        public void each_item_reaches_its_screen_and_back()
        {
            set(typeof(ms_credits_t), "timed_finish", false);
            start();
            to_main_menu();
            Type[] screens = { typeof(ms_story_map_t), typeof(ms_score_attack_t), typeof(ms_tutorial_t), typeof(ms_scrapbook_t),
                               typeof(ms_trophy_room_t), typeof(ms_credits_t), typeof(ms_upsell_t) };
            string[] names = { "story", "score_attack", "tutorial", "scrapbook", "trophies", "credits", "unlock" };
            // In a trial game, Down steps through items 0 to 6; each selected sprite must show
            // within 20 frames, its screen must open, and the selection is kept on return.
            for (int i = 0; i < screens.Length; i++)
            {
                if (i > 0)
                    press(Keys.Down);
                Assert.True(until(() => drawn("main/" + names[i] + "_sel"), 20));
                press(Keys.Space);
                Assert.True(until(() => screen() != null && screen().GetType() == screens[i] && ready()));
                back_to_main();
                Assert.Equal(i, sel(typeof(ms_main_t), "sel_item_idx"));
            }
        }

        [Fact]
        public void reset_clears_progress_and_the_save()
        {
            string storage = new_storage();
            start(storage: storage);
            to_main_menu();
            scores()[0, 0] = 900;
            gprogress_t.gi.clear_new_story();
            save_load_t.gi.save();
            set(typeof(ms_score_attack_t), "sel_world_idx", 1);
            set(typeof(ms_score_attack_t), "sel_level_idx", 3);
            set(typeof(ms_story_map_t), "sel_world_idx", 1);

            set(typeof(ms_main_t), "sel_item_idx", reset);
            press(Keys.Space);
            Assert.Equal(0, gprogress_t.gi.get_score(0, 0));
            Assert.True(gprogress_t.gi.get_new_story());
            Assert.Equal(0, sel(typeof(ms_score_attack_t)));
            Assert.Equal(1, sel(typeof(ms_score_attack_t), "sel_level_idx"));
            Assert.IsType<ms_main_t>(screen());
            choose(story); // the map no longer opens on the world the reset locked
            Assert.Equal(0, sel(typeof(ms_story_map_t)));

            // A restart on the same storage loads nothing of the old progress, so the reset also
            // cleared the save.
            start(storage: storage);
            to_main_menu();
            Assert.Equal(0, gprogress_t.gi.get_score(0, 0));
            Assert.True(gprogress_t.gi.get_new_story());
        }

        [Fact]
        public void unlock_item_is_there_only_in_trial_mode()
        {
            start(trial: true);
            to_main_menu();
            Assert.True(drawn("main/unlock_unsel"));
            set(typeof(ms_main_t), "sel_item_idx", credits);
            // In trial mode, Down from credits lands on unlock.
            press(Keys.Down);
            Assert.Equal(unlock, sel(typeof(ms_main_t), "sel_item_idx"));

            // Leaving trial mode while the game runs moves the selection from unlock to reset
            // within 10 frames and hides the item; Up and Down then step over it.
            Guide.SimulateTrialMode = false;
            step(10);
            Assert.Equal(reset, sel(typeof(ms_main_t), "sel_item_idx"));
            Assert.False(drawn("main/unlock_unsel") || drawn("main/unlock_sel"));
            press(Keys.Up);
            Assert.Equal(credits, sel(typeof(ms_main_t), "sel_item_idx"));
            press(Keys.Down);
            Assert.Equal(reset, sel(typeof(ms_main_t), "sel_item_idx"));
        }

        [Fact]
        public void new_marks_clear_once_their_item_is_chosen()
        {
            // The new flags are set before to_main_menu, so the marks are already shown when the
            // items first appear.
            start();
            set(gprogress_t.gi, "new_scrap", true);
            set(gprogress_t.gi, "new_trophy", true);
            set(gprogress_t.gi, "new_score_attack_unlocked", true);
            to_main_menu();
            sprite_t[] news = sprs("new_sprs");
            int[] items = { story, score_attack, scrapbook, trophies };
            Assert.All(items, i => Assert.True(news[i].is_visible()));
            for (int n = 0; n < items.Length; n++)
            {
                choose(items[n]);
                back_to_main();
                news = sprs("new_sprs");
                // After item n is chosen, the marks for items up to n are hidden and the later
                // ones are still shown; for example, after n 1, the story and score attack marks
                // are gone.
                for (int k = 0; k < items.Length; k++)
                    Assert.Equal(k > n, news[items[k]].is_visible());
            }
            Assert.False(drawn("main/new"));
        }

        [Fact]
        public void exit_item_exits_the_game()
        {
            start();
            to_main_menu();
            Assert.False(get<bool>(game, "exiting"));
            set(typeof(ms_main_t), "sel_item_idx", exit);
            press(Keys.Space);
            Assert.True(get<bool>(game, "exiting"));
        }

        [Fact]
        public void story_map_moves_only_to_unlocked_worlds()
        {
            set(typeof(ms_story_map_t), "sel_world_idx", 0);
            set(typeof(ms_story_map_t), "select_last_unlocked", false);
            start(trial: false);
            to_main_menu();
            choose(story);
            // With no scores, Right cannot leave world 0.
            press(Keys.Right);
            Assert.Equal(0, sel(typeof(ms_story_map_t)));

            // A score of 500 on world 0 level 0 unlocks only world 1, so two presses of Right stop
            // there.
            scores()[0, 0] = 500;
            press(Keys.Right);
            press(Keys.Right);
            Assert.Equal(1, sel(typeof(ms_story_map_t)));

            for (int w = 0; w < 4; w++) scores()[w, 0] = 5000;
            scores()[4, 0] = 3000;
            for (int i = 0; i < 4; i++) press(Keys.Right);
            Assert.Equal(4, sel(typeof(ms_story_map_t)));
            // With world 4 at 3000 instead of 5000, world 5's lock stays shown while world 4's is
            // hidden; 3000 shows silver and 5000 shows gold.
            Assert.True(sprs("lock_sprs")[5].is_visible());
            Assert.False(sprs("lock_sprs")[4].is_visible());
            Assert.Equal((int)medal_id_t.silver * 2 + 1, sprs("medal_sprs")[4].get_seq_idx());
            Assert.Equal((int)medal_id_t.gold * 2, sprs("medal_sprs")[3].get_seq_idx());
        }

        [Fact]
        public void trial_keeps_worlds_past_1_locked_even_with_medals()
        {
            set(typeof(ms_story_map_t), "sel_world_idx", 0);
            set(typeof(ms_story_map_t), "select_last_unlocked", false);
            start(trial: true);
            // Even with a score of 9000 on every world, a trial game lets Right reach only world
            // 1, and worlds 2 to 5 show locks.
            for (int w = 0; w < 6; w++) scores()[w, 0] = 9000;
            to_main_menu();
            choose(story);
            for (int i = 0; i < 4; i++) press(Keys.Right);
            Assert.Equal(1, sel(typeof(ms_story_map_t)));
            sprite_t[] locks = sprs("lock_sprs");
            Assert.Equal(new[] { false, false, true, true, true, true }, locks.Select(s => s.is_visible()).ToArray());
        }

        [Fact]
        public void story_map_selects_the_world_just_unlocked_at_the_next_opening()
        {
            set(typeof(ms_story_map_t), "sel_world_idx", 0);
            start();
            to_main_menu();
            scores()[0, 0] = 500;
            // The flag makes the next opening select world 1; after a Left to world 0, reopening
            // keeps world 0, so the flag is used only once.
            ms_story_map_t.set_select_last_unlocked();
            choose(story);
            Assert.Equal(1, sel(typeof(ms_story_map_t)));
            press(Keys.Left);
            back_to_main();
            choose(story);
            Assert.Equal(0, sel(typeof(ms_story_map_t)));
        }

        [Fact]
        public void trophy_room_shows_the_unlocked_trophies_and_moves_the_selection()
        {
            set(typeof(ms_trophy_room_t), "sel_trophy_idx", 0);
            start();
            // Ten knockouts in the first slot and the escape flag unlock exactly trophies 0 and 7,
            // and the counter reads 2.
            get<int[]>(gprogress_t.gi, "ko_cnt")[0] = 10;
            set(gprogress_t.gi, "trophy_oh_no_you_dont", true);
            to_main_menu();
            choose(trophies);
            sprite_t[] trophy_sprs = sprs("trophy_sprs");
            for (int i = 0; i < 12; i++)
            {
                Assert.Equal(gprogress_t.gi.get_trophy_unlocked(i), i == 0 || i == 7);
                Assert.Equal(gprogress_t.gi.get_trophy_unlocked(i) ? "trophy_room/trophy" : "trophy_room/locked", tex(trophy_sprs[i]));
                if (i == 0 || i == 7)
                    Assert.Equal(i, trophy_sprs[i].get_seq_idx());
            }
            Assert.Equal(2, get<int>(get<sprite_number_t>(screen(), "count_spr"), "number"));

            // The trophies form a grid of 4 columns and 3 rows, with index row * 4 + column: Down
            // from 1 gives 5, Down from 3 gives 7, and the edges stop the selection, as Left at 0,
            // Right at 3 and Down at 11 show.
            Keys[] moves = { Keys.Left, Keys.Up, Keys.Right, Keys.Down, Keys.Left, Keys.Up, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Down, Keys.Down, Keys.Down };
            int[] sels = { 0, 0, 1, 5, 4, 0, 1, 2, 3, 3, 7, 11, 11 };
            // The description shows the trophy's own sequence for an unlocked trophy and sequence
            // 12 for a locked one.
            int[] descs = { 0, 0, 12, 12, 12, 0, 12, 12, 12, 12, 7, 12, 12 };
            for (int i = 0; i < moves.Length; i++)
            {
                press(moves[i]);
                Assert.Equal(sels[i], sel(typeof(ms_trophy_room_t), "sel_trophy_idx"));
                Assert.Equal(descs[i], get<sprite_t>(screen(), "desc_spr").get_seq_idx());
            }
        }

        [Fact]
        public void score_attack_is_locked_until_the_tower_story_has_a_medal()
        {
            set(typeof(ms_score_attack_t), "sel_world_idx", 0);
            set(typeof(ms_score_attack_t), "sel_level_idx", 1);
            start();
            to_main_menu();
            choose(score_attack);
            // While locked, the screen shows a message, and Right and Space change nothing: the
            // level stays 1 and no fade starts within 5 frames.
            Assert.True(drawn("score_attack/unlock_msg"));
            press(Keys.Right);
            press(Keys.Space);
            step(5);
            Assert.Equal(1, sel(typeof(ms_score_attack_t), "sel_level_idx"));
            Assert.True(ready());
            back_to_main();

            scores()[0, 0] = 500;
            choose(score_attack);
            Assert.False(drawn("score_attack/unlock_msg"));
            press(Keys.Right);
            Assert.Equal(2, sel(typeof(ms_score_attack_t), "sel_level_idx"));
        }

        [Fact]
        public void score_attack_walks_levels_and_worlds_up_to_the_last_with_a_story_medal()
        {
            set(typeof(ms_score_attack_t), "sel_world_idx", 0);
            set(typeof(ms_score_attack_t), "sel_level_idx", 1);
            start(trial: false);
            scores()[0, 0] = 500;
            scores()[1, 0] = 800;
            to_main_menu();
            choose(score_attack);
            Assert.True(drawn("score_attack/bg_tower_basic") && drawn("page_right") && !drawn("page_left"));

            // Levels run from 1 to 3 in each world: Right past level 3 goes to the next world at
            // level 1, and Left past level 1 goes back to level 3. X and Z change the world but
            // keep the level. World 1 is the last with a story score, so X, and Right at its level
            // 3, stop there.
            Keys[] keys = { Keys.Right, Keys.Right, Keys.Right, Keys.Left, Keys.X, Keys.X, Keys.Right, Keys.Z, Keys.Z, Keys.Left, Keys.Left, Keys.Left };
            int[] worlds = { 0, 0, 1, 0, 1, 1, 1, 0, 0, 0, 0, 0 };
            int[] levels = { 2, 3, 1, 3, 3, 3, 3, 3, 3, 2, 1, 1 };
            for (int i = 0; i < keys.Length; i++)
            {
                press(keys[i]);
                Assert.Equal((worlds[i], levels[i]), (sel(typeof(ms_score_attack_t)), sel(typeof(ms_score_attack_t), "sel_level_idx")));
                if (i == 5)
                    Assert.True(drawn("score_attack/bg_cave_basic") && drawn("page_left") && !drawn("page_right"));
            }
        }

        [Fact]
        public void starting_a_score_attack_level_sets_the_world_the_level_and_the_state()
        {
            set(typeof(ms_score_attack_t), "sel_world_idx", 1);
            set(typeof(ms_score_attack_t), "sel_level_idx", 3);
            start();
            scores()[0, 0] = 500;
            scores()[1, 0] = 800;
            scores()[1, 1] = 1000;
            to_main_menu();
            choose(score_attack);
            // Space on world 1 level 3 starts nothing, while level 2 starts; the game then records
            // the cave world, level 2 and score attack as the screen to return to.
            press(Keys.Space);
            step(5);
            Assert.True(ready());
            press(Keys.Left);
            press(Keys.Space);
            Assert.True(until(() => state() == game_state_t.level));
            Assert.Equal(world_id_t.cave, game.get_world_id());
            Assert.Equal(2, game.get_level_idx());
            Assert.Equal(menu_t.screen_id_t.score_attack, game.get_next_menu_screen());
        }

        [Fact]
        public void tutorial_pages_stay_within_0_to_3_and_the_last_is_reopened()
        {
            set(typeof(ms_tutorial_t), "sel_page_idx", 0);
            start();
            to_main_menu();
            choose(tutorial);
            // Left on page 0 and Right on page 3 stay where they are.
            Keys[] keys = { Keys.Left, Keys.Right, Keys.Right, Keys.Right, Keys.Right, Keys.Left };
            int[] pages = { 0, 1, 2, 3, 3, 2 };
            for (int i = 0; i < keys.Length; i++)
            {
                press(keys[i]);
                Assert.True(drawn("tutorial/page_" + pages[i]));
            }
            back_to_main();
            choose(tutorial);
            Assert.True(drawn("tutorial/page_2"));
        }

        [Fact]
        public void scrapbook_turns_pages_and_zooms_only_an_unlocked_scrap()
        {
            set(typeof(ms_scrapbook_t), "sel_page_idx", 0);
            set(typeof(ms_scrapbook_t), "sel_scrap_idx", 0);
            start();
            // A score of 900 on world 0 level 0 unlocks the first scrap on page 0, and the next
            // slot shows an empty scrap.
            scores()[0, 0] = 900;
            to_main_menu();
            choose(scrapbook);
            Assert.True(drawn("scrapbook/page_0") && drawn("scrapbook/octo_sel") && drawn("scrapbook/noscrap_unsel"));
            // Two presses of X stop at page 1, the last page, with no arrow to the right; Z goes
            // back.
            press(Keys.X);
            press(Keys.X);
            Assert.True(drawn("scrapbook/page_1") && drawn("page_left") && !drawn("page_right"));
            press(Keys.Z);
            press(Keys.Z);
            Assert.True(drawn("scrapbook/page_0") && drawn("scrapbook/octo_sel"));

            press(Keys.Space);
            Assert.True(drawn("scrapbook/octo_zoom") && !drawn("scrapbook/octo_sel"));
            // While the scrap is zoomed, X does not turn the page, and Escape closes only the
            // zoom.
            press(Keys.X);
            Assert.Equal(0, sel(typeof(ms_scrapbook_t), "sel_page_idx"));
            press(Keys.Escape);
            Assert.True(!drawn("scrapbook/octo_zoom") && drawn("scrapbook/octo_sel") && ready());

            // Space on an empty slot shows no zoom.
            press(Keys.Down);
            Assert.True(drawn("scrapbook/noscrap_sel"));
            press(Keys.Space);
            Assert.False(drawn("scrapbook/skull_zoom") || drawn("scrapbook/octo_zoom"));
            back_to_main();
        }

        [Fact]
        public void credits_leave_on_select_or_back_after_their_wait()
        {
            set(typeof(ms_credits_t), "timed_finish", false);
            start();
            to_main_menu();
            foreach (Keys key in new[] { Keys.Space, Keys.Escape })
            {
                choose(credits);
                Assert.True(drawn("movie/credits"));
                press(key);
                // After Space or Escape, the credits screen stays up for at least 27 more frames
                // without a fade, then returns to the main menu within 90 frames.
                step(27);
                Assert.True(screen() is ms_credits_t && ready());
                Assert.True(until(() => screen() is ms_main_t && ready(), 90));
            }
        }

        [Fact]
        public void credits_with_timed_finish_leave_after_11_seconds()
        {
            start();
            to_main_menu();
            ms_credits_t.set_timed_finish();
            choose(credits);
            // After the timed credits open, they are still up at 655 frames and gone within 40
            // more; timed_finish is cleared afterwards, so only that one showing was timed.
            step(655);
            Assert.True(screen() is ms_credits_t && ready());
            Assert.True(until(() => screen() is ms_main_t, 40));
            Assert.False(get<bool>(typeof(ms_credits_t), "timed_finish"));
        }

        [Fact]
        public void upsell_shows_cant_buy_to_nobody_signed_in_and_returns_on_back()
        {
            start(trial: true);
            to_main_menu();
            choose(unlock);
            Assert.IsType<ms_upsell_t>(screen());
            Assert.False(drawn("upsell/cant_buy"));
            foreach (Keys close in new[] { Keys.Space, Keys.Escape })
            {
                // Each Space shows the cannot-buy message, and Space or Escape closes the message
                // while leaving the upsell screen open.
                press(Keys.Space);
                Assert.True(drawn("upsell/cant_buy"));
                press(close);
                Assert.False(drawn("upsell/cant_buy"));
                Assert.True(screen() is ms_upsell_t && ready());
            }
            back_to_main();
        }
    }
}
