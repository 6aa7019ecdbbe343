/*
 * Keeps the player's progress: the best score per world and level, knock-out counts per type,
 * combo records and a set of one-shot flags. Medals, world and score-attack unlocks, scraps and
 * most trophies are not stored; they are recomputed on demand from those values against
 * world_desc_t.data. update_progress reads the run just played from game_t.gi and duke_t.gi. It
 * snapshots the derived unlock state, records the run, then diffs against the snapshot to raise
 * "new" flags that stay set until their clear_ method runs. get_data_bytes and set_data_bytes
 * flatten the stored fields into bytes and back.
 */
using System;
using System.Text;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    public class gprogress_t
    {
        public static gprogress_t gi;

        /// <summary>
        /// Best score per world and level; 0 means never scored, which get_medal_by_score reports
        /// as locked.
        /// </summary>
        private int[,] scores = new int[(int)world_id_t.num, (int)world_level_t.num];
        private int[] ko_cnt = new int[(int)ko_type_t.num];
        /// <summary>
        /// Highest combo seen that stayed below 150; trophy 3 needs it above 100, so only a single
        /// run with a combo of 101 to 149 counts.
        /// </summary>
        private int middle_combo_cnt;
        private int highest_combo_cnt;
        private bool new_story;
        private bool new_scrap;
        private bool new_trophy;
        private bool last_level_new_scrap;
        private bool last_level_new_trophy;
        private bool new_score_attack_unlocked;
        private bool trophy_got_it_dropped_it;
        private bool trophy_stone_cold_climbing;
        private bool trophy_oh_no_you_dont;
        private bool temple_first_finished;
        private bool new_york_just_unlocked;
        private bool post_kong_intro_played;
        private bool story_tut_displayed;
        private bool score_tut_displayed;

        public gprogress_t()
        {
            gi = this;
            // Leaves new_story set and every score, count and other flag cleared.
            reset();
        }

        public void dispose()
        {
            gi = null;
        }

        public void reset()
        {
            for (int wi = 0; wi < (int)world_id_t.num; wi++) for (int li = 0; li < (int)world_level_t.num; li++) scores[wi, li] = 0;
            for (int ki = 0; ki < (int)ko_type_t.num; ki++) ko_cnt[ki] = 0;
            middle_combo_cnt = 0;
            highest_combo_cnt = 0;
            new_story = true;
            new_scrap = false;
            new_trophy = false;
            last_level_new_scrap = false;
            last_level_new_trophy = false;
            new_score_attack_unlocked = false;
            trophy_got_it_dropped_it = false;
            trophy_stone_cold_climbing = false;
            trophy_oh_no_you_dont = false;
            temple_first_finished = false;
            new_york_just_unlocked = false;
            post_kong_intro_played = false;
            story_tut_displayed = false;
            score_tut_displayed = false;
        }

        /// <summary>
        /// The new-story flag is reported only while unlock_all_levels is off.
        /// </summary>
        public bool get_new_story() { return new_story && game_t.gi.unlock_all_levels == false; }
        public void clear_new_story() { new_story = false; }
        public bool get_new_scrap() { return new_scrap; }
        public void clear_new_scrap() { new_scrap = false; }
        public bool get_last_level_new_scrap() { return last_level_new_scrap; }
        public bool get_new_trophy() { return new_trophy; }
        public void clear_new_trophy() { new_trophy = false; }
        public bool get_last_level_new_trophy() { return last_level_new_trophy; }
        public int get_score(int world_idx, int level_idx) { return scores[world_idx, level_idx]; }
        public bool get_new_score_attack_unlocked() { return new_score_attack_unlocked; }
        public void clear_new_score_attack_unlocked() { new_score_attack_unlocked = false; }
        public bool get_temple_first_finished() { return temple_first_finished; }
        public bool get_new_york_just_unlocked() { return new_york_just_unlocked; }
        public bool get_post_kong_intro_played() { return post_kong_intro_played; }
        public void set_post_kong_intro_played() { post_kong_intro_played = true; }
        public bool get_story_tut_displayed() { return story_tut_displayed; }
        public void set_story_tut_displayed() { story_tut_displayed = true; }
        public bool get_score_tut_displayed() { return score_tut_displayed; }
        public void set_score_tut_displayed() { score_tut_displayed = true; }

        public medal_id_t get_medal(int world_idx, int level_idx)
        {
            // In trial mode every world above index 1 reads as locked whatever its score, which
            // also keeps closed every unlock, scrap and trophy that needs those medals.
            if (Guide.IsTrialMode && world_idx > 1)
                return medal_id_t.locked;
            int score = scores[world_idx, level_idx];
            return world_desc_t.get_medal_by_score(world_idx, level_idx, score);
        }

        public medal_id_t get_score_attack_medal(int world_idx, int level_idx)
        {
            // Once the level has any score its own medal is returned; otherwise only unlocked or
            // locked is decided.
            medal_id_t m = get_medal(world_idx, level_idx);
            if (m != medal_id_t.locked) 
                return m;
            if (game_t.gi.unlock_all_levels)
                return medal_id_t.unlocked;
            medal_id_t pm = get_medal(world_idx, level_idx - 1);
            // && binds tighter than ||, so this reads (pm >= black && level_idx == 1) || pm >=
            // bronze: the first score level opens with any nonzero story score (black or better),
            // later levels need bronze on the level before.
            if (pm >= medal_id_t.black && level_idx == 1 || pm >= medal_id_t.bronze) 
                return medal_id_t.unlocked;
            return medal_id_t.locked;
        }

        public void get_next_medal_score(int world_idx, int level_idx, medal_id_t cur_medal, out medal_id_t next_medal, out int next_score)
        {
            // Anything ranked below bronze aims at bronze, and gold aims at gold again;
            // subtracting bronze then indexes medal_limits as bronze 0, silver 1, gold 2, the same
            // slots get_medal_by_score tests. Example: with limits 750, 1250, 1700, a silver gives
            // gold and 1700.
            if (cur_medal < medal_id_t.bronze)
                next_medal = medal_id_t.bronze;
            else if (cur_medal == medal_id_t.gold)
                next_medal = medal_id_t.gold;
            else
                next_medal = cur_medal + 1;
            level_desc_t level_desc = world_desc_t.data[world_idx].level_descs[level_idx];
            next_score = level_desc.medal_limits[next_medal - medal_id_t.bronze];
        }

        public void update_progress()
        {
            // These snapshots must come before the score is written below, since every derived
            // state they capture is read from scores.
            int highest_unlocked_world_idx = get_highest_unlocked_world_idx();

            bool[] scrap_unlocked = new bool[ms_scrapbook_t.scrap_num];
            for (int si = 0; si < ms_scrapbook_t.scrap_num; si++) scrap_unlocked[si] = get_scrap_unlocked(si);
            
            bool[] trophy_unlocked = new bool[ms_trophy_room_t.trophy_num];
            for (int ti = 0; ti < ms_trophy_room_t.trophy_num; ti++) trophy_unlocked[ti] = get_trophy_unlocked(ti);

            bool was_new_york_unlocked = is_world_unlocked((int)world_id_t.new_york);

            int unlocked_score_attack_cnt = 0;
            // Counts the score levels (index 1 and up) that are not locked, for comparison after
            // the new score is stored.
            for (int pwi = 0; pwi < (int)world_id_t.num; pwi++) for (int pli = 1; pli < (int)world_level_t.num; pli++) if (get_score_attack_medal(pwi, pli) != medal_id_t.locked) unlocked_score_attack_cnt++;

            int cur_wi = (int)game_t.gi.get_world_id();
            int cur_li = game_t.gi.get_level_idx();
            int cur_score = duke_t.gi.get_score();
            int cur_combo_cnt = duke_t.gi.get_highest_combo_cnt();
            ko_type_t ko_type = duke_t.gi.get_ko_type();

            // Reads the stored score before it is overwritten, so this is true only when the
            // temple story level had no score until this call.
            temple_first_finished = cur_wi == (int)world_id_t.temple && cur_li == 0 && scores[cur_wi, cur_li] == 0;

            // Only a better run is kept; a lower score leaves the stored value and its medal
            // unchanged.
            if (cur_score > scores[cur_wi, cur_li])
            {
                scores[cur_wi, cur_li] = cur_score;
            }

            int highest_unlocked_world_idx_now = get_highest_unlocked_world_idx();
            // Only a rise in the highest contiguous unlocked world triggers the story map
            // selection.
            if (highest_unlocked_world_idx_now > highest_unlocked_world_idx)
            {
                ms_story_map_t.set_select_last_unlocked();
            }

            // Score-attack unlocks are recounted only after a story level, and |= keeps an
            // uncleared flag set.
            if (cur_li == 0)
            {
                int unlocked_score_attack_cnt_now = 0;
                for (int nwi = 0; nwi < (int)world_id_t.num; nwi++) for (int nli = 1; nli < (int)world_level_t.num; nli++) if (get_score_attack_medal(nwi, nli) != medal_id_t.locked) unlocked_score_attack_cnt_now++;
                new_score_attack_unlocked |= unlocked_score_attack_cnt_now > unlocked_score_attack_cnt;
            }

            // Unlike new_scrap and new_trophy, these two describe only this call and are reset
            // each time.
            last_level_new_scrap = false;
            last_level_new_trophy = false;

            // Example: a combo of 120 sets middle to 120 and, if higher, highest to 120; a later
            // 160 leaves middle alone and raises highest to 160.
            if (cur_combo_cnt < 150 && cur_combo_cnt > middle_combo_cnt)
                middle_combo_cnt = cur_combo_cnt;
            highest_combo_cnt = Math.Max(highest_combo_cnt, cur_combo_cnt);

            // One knock-out is added per call to the type the run reports; trophies 0 to 2 need 10
            // of one type.
            ko_cnt[(int)ko_type]++;
            // Passed by reference so the call can change the three trophy flags in place.
            duke_t.gi.get_trophies(
                ref trophy_got_it_dropped_it, 
                ref trophy_stone_cold_climbing, 
                ref trophy_oh_no_you_dont);

            // One changed scrap is enough to mark something new, so the loop stops at the first
            // difference; the trophy loop below works the same way.
            for (int si = 0; si < ms_scrapbook_t.scrap_num; si++)
            {
                if (scrap_unlocked[si] != get_scrap_unlocked(si))
                {
                    last_level_new_scrap = true;
                    new_scrap = true;
                    break;
                }
            }
            
            for (int ti = 0; ti < ms_trophy_room_t.trophy_num; ti++)
            {
                if (trophy_unlocked[ti] != get_trophy_unlocked(ti))
                {
                    last_level_new_trophy = true;
                    new_trophy = true;
                    break;
                }
            }

            // True only on the call where new_york went from locked to unlocked, and reset to
            // false on the next call.
            new_york_just_unlocked = !was_new_york_unlocked && is_world_unlocked((int)world_id_t.new_york);
        }

        public bool is_world_unlocked(int world_idx)
        {
            // World 0 is always open. Worlds before new_york need any score on the previous
            // world's story level, and new_york and later need gold on every story level before
            // new_york.
            if (world_idx == 0)
                return true;
            if (Guide.IsTrialMode && world_idx > 1)
                return false;
            if (world_idx < (int)world_id_t.new_york)
                return get_medal(world_idx - 1, 0) != medal_id_t.locked;
            for (int wi = 0; wi < (int)world_id_t.new_york; wi++)
                if (get_medal(wi, 0) != medal_id_t.gold)
                    return false;
            return true;
        }

        public int get_highest_unlocked_world_idx()
        {
            // Stops at the first locked world, so an open world past a locked one is not counted;
            // with none locked it returns the last index.
            for (int wi = 1; wi < (int)world_id_t.num; wi++)
                if (!is_world_unlocked(wi))
                    return wi - 1;
            return (int)world_id_t.num - 1;
        }

        public int get_trophy_unlocked_num()
        {
            int cnt = 0;
            for (int ti = 0; ti < ms_trophy_room_t.trophy_num; ti++)
            {
                if (get_trophy_unlocked(ti))
                    cnt++;
            }
            return cnt;
        }

        public bool get_trophy_unlocked(int trophy_idx)
        {
            // Indices 0 to 2 check knock-out counts, 3 and 4 the combo records, and 5 to 7 the
            // flags set through duke_t.get_trophies; the others follow below.
            if (game_t.gi.unlock_all_trophies)
                return true;
            if (trophy_idx == 0)
                return ko_cnt[0] >= 10;
            else if (trophy_idx == 1)
                return ko_cnt[1] >= 10;
            else if (trophy_idx == 2)
                return ko_cnt[2] >= 10;
            else if (trophy_idx == 3)
                return middle_combo_cnt > 100;
            else if (trophy_idx == 4)
                return highest_combo_cnt > 150;
            else if (trophy_idx == 5)
                return trophy_stone_cold_climbing;
            else if (trophy_idx == 6)
                return trophy_got_it_dropped_it;
            else if (trophy_idx == 7)
                return trophy_oh_no_you_dont;
            else if (trophy_idx == 8)
            {
                // Trophy 8: every score level in every world has a nonzero score.
                for (int wi = 0; wi < (int)world_id_t.num; wi++)
                    for (int li = 1; li < (int)world_level_t.num; li++)
                        if (scores[wi, li] == 0)
                            return false;
                return true;
            }
            else if (trophy_idx == 9)
            {
                // Trophy 9: gold on every score level; trophy 10 below asks the same of every
                // story level.
                for (int wi = 0; wi < (int)world_id_t.num; wi++)
                    for (int li = 1; li < (int)world_level_t.num; li++)
                        if (get_medal(wi, li) != medal_id_t.gold)
                            return false;
                return true;
            }
            else if (trophy_idx == 10)
            {
                for (int wi = 0; wi < (int)world_id_t.num; wi++)
                    if (get_medal(wi, 0) != medal_id_t.gold)
                        return false;
                return true;
            }
            else if (trophy_idx == 11)
            {
                // Trophy 11 needs every other trophy; skipping its own index keeps the recursive
                // call from calling itself.
                for (int ti = 0; ti < ms_trophy_room_t.trophy_num; ti++)
                    if (ti != trophy_idx && !get_trophy_unlocked(ti))
                        return false;
                return true;
            }
            return false;
        }

        public bool get_scrap_unlocked(int scrap_idx)
        {
            if (game_t.gi.unlock_all_scraps)
                return true;
            // Indices below the world count map to gold on that world's story level; 6 needs any
            // temple story score and 7 gold on every story level.
            if (scrap_idx < (int)world_id_t.num)
                return get_medal(scrap_idx, 0) == medal_id_t.gold;
            else if (scrap_idx == 6)
                return scores[(int)world_id_t.temple, 0] > 0;
            else if (scrap_idx == 7)
            {
                for (int wi = 0; wi < (int)world_id_t.num; wi++)
                    if (get_medal(wi, 0) != medal_id_t.gold)
                        return false;
                return true;
            }
            return false;
        }

        public byte[] get_data_bytes()
        {
            ArrayList a = new ArrayList();
            // Each int becomes 4 bytes and each bool 1, in BitConverter's native byte order:
            // scores world by world, then knock-out counts, both combo counts and the 14 flags.
            // set_data_bytes reads the same order, so any change here must be matched there.
            for (int wi = 0; wi < (int)world_id_t.num; wi++) for (int li = 0; li < (int)world_level_t.num; li++) a.AddRange(System.BitConverter.GetBytes(scores[wi, li]));
            for (int ki = 0; ki < (int)ko_type_t.num; ki++) a.AddRange(System.BitConverter.GetBytes(ko_cnt[ki]));
            a.AddRange(System.BitConverter.GetBytes(middle_combo_cnt));
            a.AddRange(System.BitConverter.GetBytes(highest_combo_cnt));
            a.AddRange(System.BitConverter.GetBytes(new_story));
            a.AddRange(System.BitConverter.GetBytes(new_scrap));
            a.AddRange(System.BitConverter.GetBytes(new_trophy));
            a.AddRange(System.BitConverter.GetBytes(last_level_new_scrap));
            a.AddRange(System.BitConverter.GetBytes(last_level_new_trophy));
            a.AddRange(System.BitConverter.GetBytes(new_score_attack_unlocked));
            a.AddRange(System.BitConverter.GetBytes(trophy_got_it_dropped_it));
            a.AddRange(System.BitConverter.GetBytes(trophy_stone_cold_climbing));
            a.AddRange(System.BitConverter.GetBytes(trophy_oh_no_you_dont));
            a.AddRange(System.BitConverter.GetBytes(temple_first_finished));
            a.AddRange(System.BitConverter.GetBytes(new_york_just_unlocked));
            a.AddRange(System.BitConverter.GetBytes(post_kong_intro_played));
            a.AddRange(System.BitConverter.GetBytes(story_tut_displayed));
            a.AddRange(System.BitConverter.GetBytes(score_tut_displayed));
            // The ArrayList holds boxed bytes; ToArray with typeof(byte) unboxes them into a
            // byte[].
            return (byte[])a.ToArray(typeof(byte));
        }

        public void set_data_bytes(byte[] bytes)
        {
            // A running offset advances 4 per int and 1 per bool. An array shorter than
            // get_data_bytes produces makes BitConverter throw partway through, after earlier
            // fields have already been overwritten.
            int offs = 0;
            for (int wi = 0; wi < (int)world_id_t.num; wi++) for (int li = 0; li < (int)world_level_t.num; li++) { scores[wi, li] = System.BitConverter.ToInt32(bytes, offs); offs += 4; }
            for (int ki = 0; ki < (int)ko_type_t.num; ki++) { ko_cnt[ki] = System.BitConverter.ToInt32(bytes, offs); offs += 4; }
            middle_combo_cnt = System.BitConverter.ToInt32(bytes, offs); offs += 4;
            highest_combo_cnt = System.BitConverter.ToInt32(bytes, offs); offs += 4;
            new_story = System.BitConverter.ToBoolean(bytes, offs); offs++;
            new_scrap = System.BitConverter.ToBoolean(bytes, offs); offs++;
            new_trophy = System.BitConverter.ToBoolean(bytes, offs); offs++;
            last_level_new_scrap = System.BitConverter.ToBoolean(bytes, offs); offs++;
            last_level_new_trophy = System.BitConverter.ToBoolean(bytes, offs); offs++;
            new_score_attack_unlocked = System.BitConverter.ToBoolean(bytes, offs); offs++;
            trophy_got_it_dropped_it = System.BitConverter.ToBoolean(bytes, offs); offs++;
            trophy_stone_cold_climbing = System.BitConverter.ToBoolean(bytes, offs); offs++;
            trophy_oh_no_you_dont = System.BitConverter.ToBoolean(bytes, offs); offs++;
            temple_first_finished = System.BitConverter.ToBoolean(bytes, offs); offs++;
            new_york_just_unlocked = System.BitConverter.ToBoolean(bytes, offs); offs++;
            post_kong_intro_played = System.BitConverter.ToBoolean(bytes, offs); offs++;
            story_tut_displayed = System.BitConverter.ToBoolean(bytes, offs); offs++;
            score_tut_displayed = System.BitConverter.ToBoolean(bytes, offs); offs++;
        }
    }
}
