/*
 * Loads a level from its binary description, turns it into background sprites and platforms, and
 * runs the per-frame level flow and the platform collision queries for moving bodies. init_bg
 * fills both a flat platform array and per-band lists keyed by 256-unit slices of Y, so move and
 * try_catch test only the bands a motion spans, while snap and the touched helpers walk every
 * platform. The constructor builds the duke, monster, HUD and pause menu and publishes itself
 * through level_t.gi. update dispatches on play_state, and a scheduled restart disposes this
 * instance and builds a new one at the start of the next update.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using vec2 = Microsoft.Xna.Framework.Vector2;
using color = Microsoft.Xna.Framework.Graphics.Color;

namespace princess_xna {
public class level_t {
    private class data_spr_t {
        public string name;
        public vec2 pos;
        public uint layer;
    }

    private class data_plat_t {
        public float line_x0;
        public float line_x1;
        public float line_y;
        public uint spr_idx;
        public ushort flags;
    }

    private class data_grid_t {
        public data_plat_t[] plats;
    }

    /// <summary>
    /// Mirrors the level file layout, which must be read in exactly this order. It holds the height
    /// and deep background height, then a counted list of sprites (name, x, y, layer), then the
    /// total platform count. That is followed by a counted list of grids, each holding a counted
    /// list of platforms (x0, x1, y, sprite index, flags).
    /// </summary>
    private class data_t {
        public int height;
        public float deep_bg_height;
        public data_spr_t[] sprs;
        public uint plat_num;
        public data_grid_t[] grids;

        public void read(BinaryReader reader) {
            // -- header --
            height = reader.ReadInt32();
            deep_bg_height = reader.ReadSingle();

            // -- sprites --
            int sprs_num = reader.ReadInt32();
            sprs = new data_spr_t[sprs_num];
            for (int sprs_idx = 0; sprs_idx < sprs_num; sprs_idx++) {
                data_spr_t spr = sprs[sprs_idx] = new data_spr_t();

                spr.name = reader.ReadString();
                spr.pos = new vec2();
                spr.pos.X = reader.ReadSingle();
                spr.pos.Y = reader.ReadSingle();
                spr.layer = reader.ReadUInt32();
            }

            // -- grids --
            plat_num = reader.ReadUInt32();
            int grids_num = reader.ReadInt32();
            grids = new data_grid_t[grids_num];
            for (int grids_idx = 0; grids_idx < grids_num; grids_idx++) {
                data_grid_t grid = grids[grids_idx] = new data_grid_t();

                int grid_plat_num = reader.ReadInt32();
                grid.plats = new data_plat_t[grid_plat_num];
                for (int plat_idx = 0; plat_idx < grid_plat_num; plat_idx++) {
                    data_plat_t pl = grid.plats[plat_idx] = new data_plat_t();
                    pl.line_x0 = reader.ReadSingle();
                    pl.line_x1 = reader.ReadSingle();
                    pl.line_y = reader.ReadSingle();
                    pl.spr_idx = reader.ReadUInt32();
                    pl.flags = reader.ReadUInt16();
                }
            }
        }
    }

    // not data, it is calculated at runtime
    public class plat_t {
        /// <summary>
        /// A platform is a horizontal line; a body lands on it when its base overlaps line_x0 to
        /// line_x1 at line_y.
        /// </summary>
        public float line_x0;
        public float line_x1;
        public float line_y;
        public sprite_t spr;

        // bitmask, same as level data
        public ushort flags;

        /// <summary>
        /// Set by set_touched and cleared by reset_all_touched. The band lists and the flat plats
        /// array share these objects, so the state is seen through both.
        /// </summary>
        public bool touched;

        public plat_t(float iline_x0, float iline_x1, float iline_y, ushort iflags, sprite_t ispr) {
            line_x0 = iline_x0;
            line_x1 = iline_x1;
            line_y = iline_y;
            flags = iflags;
            spr = ispr;
            touched = false;
        }        
    }

    private class grid_t {
        public plat_t[] plats;

        public grid_t(int plat_num) {
            plats = new plat_t[plat_num];
        }
    }

    // --------

    public static level_t gi;

    // --------

    private data_t data;

    private sprite_t[] bg_sprs;

    /// <summary>
    /// move and try_catch map a Y to band (int)(-Y / grid_size), clamped to the available bands.
    /// </summary>
    const int grid_size = 256;
    private grid_t[] grids;

    /// <summary>
    /// base_w_half is half the body's base width; plat is the platform stood on, or null while
    /// airborne.
    /// </summary>
    public class coll_t {
        public float base_w_half;
        public bool on_ground;
        public plat_t plat;
    }

    // --------

    private play_state_t play_state;
    /// <summary>
    /// Fail sequence step: 0 before the fade-out starts, 1 while fading, 2 once faded out.
    /// </summary>
    private int fade_out_cnt;

    const int wf_anim_num = 30;
    const int wf_empty_top = 285;
    const int wf_no_anim_top = 320;
    private sprite_t[] wf_anims;

    private plat_t[] plats; // "plats" for easier iteration

    // --------

    public level_t() {
        gi = this;

        fade_t fade = game_t.gi.get_fade();

        game_t.gi.set_loading(true);

        // restart_scheduled is static, so it is cleared here for the instance that restart builds.
        restart_scheduled = false;

        world_desc_t world_desc = game_t.gi.get_cur_world_desc();

        filesys_t.gi.activate_level_content();

        // NOTE: textures groups are never unloaded, they all are used
        filesys_t.gi.load_tex_group("duke");
        filesys_t.gi.load_tex_group("level");
        filesys_t.gi.load_tex_group(world_desc.name);

        // Runs first because it loads data, which get_height and the HUD markers read, and creates
        // the platforms used by collision.
        init_bg();

        // The duke is created before the waterfall animations because set_wf_anim_pos reads
        // duke_t.gi's position.
        new duke_t();
        
        init_wf_anims(); // depens on camera, sprites order shouldn't depend on it

        monster_t.create(world_desc.monster_id); // depens on camera, sprites order shouldn't depend on it

        new hud_t();
        new pause_menu_t();

        camera_t.gi.reset(); // to eliminate little jump
        camera_t.gi.update();

        update_bg(); // call update_bg after camera_t.gi.update()

        play_state = play_state_t.playing;
        fade_out_cnt = 0;

        game_t.gi.set_loading(false);

        fade.set_faded_in();
        fade.stop_fading();

        // NOTE: music is started after fader fadeout, because it has low priority to start music early

        sound_t.gi.start_music(world_desc.music_intro_name, world_desc.music_loop_name);
    }

    // --------

    public void dispose() {
        sound_t.gi.stop_sfxs();

        pause_menu_t.gi.dispose();
        hud_t.gi.dispose();
        monster_t.gi.dispose();
        duke_t.gi.dispose();

        foreach (sprite_t spr in bg_sprs)
            spr.dispose();

        if (wf_anims != null) // NOTE: waterfall animation is created on waterfall world only
            foreach (sprite_t spr in wf_anims)
                spr.dispose();

        gi = null;
    }

    // --------

    public void schedule_restart() {
        restart_scheduled = true;
    }

    private static bool restart_scheduled = false;

    /// <summary>
    /// The new instance assigns itself to level_t.gi; update returns right after this, so the
    /// disposed instance does no more work.
    /// </summary>
    private void restart() {
        dispose();
        new level_t();
    }

    // --------

    public void update() {
        if (restart_scheduled) {
            restart();
            return;
        }

        fade_t fade = game_t.gi.get_fade();

        // While playing, an open pause menu or a shown tutorial popup stops the rest of the
        // update, so the world stays frozen until they are closed.
        if (play_state == play_state_t.playing) {
            if (fade.is_faded_in())
                fade.stop_fading();

            bool in_pause_menu = pause_menu_t.gi.update();
            
            // level_t.update isn't by pause game
            if (hud_t.gi.is_tut_displayed()) {
                hud_t.gi.update_tut();
                in_pause_menu = true;
            }

            if (in_pause_menu)
                return;
        }

        // The win state keeps the world updating. camera_t.update runs before update_bg because
        // the background reads the camera position.
        if (play_state == play_state_t.playing || play_state == play_state_t.win) {
            duke_t.gi.update();
            monster_t.gi.update();
            camera_t.gi.update();

            update_bg();
            update_plat_effects();

            hud_t.gi.update();

            return;
        }

        // The first fail frame starts the fade-out and sets the step to 1. The step waits at 1
        // until the fade reports faded out, then at 2 it requests the fail game state, and it
        // keeps requesting it on every later update.
        if (play_state == play_state_t.fail) {
            // hard coded :(
            if (fade_out_cnt == 0) {
                fade.start_fading_out();
                fade_out_cnt++;
            }

            if (fade_out_cnt > 0 && fade_out_cnt < 2 && fade.is_faded_out()) {
                fade_out_cnt++;
            }

            if (fade_out_cnt == 2) {
                game_t.gi.set_next_state(game_state_t.fail);
            }
        }
    }

    // --------

    public int get_height() {
        return data.height;
    }

    // --------

    public void set_play_state(play_state_t new_play_state) {
        play_state = new_play_state;
    }

    public play_state_t get_play_state() {
        return play_state;
    }

    // --------

    public void init_bg() {
        // read data
        data = new data_t();
        level_desc_t level_desc = game_t.gi.get_cur_level_desc();
        BinaryReader reader = filesys_t.gi.open("content/" + level_desc.level_name);
        data.read(reader);
        filesys_t.gi.close(reader);

        // create sprites
        bg_sprs = new sprite_t[data.sprs.Length];
        for (int spr_idx = 0; spr_idx < data.sprs.Length; spr_idx++) {
            data_spr_t data_spr = data.sprs[spr_idx];

            // The layer number from the file indexes renderer_t.layer_level_bg to pick the render
            // layer.
            renderer_t.layer_t layer = renderer_t.layer_level_bg[data_spr.layer];

            bg_sprs[spr_idx] = new sprite_t(data_spr.name, layer,
                iy_check: true);
            bg_sprs[spr_idx].set_sl_pos(data_spr.pos);
        }

        grids = new grid_t[data.grids.Length];
        // The header's plat_num has to equal the total of all grid platform counts, because every
        // grid platform is also appended to this array.
        plats = new plat_t[data.plat_num];
        int plats_idx = 0;

        for (int grids_idx = 0; grids_idx < data.grids.Length; grids_idx++) {
            data_grid_t data_grid = data.grids[grids_idx];

            // create plats for the grid
            grids[grids_idx] = new grid_t(data_grid.plats.Length);
            for (int plat_idx = 0; plat_idx < data_grid.plats.Length; plat_idx++) {
                data_plat_t data_plat = data_grid.plats[plat_idx];

                // get sprite by it's index
                sprite_t spr = bg_sprs[data_plat.spr_idx];

                // Platform sprites are background sprites chosen by spr_idx, so set_touched's
                // effect plays on a sprite already placed by the loop above.
                plat_t plat = new plat_t(data_plat.line_x0, data_plat.line_x1,
                    data_plat.line_y, data_plat.flags, spr);

                grids[grids_idx].plats[plat_idx] = plat;

                plats[plats_idx] = plat;
                plats_idx++;
            }
        }
    }

    public void update_bg() {
        float cam_y = camera_t.gi.get_pos().Y; // so it can be updated somewhere else without affecting input

        // Only the first background sprite moves: its Y is derived each frame from the camera Y
        // through math_hlp_t.linear, using ranges built from the level height and deep_bg_height.
        // Every other background sprite keeps its init_bg position. The level data needs at least
        // one sprite.
        sprite_t spr = bg_sprs[0];
        float new_spr_y = math_hlp_t.linear(
            -get_height()*2f, -720f,
            cam_y,
            -get_height()*2f, -data.deep_bg_height);
        spr.set_pos(game_t.brd_width, new_spr_y);

        update_wf_anims();
    }

    // --------

    private void init_wf_anims() {
        if (game_t.gi.get_world_id() != world_id_t.waterfall)
            return;

        wf_anims = new sprite_t[wf_anim_num];

        for (int wf_anim_idx = 0; wf_anim_idx < wf_anim_num; wf_anim_idx++) {
            string wf_anim_name;
            // The first 15 of the 30 sprites use the bubble animation and the other 15 use the
            // line animation.
            if (wf_anim_idx < wf_anim_num/2) {
                wf_anim_name = "world_waterfall/bubble.spr";
            } else {
                wf_anim_name = "world_waterfall/line.spr";
            }

            wf_anims[wf_anim_idx] = new sprite_t(wf_anim_name, 
                renderer_t.layer_t.waterfall_anim,
                iy_check: true);
            wf_anims[wf_anim_idx].set_seq_random_frame_idx();

            set_wf_anim_pos(wf_anims[wf_anim_idx]);
        }
    }

    private void update_wf_anims() {
        if (game_t.gi.get_world_id() != world_id_t.waterfall)
            return;

        foreach (sprite_t wf_anim in wf_anims) {
            wf_anim.update();
            
            if (wf_anim.is_seq_finished())
                set_wf_anim_pos(wf_anim);
        }
    }

    private void set_wf_anim_pos(sprite_t spr) {
        vec2 duke_pos = duke_t.gi.get_pos();

        // Spawns across x 80 to 400 and within 700 units above or below the duke.
        int wf_anim_x = math_hlp_t.rand_range_i(80, 400);
        int wf_anim_y = math_hlp_t.rand_range_i((int)duke_pos.Y - 700, (int)duke_pos.Y + 700);

        spr.set_sl_pos(new vec2(wf_anim_x, wf_anim_y));

        const int wf_height = 120 + wf_no_anim_top;
        // Hides sprites near the top of the level: with wf_height 440 and a level height of 3000,
        // a sprite shows only when its Y is greater than -2560, that is, more than 440 below the
        // top.
        spr.set_visible(wf_anim_y > -gi.get_height()+
            wf_height);
    }

    // --------

    public void snap(coll_t coll, ref vec2 pos) {
        // Picks the nearest platform at or below pos whose span contains pos.X. Lines above pos
        // (line_y < pos.Y) are skipped and the smallest remaining line_y wins. Such a platform
        // must exist, since coll.plat is dereferenced afterward.
        coll.plat = null;
        for (uint plat_idx = 0u; plat_idx < plats.Length; plat_idx++) {
            plat_t plat = plats[plat_idx];

            if (pos.Y > plat.line_y)
                continue;

            if (pos.X < plat.line_x0 ||
                pos.X > plat.line_x1)
                continue;

            if (coll.plat == null || plat.line_y < coll.plat.line_y)
                coll.plat = plat;
        }

        pos.Y = coll.plat.line_y;
        coll.on_ground = true;
    }

    public void move(coll_t coll, ref vec2 pos, ref vec2 vel) {
        // Negative vel.Y moves up: the body leaves any platform and moves freely without testing
        // platforms.
        if (vel.Y < 0.0f) {
            coll.on_ground = false;
            coll.plat = null;
            pos += vel;
            return;
        }

        if (coll.on_ground) {
            // static collision
            pos.X += vel.X;
            // On the ground vel.Y is ignored and only X moves. The body drops off once its base no
            // longer overlaps the span; with base_w_half 10 on a platform from 100 to 200, it
            // stays on for pos.X from 90 to 210.
            if (pos.X + coll.base_w_half < coll.plat.line_x0 ||
                pos.X - coll.base_w_half > coll.plat.line_x1) {
                coll.on_ground = false;
                coll.plat = null;
            }

            return;
        }

        // dynamic collision
        float prev_y = pos.Y;
        float new_y = pos.Y + vel.Y;
        pos.Y = new_y;

        // A fall of under 0.0001 returns before X is applied, which keeps the division by the Y
        // step below away from zero; an airborne body with no vertical speed does not move
        // sideways that frame.
        if ((new_y - prev_y) < 0.0001f) // to avoid optimization bugs
            return;

        float prev_x = pos.X;
        float new_x = pos.X + vel.X;
        pos.X = new_x;

        float xy_scale = (new_x - prev_x) / (new_y - prev_y);

        // iterate platforms by grids
        int grid_idx_s = math_hlp_t.limit_i((int)(-(new_y + 1) / grid_size), 0, grids.Length - 1);
        int grid_idx_e = math_hlp_t.limit_i((int)(-(prev_y - 1) / grid_size), 0, grids.Length - 1);
        for (int grid_idx = grid_idx_s; grid_idx <= grid_idx_e; grid_idx++) {
            grid_t grid = grids[grid_idx];
            for (int plat_idx = 0; plat_idx < grid.plats.Length; plat_idx++) {
                plat_t plat = grid.plats[plat_idx];

                // check if it passes the line
                if (prev_y > plat.line_y)
                    continue;
                if (new_y <= plat.line_y)
                    continue;

                // check ground along X axis
                float x = new_x - (new_y - plat.line_y) * xy_scale;
                if (x + coll.base_w_half >= plat.line_x0 &&
                    x - coll.base_w_half <= plat.line_x1) {
                    pos.Y = plat.line_y;
                    vel.Y = 0.0f;

                    coll.on_ground = true;
                    coll.plat = plat;
                    goto iter_end;
                }
            }
        }
        // if !on_ground then iter ended by the iterator

iter_end: ;   
    }

    /// <summary>
    /// Catches a platform whose line lies from catch_height above pos.Y up to just above pos.Y,
    /// testing the base at pos.X without sweeping. With pos.Y -100 and catch_height 30, lines from
    /// -130 inclusive to -100 exclusive qualify, and the body is lifted onto the line.
    /// </summary>
    public void try_catch(coll_t coll, float catch_height, ref vec2 pos, ref vec2 vel) {
        float prev_y = pos.Y - catch_height;
        float new_y = pos.Y;

        // iterate platforms by grids
        int grid_idx_s = math_hlp_t.limit_i((int)(-(new_y + 1) / grid_size), 0, grids.Length - 1);
        int grid_idx_e = math_hlp_t.limit_i((int)(-(prev_y - 1) / grid_size), 0, grids.Length - 1);
        for (int grid_idx = grid_idx_s; grid_idx <= grid_idx_e; grid_idx++) {
            grid_t grid = grids[grid_idx];
            for (uint plat_idx = 0u; plat_idx < grid.plats.Length; plat_idx++) {
                plat_t plat = grid.plats[plat_idx];

                // check if it passes the line
                if (prev_y > plat.line_y)
                    continue;
                if (new_y <= plat.line_y)
                    continue;

                // check ground along X axis
                float x = pos.X;
                if (x + coll.base_w_half >= plat.line_x0 && x - coll.base_w_half <= plat.line_x1) {
                    pos.Y = plat.line_y;
                    vel.Y = 0.0f; // must be set for static collision to remain working

                    coll.on_ground = true;
                    coll.plat = plat;
                    goto iter_end;
                }
            }
        }

iter_end: ;   // label should be followed by an statement (`;`)
    }

    // --------

    private void update_plat_effects() {
        for (int plat_idx = 0; plat_idx < plats.Length; plat_idx++) {
            plat_t plat = plats[plat_idx];
            plat.spr.update();
        }
    }

    public void set_touched(plat_t plat) {
        plat.touched = true;
        plat.spr.start_effect(sprite_t.effect_t.flash_then_tint);
    }

    /// <summary>
    /// Only touched platforms get their effect reset; the other sprites' effects are left as they
    /// are.
    /// </summary>
    public void reset_all_touched() {
        for (int plat_idx = 0; plat_idx < plats.Length; plat_idx++) {
            plat_t plat = plats[plat_idx];
            if (plat.touched) {
                plat.touched = false;
                plat.spr.reset_effect();
            }
        }
    }

    public bool get_all_touched() {
        for (int plat_idx = 0; plat_idx < plats.Length; plat_idx++) {
            plat_t plat = plats[plat_idx];

            // Platforms flagged bottom never count, so a level with only such platforms reports
            // true.
            if ((plat.flags & (ushort)plat_flag_t.bottom) != 0) // skip platforms that shouldn't be touched
                continue;

            if (!plat.touched)
                return false;
        }

        return true;
    }

    // number (count) of platforms that can be touched
    public int get_max_combo_cnt() {
        int num = 0;
        for (int plat_idx = 0; plat_idx < plats.Length; plat_idx++) {
            plat_t plat = plats[plat_idx];

            if ((plat.flags & (ushort)plat_flag_t.bottom) == 0) // no bit - platform can be touched
                num++;
        }
        return num;
    }

    // --------
}

} // ns princess_xna
