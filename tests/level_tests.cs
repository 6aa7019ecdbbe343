/*
 * Plays the first tower level, world 0 level 0, by holding and pressing keys frame by frame, and
 * reads the private state of Duke, the monster, the HUD, the sound and the pause menu by
 * reflection. Each test starts a fresh trial game and goes through the main menu before the level.
 * Helpers move Duke to where two platforms overlap, so that each plain jump lands on the next
 * platform, 80 units higher. The tests cover platform scoring and combos, landing at a platform's
 * edge, the ground, wall sticking, hitting and killing the monster, knockout types and trophies,
 * failing when the monster escapes, and the pause menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using princess_xna;
using Xunit;
using static princess_xna_tests.game_run;

namespace princess_xna_tests
{
    public class level_tests
    {
        /// <summary>
        /// Reaches the level through the logo and the main menu, so the level starts from the same
        /// path a player takes.
        /// </summary>
        static void begin()
        {
            start();
            to_main_menu();
            play(0, 0);
        }

        /// <summary>
        /// Each of these properties reads the live gi instances on every access, so after a retry
        /// they follow the new level, Duke and monster.
        /// </summary>
        static duke_t duke => duke_t.gi;
        static Vector2 pos => duke_t.gi.get_pos();
        static Vector2 vel => get<Vector2>(duke_t.gi, "vel");
        static level_t.coll_t coll => get<level_t.coll_t>(duke_t.gi, "coll");
        /// <summary>
        /// Sequence ids are compared with plain numbers in the tests: 2 for running, 8 for wall
        /// stick, 13 for ograb_fly and 15 for lamenting.
        /// </summary>
        static int seq => get<sprite_t>(duke_t.gi, "spr").get_seq_id();
        static int cnt => get<int>(duke_t.gi, "combo_cnt");
        static play_state_t play_state => level_t.gi.get_play_state();

        // walks left from the start to x 220, where a left and a right platform overlap
        static void to_overlap()
        {
            // Holds Left for at most 200 frames until x is below 248, then waits with no key held
            // until the speed is exactly 0, so Duke slides to a stop.
            until(() => pos.X < 248, 200, Keys.Left);
            until(() => vel.X == 0, 60);
        }

        static void jump()
        {
            press(Keys.Space);
            // Each jump must land within 300 frames, so a jump that misses every platform fails
            // here.
            Assert.True(until(() => coll.on_ground, 300));
        }

        static void double_jump()
        {
            // The second press begins 15 frames after the first: one frame held, one released,
            // then 13 idle.
            press(Keys.Space);
            step(13);
            press(Keys.Space);
        }

        static void settle()
        {
            // Waits up to 120 frames for both pause menu fades to finish; tests call it after each
            // change to the pause menu before pressing again.
            until(() => !get<fade_t>(pause_menu_t.gi, "all_fade").is_fading()
                && !get<fade_t>(pause_menu_t.gi, "group_fade").is_fading(), 120);
        }

        [Fact]
        public void run_jump_score_combo_up_and_drop_onto_touched()
        {
            begin();
            Assert.Equal(new Vector2(400, 0), pos);
            step(20, Keys.Left);
            // After 20 frames of Left, Duke moves at -4, the same speed the wall jump gives.
            Assert.Equal(-4f, vel.X);
            Assert.True(pos.X < 350);
            Assert.Equal(2, seq); // running
            to_overlap();

            jump();
            Assert.Equal(-80f, pos.Y);
            Assert.True(coll.plat.touched);
            Assert.Equal(1, duke.get_score());
            Assert.Equal(1, cnt);
            jump();
            // Each newly touched platform adds the count after it is raised: 1 for the first
            // platform and 2 for the second, making 3.
            Assert.Equal(-160f, pos.Y);
            Assert.Equal(3, duke.get_score());
            // Jumps 3 to 9 reach y -720 with a count of 9 and a score of 1 + ... + 9 = 45, while
            // the combo is still 1.
            for (int i = 3; i <= 9; i++) jump();
            Assert.Equal(1, duke.get_combo());
            jump();
            Assert.Equal(-800f, pos.Y);
            // The tenth platform raises the count to 10 and the combo to 2; the score is 45 + 10 =
            // 55.
            Assert.Equal(2, duke.get_combo());
            Assert.Equal(10, cnt);
            Assert.Equal(55, duke.get_score());

            // Down drops Duke through his platform, so he falls to the -720 platform he touched
            // before.
            press(Keys.Down);
            Assert.False(coll.on_ground);
            Assert.True(until(() => coll.on_ground, 100));
            Assert.Equal(-720f, pos.Y);
            Assert.Equal(1, duke.get_combo());
            Assert.Equal(0, cnt);
            // After the combo is lost, the platform Duke lands on reads as not touched.
            Assert.False(coll.plat.touched);
            // the old platform still pays cnt+1, then the lost combo (cnt+1)*combo
            Assert.Equal(55 + 11 + 11 * 2, duke.get_score());
            step();
            // The lost-combo background appears one frame after the landing.
            Assert.True(drawn("combo/combo_lost_bg"));
        }

        [Fact]
        public void a_fall_past_a_platform_edge_misses_it()
        {
            begin();
            // Calls the level's move with a bare collision record whose half width is 5, with no
            // Duke involved.
            level_t.coll_t c = new level_t.coll_t { base_w_half = 5 };
            Vector2 p = new Vector2(262, -89.5f), v = new Vector2(4, 10);
            level_t.gi.move(c, ref p, ref v); // crosses y -80 at x 265.8, past the left platform's end (260) and half Duke
            Assert.False(c.on_ground);
            p = new Vector2(250, -89.5f);
            v = new Vector2(4, 10);
            // From x 250, the line y -80 is crossed at x 253.8, within 260 + 5, so he lands; x
            // advances by the full 4 and y snaps to the line.
            level_t.gi.move(c, ref p, ref v);
            Assert.True(c.on_ground);
            Assert.Equal(new Vector2(254, -80), p);
        }

        [Fact]
        public void ground_neither_scores_nor_drops_and_ends_the_combo()
        {
            begin();
            // The ground's flags are exactly 1.
            Assert.Equal(1, coll.plat.flags);
            // Down on the ground does not drop him, and a jump from the ground away from the
            // overlap lands back on it without scoring.
            press(Keys.Down);
            step(10);
            Assert.True(coll.on_ground);
            Assert.Equal(0f, pos.Y);
            jump();
            Assert.Equal(0f, pos.Y);
            Assert.Equal(0, duke.get_score());
            Assert.Equal(0, cnt);

            to_overlap();
            jump();
            jump();
            Assert.Equal(-160f, pos.Y);
            Assert.Equal(3, duke.get_score());
            // Walks right past x 380, off the stacked platforms, so that Down drops him all the
            // way to the ground.
            until(() => pos.X > 380, 100, Keys.Right);
            until(() => vel.X == 0, 60);
            press(Keys.Down);
            Assert.True(until(() => coll.on_ground, 100));
            Assert.Equal(0f, pos.Y);
            // The ground pays no platform score, only the lost combo, (2 + 1) * 1 = 3, added to
            // the 3 he had.
            Assert.Equal(3 + 3 * 1, duke.get_score());
            Assert.Equal(0, cnt);
            Assert.False(coll.plat.touched);
            step();
            Assert.True(drawn("combo/combo_lost_bg"));
        }

        [Fact]
        public void wall_stick_then_wall_jump()
        {
            begin();
            // A jump started while holding Right carries Duke to the wall at x 467.
            step(1, Keys.Right, Keys.Space);
            Assert.True(until(() => pos.X == 467, 60, Keys.Right));
            step(2);
            Assert.Equal(8, seq); // wall_stick
            float y = pos.Y;
            step(5);
            // While wall-sticking, he stays at the same y and x, and he is not on the ground.
            Assert.Equal(y, pos.Y);
            Assert.Equal(467f, pos.X);
            Assert.False(coll.on_ground);

            press(Keys.Space);
            Assert.True(until(() => vel.Y < 0, 20));
            // The wall jump pushes him away from the wall at -4 and sends him upward, more than 40
            // units within 10 frames.
            Assert.Equal(-4f, vel.X);
            step(10);
            Assert.True(pos.X < 440);
            Assert.True(pos.Y < y - 40);
        }

        [Fact]
        public void double_jumps_hit_the_monster_three_times_to_win()
        {
            begin();
            monster_t m = monster_t.gi;
            // The HUD life icons are used up from the last one: hit n sets lives[3 - n] to
            // sequence 6.
            sprite_t[] lives = get<sprite_t[]>(hud_t.gi, "monster_lives");
            to_overlap();
            while (pos.Y - m.get_pos().Y > 180) jump();

            int score = duke.get_score(), c = cnt;
            double_jump();
            Assert.True(until(() => m.get_hit_cnt() > 0 || coll.on_ground, 100));
            Assert.Equal(1, m.get_hit_cnt());
            Assert.Equal(4f, vel.X); // knocked away, Duke is right of it
            // A hit pays the count plus 1, as landing on a new platform does.
            Assert.Equal(score + c + 1, duke.get_score());
            Assert.Equal(6, lives[2].get_seq_idx());
            Assert.Equal(0, lives[1].get_seq_idx());

            for (int hit = 2; hit <= 3; hit++)
            {
                // Waits for Duke to land and for the monster's fast_move_timer to run out, then
                // places the monster still, 60 above him.
                until(() => coll.on_ground && get<float>(m, "fast_move_timer") <= 0, 200);
                set(m, "pos", new Vector2(pos.X, pos.Y - 60));
                set(m, "vel", Vector2.Zero);
                jump(); // a single jump through it does not hit
                Assert.Equal(hit - 1, m.get_hit_cnt());
                set(m, "pos", new Vector2(pos.X, pos.Y - 150));
                double_jump();
                Assert.True(until(() => m.get_hit_cnt() == hit || coll.on_ground, 100));
                Assert.Equal(hit, m.get_hit_cnt());
                Assert.Equal(6, lives[3 - hit].get_seq_idx());
            }
            // The third hit kills the monster and the level is won.
            Assert.False(m.is_alive());
            Assert.Equal(play_state_t.win, play_state);
            step(25);
            Assert.False(drawn("hud/progress_bar"));
            // 25 frames later the progress bar is gone and Duke plays sequence 13.
            Assert.Equal(13, seq); // ograb_fly: a suplex
        }

        [Fact]
        public void ko_type_follows_the_combo_level()
        {
            begin();
            // Combos 1 to 3 give suplex, 4 and 5 give wing, and 6 gives eclipse; the loop indexes
            // this table up to combo_max, so a combo_max above 6 would throw.
            ko_type_t[] ko = { ko_type_t.suplex, ko_type_t.suplex, ko_type_t.suplex, ko_type_t.wing, ko_type_t.wing, ko_type_t.eclipse };
            for (int c = 1; c <= duke_t.combo_max; c++)
            {
                set(duke, "combo", c);
                Assert.Equal(ko[c - 1], duke.get_ko_type());
            }
            set(duke, "combo", 4);
            monster_t.gi.kill();
            step(15);
            Assert.Equal(play_state_t.win, play_state);
            Assert.True(drawn("duke/duke_wing_spread"));
            Assert.False(drawn("duke/duke"));
            Assert.True(until(() => state() == game_state_t.movie, 250));
            Assert.Equal(ko_type_t.wing, game.get_ko_type());
        }

        [Fact]
        public void a_trophy_won_is_kept_after_the_next_level()
        {
            begin();
            gprogress_t gp = gprogress_t.gi;
            Assert.False(gp.get_trophy_unlocked(7));
            set(monster_t.gi, "pos", new Vector2(200, -level_t.gi.get_height() + 900));
            monster_t.gi.kill();
            step();
            Assert.Equal(play_state_t.win, play_state);
            Assert.True(gp.get_trophy_unlocked(7)); // oh no you don't: won while it almost escaped
            Assert.True(until(() => state() == game_state_t.movie, 400));

            // In the next level, Duke's per-level trophy flag is false again, while the progress
            // still keeps trophy 7.
            play(0, 1);
            monster_t.gi.kill();
            step();
            Assert.Equal(play_state_t.win, play_state);
            Assert.False(get<bool>(duke, "trophy_oh_no_you_dont"));
            Assert.True(gp.get_trophy_unlocked(7));
            Assert.False(gp.get_trophy_unlocked(5)); // not all platforms touched
            Assert.False(gp.get_trophy_unlocked(6));
        }

        [Fact]
        public void monster_escaping_fails_the_level_then_retry_or_exit()
        {
            begin();
            for (int run = 0; run < 2; run++)
            {
                level_t lvl = level_t.gi;
                set(monster_t.gi, "pos", new Vector2(200, -lvl.get_height() + 2));
                Assert.True(until(() => monster_t.gi.escaped(), 20));
                step(2);
                Assert.Equal(15, seq); // lamenting
                // While lamenting, Duke ignores Left; play_state stays playing while the game
                // state moves to fail.
                float x = pos.X;
                step(30, Keys.Left);
                Assert.Equal(x, pos.X);
                Assert.Equal(play_state_t.playing, play_state);
                Assert.True(until(() => state() == game_state_t.fail, 200));
                Assert.True(until(() => game.get_fade().is_faded_in(), 60));
                Assert.True(drawn("fail/fail_bg"));
                if (run == 0)
                {
                    // Space picks the first option, retry: a new level instance with Duke at his
                    // start and a living monster.
                    press(Keys.Space);
                    Assert.True(until(() => state() == game_state_t.level, 60));
                    Assert.NotSame(lvl, level_t.gi);
                    Assert.Equal(new Vector2(400, 0), pos);
                    Assert.True(monster_t.gi.is_alive() && !monster_t.gi.escaped());
                }
                else
                {
                    // Down then Space picks the second option, which leaves for the menu and
                    // clears level_t.gi.
                    press(Keys.Down);
                    press(Keys.Space);
                    Assert.True(until(() => state() == game_state_t.menu, 60));
                    Assert.Null(level_t.gi);
                }
            }
        }

        [Fact]
        public void pause_resume_and_volume_rows()
        {
            begin();
            Assert.True(sound_t.gi.music_playing());
            press(Keys.P);
            settle();
            pause_menu_t pm = pause_menu_t.gi;
            Assert.True(get<bool>(pm, "paused"));
            // Pausing also pauses the sound and stops the music, and it freezes the positions of
            // Duke and the monster even with Right held.
            Assert.True(get<bool>(sound_t.gi, "paused"));
            Assert.False(sound_t.gi.music_playing());
            Vector2 p = pos, mp = monster_t.gi.get_pos();
            step(10, Keys.Right);
            Assert.Equal(p, pos);
            Assert.Equal(mp, monster_t.gi.get_pos());

            // The rows run resume 0, retry 1, sound effects 2, music 3 and exit 4; the effects
            // volume starts at 3, because one Left gives 2.
            press(Keys.Down);
            press(Keys.Down);
            press(Keys.Left);
            Assert.Equal(2, sound_t.gi.get_sfx_volume_idx());
            press(Keys.Right);
            // Two presses of Right from 2 stop at 3, and four presses of Left from 3 stop at 0, so
            // the index is kept within 0 to 3.
            press(Keys.Right);
            Assert.Equal(3, sound_t.gi.get_sfx_volume_idx());
            for (int i = 0; i < 4; i++) press(Keys.Left);
            Assert.Equal(0, sound_t.gi.get_sfx_volume_idx());
            press(Keys.Down);
            press(Keys.Left);
            Assert.Equal(2, sound_t.gi.get_music_volume_idx());
            Assert.Equal(0, sound_t.gi.get_sfx_volume_idx());
            // The music volume is its index over 3: index 2 gives 2/3, checked to 3 decimal
            // places.
            Assert.Equal(2 / 3f, get<SoundEffectInstance>(sound_t.gi, "music_intro_inst").Volume, 3);

            // Three presses of Up go from the music row back to resume, and Space unpauses within
            // 60 frames.
            press(Keys.Up);
            press(Keys.Up);
            press(Keys.Up);
            press(Keys.Space);
            Assert.True(until(() => !get<bool>(pm, "paused"), 60));
            Assert.False(get<bool>(sound_t.gi, "paused"));
            Assert.True(sound_t.gi.music_playing());
            step(10, Keys.Right);
            Assert.True(pos.X > p.X);
        }

        [Fact]
        public void pause_retry_and_exit_ask_first()
        {
            begin();
            level_t lvl = level_t.gi;
            to_overlap();
            // Four jumps raise Duke and the camera, so a retry that kept the old camera would fail
            // the camera check below.
            for (int i = 0; i < 4; i++) jump(); // the camera climbs with Duke
            press(Keys.P);
            settle();
            press(Keys.Down);
            press(Keys.Space); // retry: are you sure? no is preselected
            settle();
            // Group 1 is the retry confirmation, where yes sits above the preselected no.
            Assert.Equal(1, (int)get<object>(pause_menu_t.gi, "cur_group"));
            press(Keys.Space); // no
            settle();
            Assert.Equal(0, (int)get<object>(pause_menu_t.gi, "cur_group"));
            Assert.Equal(1, get<int>(pause_menu_t.gi, "cur_row")); // back on retry
            Assert.Same(lvl, level_t.gi);
            // Opens the confirmation again, and Up moves to yes.
            press(Keys.Space);
            settle();
            press(Keys.Up);
            press(Keys.Space); // yes
            Assert.True(until(() => level_t.gi != lvl, 100));
            Assert.Equal(new Vector2(400, 0), pos);
            Assert.Equal(-504f, camera_t.gi.get_pos().Y); // the new level's first frame, no sweep down
            Assert.True(drawn("world_tower/ground"));
            Assert.False(get<bool>(sound_t.gi, "paused"));
            Assert.Equal(game_state_t.level, state());

            step(5);
            press(Keys.P);
            settle();
            press(Keys.Up); // wraps to exit
            press(Keys.Space);
            settle();
            // Group 2 is the exit confirmation; Escape closes it without leaving, and here yes is
            // one Down from the start.
            Assert.Equal(2, (int)get<object>(pause_menu_t.gi, "cur_group"));
            press(Keys.Escape);
            settle();
            Assert.Equal(4, get<int>(pause_menu_t.gi, "cur_row")); // back on exit
            Assert.Equal(game_state_t.level, state());
            press(Keys.Space);
            settle();
            press(Keys.Down);
            press(Keys.Space); // yes
            Assert.True(until(() => state() == game_state_t.menu, 100));
            Assert.Null(level_t.gi);
        }
    }
}
