/*
 * Checks the game's rules one piece at a time: fade and camera stepping, input mapping and key
 * repeat, medal limits and world unlocks, trial limits, progress updates and trophies, saving and
 * loading, sound, and number sprites. Many tests write gprogress_t's scores array in place through
 * reflection and read back what its getters derive from it. Others end a level with finish, which
 * sets duke_t's fields and runs update_progress for a chosen world and level. scores is indexed by
 * world (0 to 5) and level (0 to 3), where level 0 is the story level and 1 to 3 are score attack
 * levels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using princess_xna;
using Xunit;
using static Microsoft.Xna.Framework.Audio.SoundState;
using static princess_xna.medal_id_t;
using static princess_xna_tests.game_run;

namespace princess_xna_tests;

public class rules_tests
{
    /// <summary>
    /// Index i is 0 for bronze, 1 for silver and 2 for gold, as the medal test checks against
    /// scores.
    /// </summary>
    static int limit(int w, int l, int i) { return world_desc_t.data[w].level_descs[l].medal_limits[i]; }

    // a level won as duke_t ends it: its score and combos, then update_progress
    static void finish(int w, int l, int score, int combo = 1, int combo_cnt = 0)
    {
        // The world and level are set first, so update_progress records the result against them.
        game.set_world_level(w, l);
        set(duke_t.gi, "score", score);
        set(duke_t.gi, "combo", combo);
        set(duke_t.gi, "highest_combo_cnt", combo_cnt);
        gprogress_t.gi.update_progress();
    }

    [Fact]
    public void fade_steps_a_thirtieth_toward_its_end_and_reports_it_only_while_heading_there()
    {
        fade_t f = new fade_t();
        // Each update moves the value a thirtieth of the way, so fading in from 0 takes 30
        // updates.
        f.start_fading_in();
        // The check comes before each update, so it runs after 0 to 29 updates and always finds
        // the fade unfinished.
        for (int i = 0; i < 30; i++, f.update())
            Assert.False(f.is_faded_in());
        Assert.True(f.is_faded_in());
        f.update();
        // After stopping, the value stays at 1, but neither finished flag is reported.
        f.stop_fading();
        f.update();
        Assert.Equal((1f, false, false), (f.get_value(), f.is_faded_in(), f.is_faded_out()));
        f.start_fading_out();
        Assert.False(f.is_faded_in());
        // From 1, one update leaves 29/30.
        f.update();
        Assert.Equal(29 / 30f, f.get_value(), 4);
        for (int i = 1; i < 30; i++, f.update())
            Assert.False(f.is_faded_out());
        Assert.True(f.is_faded_out());
        // An extra update past the end holds the value at 0.
        f.update();
        Assert.Equal(0f, f.get_value());
        f.stop_fading();
        Assert.False(f.is_faded_out());
        // set_faded_in and set_faded_out jump straight to an end; a fade started afterward reports
        // unfinished at once.
        f.set_faded_in();
        f.start_fading_out();
        f.set_faded_out();
        Assert.True(f.is_faded_out());
        f.start_fading_in();
        Assert.False(f.is_faded_in());
    }

    [Fact]
    public void camera_closes_a_share_of_the_distance_capped_in_y_and_settles_in_range()
    {
        camera_t cam = new camera_t();
        // 0.25 is the share of the remaining distance closed each update, 10 caps the y move per
        // update, and within a y distance of 4 the camera lands on the target.
        cam.set_target_step(0.25f, 4f, 10f);
        cam.set_target_pos(100f, -200f);
        cam.update();
        // x moves 0.25 × 100 = 25, while y's 0.25 × 200 = 50 is cut to 10.
        Assert.Equal(new Vector2(25f, -10f), cam.get_pos());
        cam.update();
        // x closes a quarter of the remaining 75 and reaches 43.75; y again moves the full 10.
        Assert.Equal(new Vector2(43.75f, -20f), cam.get_pos());
        cam.set_target_pos(43.75f, 100f);
        cam.update();
        // The cap holds downward too: a quarter of the 120 to go is 30, cut to 10.
        Assert.Equal(new Vector2(43.75f, -10f), cam.get_pos());
        cam.set_target_pos(43.75f, -6f);
        cam.update();
        // With y exactly 4 from the target, it lands there instead of moving a quarter of the way.
        Assert.Equal(new Vector2(43.75f, -6f), cam.get_pos());
    }

    [Fact]
    public void every_input_id_answers_its_keys_and_only_menu_moves_repeat()
    {
        // Left, Right, Up, Down and Space each map to two ids, one from the first group and one
        // from the second.
        Keys[] keys = { Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Z, Keys.X, Keys.Space, Keys.Escape, Keys.P,
                        Keys.Left, Keys.Right, Keys.Down, Keys.Up, Keys.Space }; // by input_id_t
        Assert.Equal((int)input_id_t.num, keys.Length);
        var ids = Enumerable.Range(0, keys.Length).Select(i => (input_id_t)i).ToArray();
        start();
        input_t input = input_t.gi;
        Keyboard.SetKeys(Keys.Left);
        input.poll();
        // The first Left poll comes before any player is chosen.
        Assert.False(input.is_on(input_id_t.menu_left)); // no player yet
        Keyboard.SetKeys(Keys.Space);
        // Holding Space lets the input pick its player, after which ids respond.
        Assert.True(input.init_player_idx());

        int[] repeats = { 0, 21, 24, 27, 30, 33, 36, 39 }; // the press, 0.35 s later, then every 0.04 s
        // Each distinct key starts from a released state polled once, so its first held frame
        // counts as a fresh press.
        foreach (Keys key in keys.Distinct())
        {
            Keyboard.SetKeys();
            input.poll();
            Keyboard.SetKeys(key);
            var pressed = ids.Select(id => new List<int>()).ToArray();
            for (int frame = 0; frame < 40; frame++)
            {
                input.poll();
                foreach (input_id_t id in ids)
                {
                    // Each id is on exactly while the key mapped to it is held.
                    Assert.True(input.is_on(id) == (keys[(int)id] == key), id + " on " + key);
                    if (input.is_pressed(id))
                        pressed[(int)id].Add(frame);
                }
            }
            foreach (input_id_t id in ids.Where(id => keys[(int)id] == key))
                Assert.Equal(id <= input_id_t.menu_page_right ? repeats : new[] { 0 }, pressed[(int)id]);
            Keyboard.SetKeys();
            input.poll();
            // Releasing the key turns every id off.
            Assert.DoesNotContain(ids, id => input.is_on(id));
        }
    }

    [Fact]
    public void medals_follow_the_score_limits_and_each_world_unlocks_the_next()
    {
        start(trial: false);
        gprogress_t gp = gprogress_t.gi;
        int[,] scores = get<int[,]>(gp, "scores");
        for (int w = 0; w < 6; w++)
            for (int l = 0; l < 4; l++)
            {
                int b = limit(w, l, 0), s = limit(w, l, 1), g = limit(w, l, 2);
                Assert.True(0 < b && b < s && s < g);
                // With limits b, s and g: 0 is locked, 1 to b − 1 black, b to s − 1 bronze, s to g
                // − 1 silver, and g or more gold.
                var cases = new[] { (0, locked), (1, black), (b - 1, black), (b, bronze), (s - 1, bronze), (s, silver), (g - 1, silver), (g, gold) };
                foreach (var (score, medal) in cases)
                {
                    scores[w, l] = score;
                    Assert.Equal(medal, gp.get_medal(w, l));
                }
                // Reset so later checks start from an empty table.
                scores[w, l] = 0;
            }

        Assert.True(gp.is_world_unlocked(0));
        for (int w = 1; w < 5; w++)
        {
            // Gold on the previous world's level 1 alone does not open world w; any score on that
            // world's story level 0 does.
            scores[w - 1, 1] = limit(w - 1, 1, 2);
            Assert.False(gp.is_world_unlocked(w));
            scores[w - 1, 0] = 1;
            Assert.True(gp.is_world_unlocked(w));
            Assert.Equal(w, gp.get_highest_unlocked_world_idx());
        }
        for (int w = 0; w < 5; w++) // New York: gold on the five story levels
        {
            // Earlier story levels are already gold, so one level just short keeps world 5 locked.
            scores[w, 0] = limit(w, 0, 2) - 1;
            Assert.False(gp.is_world_unlocked(5));
            scores[w, 0] = limit(w, 0, 2);
        }
        Assert.True(gp.is_world_unlocked(5));
        Assert.Equal(5, gp.get_highest_unlocked_world_idx());
    }

    [Fact]
    public void the_trial_locks_worlds_past_the_second_and_their_medals()
    {
        start(trial: true);
        gprogress_t gp = gprogress_t.gi;
        int[,] scores = get<int[,]>(gp, "scores");
        // Gold on all 24 levels.
        for (int i = 0; i < 24; i++)
            scores[i / 4, i % 4] = limit(i / 4, i % 4, 2);
        // In trial only worlds 0 and 1 open, and locked worlds report locked medals despite their
        // gold scores.
        Assert.Equal(1, gp.get_highest_unlocked_world_idx());
        for (int w = 0; w < 6; w++)
        {
            Assert.Equal(w <= 1, gp.is_world_unlocked(w));
            Assert.Equal(w <= 1 ? gold : locked, gp.get_medal(w, 0));
            Assert.Equal(w <= 1 ? gold : locked, gp.get_score_attack_medal(w, 3));
        }
        // Leaving trial mode shows the same stored scores: world 5 opens and reports gold.
        Guide.SimulateTrialMode = false;
        Assert.True(gp.is_world_unlocked(5));
        Assert.Equal(gold, gp.get_medal(5, 3));
    }

    [Fact]
    public void score_attack_opens_level_1_with_any_story_medal_and_the_next_after_bronze()
    {
        start(trial: false);
        gprogress_t gp = gprogress_t.gi;
        int[,] scores = get<int[,]>(gp, "scores");
        Assert.Equal(locked, gp.get_score_attack_medal(0, 1));
        // Any story score on world 0 opens its score attack level 1 as unlocked, while level 2
        // stays locked.
        scores[0, 0] = 1;
        Assert.Equal((unlocked, locked), (gp.get_score_attack_medal(0, 1), gp.get_score_attack_medal(0, 2)));
        for (int l = 1; l < 3; l++)
        {
            // One below bronze shows black and keeps the next level locked; reaching bronze opens
            // it.
            scores[0, l] = limit(0, l, 0) - 1;
            Assert.Equal((black, locked), (gp.get_score_attack_medal(0, l), gp.get_score_attack_medal(0, l + 1)));
            scores[0, l] = limit(0, l, 0);
            Assert.Equal(unlocked, gp.get_score_attack_medal(0, l + 1));
        }
        // World 1's levels stay locked, since world 1 level 0 has no score.
        Assert.Equal(locked, gp.get_score_attack_medal(1, 1));
    }

    [Fact]
    public void update_progress_keeps_best_scores_and_flags_what_a_level_newly_unlocked()
    {
        start(trial: false);
        // A level is started first, so finish has a duke_t.gi to write to.
        play(0, 0);
        gprogress_t gp = gprogress_t.gi;
        finish(0, 0, 600);
        // A first score of 600 is kept, opens world 1 and raises the new score attack flag, but
        // earns no scrap.
        Assert.Equal((600, true, true, false),
            (gp.get_score(0, 0), gp.is_world_unlocked(1), gp.get_new_score_attack_unlocked(), gp.get_last_level_new_scrap()));
        gp.clear_new_score_attack_unlocked();
        // A lower score leaves the best at 600, and with the flag cleared it is not raised again.
        finish(0, 0, 300);
        Assert.Equal((600, false), (gp.get_score(0, 0), gp.get_new_score_attack_unlocked()));
        finish(0, 0, limit(0, 0, 2));
        Assert.True(gp.get_last_level_new_scrap());
        // Finishing another level clears the last-level scrap flag, while the overall new-scrap
        // flag stays set.
        finish(0, 1, 100);
        Assert.Equal((false, true), (gp.get_last_level_new_scrap(), gp.get_new_scrap()));

        // In world 4 only finishing story level 0 sets temple_first_finished and unlocks scrap 6;
        // a second finish clears the flag again.
        finish(4, 1, 10);
        Assert.False(gp.get_temple_first_finished());
        finish(4, 0, 10);
        Assert.Equal((true, true), (gp.get_temple_first_finished(), gp.get_scrap_unlocked(6)));
        finish(4, 0, 20);
        Assert.False(gp.get_temple_first_finished());
        // Golds on worlds 1 to 3 join world 0's, making four.
        for (int w = 1; w < 4; w++)
            finish(w, 0, limit(w, 0, 2));
        Assert.False(gp.get_new_york_just_unlocked());
        finish(4, 0, limit(4, 0, 2)); // the fifth gold story medal
        Assert.True(gp.get_new_york_just_unlocked());
        // Only the finish that completes the set raises the flag; repeating the gold clears it.
        finish(4, 0, limit(4, 0, 2));
        Assert.False(gp.get_new_york_just_unlocked());
    }

    [Fact]
    public void update_progress_counts_kos_combos_and_dukes_trophies()
    {
        start(trial: false);
        play(0, 0);
        gprogress_t gp = gprogress_t.gi;
        int[] combos = { 3, 4, 6 }; // suplex KOs up to combo 3, wing ones below 6, eclipse at 6
        for (int t = 0; t < 3; t++)
        {
            for (int i = 0; i < 10; i++)
            {
                Assert.False(gp.get_trophy_unlocked(t));
                // Ten finishes with the same combo unlock trophy t on the tenth, and the last
                // level reports it as new.
                finish(0, 0, 1, combos[t]);
            }
            Assert.Equal((true, true), (gp.get_trophy_unlocked(t), gp.get_last_level_new_trophy()));
        }
        // A later finish clears the last-level trophy flag, while the overall new-trophy flag
        // stays set.
        finish(0, 0, 1);
        Assert.Equal((false, true), (gp.get_last_level_new_trophy(), gp.get_new_trophy()));

        // A best combo count of 151 unlocks trophy 4 where 150 does not; trophy 3 comes only with
        // the later 101, not with 151 or 100.
        foreach (var (cnt, t3, t4) in new[] { (150, false, false), (151, false, true), (100, false, true), (101, true, true) })
        {
            finish(0, 0, 1, 1, cnt);
            Assert.Equal((t3, t4), (gp.get_trophy_unlocked(3), gp.get_trophy_unlocked(4)));
        }

        string[] flags = { "trophy_stone_cold_climbing", "trophy_got_it_dropped_it", "trophy_oh_no_you_dont" };
        for (int i = 0; i < 3; i++)
        {
            Assert.False(gp.get_trophy_unlocked(5 + i));
            set(duke_t.gi, flags[i], true);
            // Each duke_t flag set during one finish unlocks its trophy, 5 to 7, and the trophy
            // stays unlocked after the flag is cleared.
            finish(0, 0, 1);
            set(duke_t.gi, flags[i], false);
        }
        finish(0, 0, 1);
        Assert.All(new[] { 5, 6, 7 }, t => Assert.True(gp.get_trophy_unlocked(t)));
    }

    [Fact]
    public void full_sets_of_medals_unlock_their_trophies_and_scraps()
    {
        start(trial: false);
        gprogress_t gp = gprogress_t.gi;
        int[,] scores = get<int[,]>(gp, "scores");
        for (int w = 0; w < 6; w++)
        {
            Assert.Equal((false, false), (gp.get_scrap_unlocked(7), gp.get_trophy_unlocked(10)));
            // Just below gold on world w's story level gives no scrap w; scrap 6 already shows
            // once world 4 has a score.
            scores[w, 0] = limit(w, 0, 2) - 1;
            Assert.Equal((false, w >= 4), (gp.get_scrap_unlocked(w), gp.get_scrap_unlocked(6))); // 6: the temple finished
            scores[w, 0] = limit(w, 0, 2);
            Assert.True(gp.get_scrap_unlocked(w));
        }
        // Scrap 7 and trophy 10 need gold on all six story levels.
        Assert.Equal((true, true), (gp.get_scrap_unlocked(7), gp.get_trophy_unlocked(10)));

        for (int g = 0; g < 2; g++) // a score on every score attack level, then gold on each
        {
            for (int i = 0; i < 18; i++)
            {
                Assert.False(gp.get_trophy_unlocked(8 + g));
                // i / 3 picks the world and 1 + i % 3 the score attack level, covering all 18.
                scores[i / 3, 1 + i % 3] = g == 0 ? 1 : limit(i / 3, 1 + i % 3, 2);
            }
            // Trophy 8 needs any score on every score attack level; trophy 9 needs gold on all of
            // them.
            Assert.Equal((true, g == 1), (gp.get_trophy_unlocked(8), gp.get_trophy_unlocked(9)));
        }

        Assert.False(gp.get_trophy_unlocked(11));
        set(gp, "ko_cnt", new[] { 10, 10, 10 });
        set(gp, "middle_combo_cnt", 101);
        set(gp, "highest_combo_cnt", 151);
        foreach (string f in new[] { "trophy_stone_cold_climbing", "trophy_got_it_dropped_it", "trophy_oh_no_you_dont" })
            set(gp, f, true);
        // With the KO, combo and flag conditions set directly on gprogress_t, the count reaches
        // 12, which includes trophy 11.
        Assert.Equal(12, gp.get_trophy_unlocked_num());
    }

    [Fact]
    public void progress_survives_a_save_and_a_restart_but_not_a_foreign_or_altered_file()
    {
        string root = new_storage();
        start(trial: false, storage: root);
        gprogress_t gp = gprogress_t.gi;
        int[,] scores = get<int[,]>(gp, "scores");
        for (int i = 0; i < 24; i++)
            scores[i / 4, i % 4] = 1000 + i;
        set(gp, "ko_cnt", new[] { 11, 12, 13 });
        set(gp, "middle_combo_cnt", 99);
        // Flags are changed too, so they are part of what must survive.
        gp.clear_new_story();
        gp.set_post_kong_intro_played();
        gp.set_score_tut_displayed();
        byte[] progress = gp.get_data_bytes();
        save_load_t.gi.start_get_device();
        save_load_t.gi.save();

        start(trial: false, storage: root);
        // Before the menu finds the device, progress is at its defaults, which differ from the
        // saved bytes.
        byte[] none = gprogress_t.gi.get_data_bytes();
        Assert.NotEqual(progress, none);
        to_main_menu(); // loads once press start finds the device
        Assert.Equal(progress, gprogress_t.gi.get_data_bytes());

        string file = Path.Combine(root, "MPSMP", "gamedata.sav");
        byte[] saved = File.ReadAllBytes(file);
        foreach (int at in new[] { 0, 4, saved.Length - 8, saved.Length - 1 }) // the version, a score, each hash
        {
            byte[] altered = (byte[])saved.Clone();
            // One bit is flipped per case.
            altered[at] ^= 1;
            File.WriteAllBytes(file, altered);
            // Reset first, so a rejected file leaves default progress for the comparison.
            gprogress_t.gi.reset();
            save_load_t.gi.load();
            Assert.Equal(none, gprogress_t.gi.get_data_bytes());
        }
    }

    [Fact]
    public void music_plays_its_intro_then_its_loop_and_holds_while_paused()
    {
        start();
        Assert.True(until(() => screen() is ms_main_t)); // the menu starts its music with the main screen
        sound_t s = sound_t.gi;
        var intro = get<SoundEffectInstance>(s, "music_intro_inst");
        var loop = get<SoundEffectInstance>(s, "music_loop_inst");
        // The intro's length in frames, at 60 steps a second.
        int frames = (int)Math.Round(get<SoundEffect>(s, "music_intro").Duration.TotalSeconds * 60);
        Assert.Equal((Playing, Stopped), (intro.State, loop.State));
        step(frames / 2 - 1);
        s.set_paused(true);
        step(frames / 2 + 10); // paused past the intro's end
        Assert.Equal((Paused, Stopped), (intro.State, loop.State));
        s.set_paused(false);
        step(frames / 2 - 1);
        // Unpaused frames total about two less than the intro's length, so the intro still plays:
        // paused frames are not counted.
        Assert.Equal((Playing, Stopped), (intro.State, loop.State));
        step(2);
        // Two more frames end the intro and start the looping part.
        Assert.Equal((Stopped, Playing, true), (intro.State, loop.State, loop.IsLooped));
        for (int v = 0; v <= sound_t.volume_idx_max; v++)
        {
            s.set_music_volume_idx(v);
            // Volume index v sets both music instances to v / 3.
            Assert.All(new[] { intro, loop }, i => Assert.Equal(v / 3f, i.Volume, 5));
        }
    }

    [Fact]
    public void sound_effects_take_the_volume_steps_hold_while_paused_and_are_dropped_once_stopped()
    {
        start();
        sound_t s = sound_t.gi;
        // sfxs and sfx_insts are read directly to watch an effect being added and later dropped.
        var sfxs = get<List<sfx_t>>(s, "sfxs");
        var insts = get<List<SoundEffectInstance>>(s, "sfx_insts");
        s.play_sfx("sfx/menu/dir");
        sfx_t sfx = sfxs[sfxs.Count - 1];
        SoundEffectInstance inst = sfx.get_snd_inst();
        for (int v = 0; v <= sound_t.volume_idx_max; v++)
        {
            s.set_sfx_volume_idx(v);
            // Every live effect instance takes v / 3.
            Assert.All(insts, i => Assert.Equal(v / 3f, i.Volume, 5));
        }
        s.set_paused(true);
        step(60);
        Assert.Equal(Paused, inst.State);
        s.set_paused(false);
        int frames = (int)Math.Round(filesys_t.gi.load_snd_eff("sfx/menu/dir").Duration.TotalSeconds * 60);
        // Paused time is not counted: one frame short of the effect's length after unpausing, it
        // is still listed; two more frames remove it from both lists.
        step(frames - 1);
        Assert.Contains(sfx, sfxs);
        step(2);
        Assert.DoesNotContain(sfx, sfxs);
        Assert.DoesNotContain(inst, insts);
    }

    [Fact]
    public void sounds_made_after_the_sfx_volume_is_set_take_it()
    {
        start(trial: false);
        sound_t.gi.set_sfx_volume_idx(0); // as the pause menu sets it before a retry builds the level again
        play(0, 0);
        sound_t.gi.play_sfx("sfx/menu/dir");
        Assert.All(get<List<SoundEffectInstance>>(sound_t.gi, "sfx_insts"), i => Assert.Equal(0f, i.Volume));
    }

    [Fact]
    public void sprite_numbers_put_commas_every_three_digits_and_hide_leading_zeros()
    {
        start();
        Func<sprite_number_t, string> shown = n => string.Concat(get<sprite_t[]>(n, "digits")
            .Where(d => d.is_visible()).Select(d => "0123456789-,/"[(int)d.get_frame_idx()]));
        var modes = new[] { sprite_number_t.disp_t.normal, sprite_number_t.disp_t.dash_if_zero, sprite_number_t.disp_t.leading_zeros };
        // Seven slots each: six digits and one comma.
        var nums = modes.Select(m => new sprite_number_t(sprite_number_t.size_t.small, 7, m, renderer_t.layer_t.hud_top)).ToArray();
        // At zero, normal shows 0, dash_if_zero shows a dash, and leading_zeros fills every slot.
        Assert.Equal(new[] { "0", "-", "000,000" }, nums.Select(shown));
        // A comma goes before each group of three digits from the right, so 1204 shows 1,204.
        foreach (var (n, text) in new[] { (123456, "123,456"), (1204, "1,204"), (120, "120"), (7, "7"), (0, "0") })
        {
            nums[0].set_number(n);
            Assert.Equal(text, shown(nums[0]));
        }
        nums[1].set_number(10);
        Assert.Equal("10", shown(nums[1]));
        nums[1].set_number(0);
        Assert.Equal("-", shown(nums[1]));
        nums[2].set_number(1204);
        // Leading zeros fill the unused slots, comma included.
        Assert.Equal("001,204", shown(nums[2]));
        foreach (sprite_number_t n in nums)
            n.dispose();
    }
}
