/*
 * Builds and drives the in-level heads-up display: a one-time tutorial popup, an animated go
 * banner, a vertical progress bar with player and monster markers, a score counter and a row of
 * monster life icons. The constructor reads game_t, gprogress_t, duke_t, monster_t and level_t
 * through their static gi instances, so those must exist before it runs. update plays the banner,
 * moves the markers and refreshes the score, while update_tut is polled separately as long as the
 * popup is up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using vec2 = Microsoft.Xna.Framework.Vector2;
using color = Microsoft.Xna.Framework.Graphics.Color;

namespace princess_xna {
public class hud_t {
    const int bar_x = 126;
    const int bar_y = 650;

    /// <summary>
    /// The enum value is used as an index into the helper names given to the progress bar, so both
    /// must keep the same order.
    /// </summary>
    private enum bar_helper_t {
        top
    }
    private string[] bar_helper_names = {"top"};

    public static hud_t gi;

    // --------

    private float go_alpha;
    private float go_y;
    private float go_y_vel;
    private sprite_t tut_spr;
    private sprite_t go_spr;

    private float bar_height;
    private sprite_t progress_bar;
    private sprite_t duke_icon, monster_icon;
    private sprite_number_t score_spr;
    private sprite_t[] monster_lives = new sprite_t[monster_t.lives_max];

    private bool tut_displayed;

    // --------

    public hud_t() {
        gi = this;

        tut_spr = null;

        // Each popup is shown at most once per saved progress: level 0 gets the story popup and
        // later levels get the score popup. The flag is stored as soon as the popup is created, so
        // a restart does not show it again.
        if (game_t.gi.get_level_idx() == 0 && !gprogress_t.gi.get_story_tut_displayed()) {
            gprogress_t.gi.set_story_tut_displayed();
            tut_spr = new sprite_t("hud/tut_popup_1.spr", renderer_t.layer_t.hud_top, false);
            tut_spr.set_sl_pos(240f, 136f);
        } else if (game_t.gi.get_level_idx() > 0 && !gprogress_t.gi.get_score_tut_displayed()) {
            gprogress_t.gi.set_score_tut_displayed();
            tut_spr = new sprite_t("hud/tut_popup_2.spr", renderer_t.layer_t.hud_top, false);
            tut_spr.set_sl_pos(240f, 136f);
        }
        tut_displayed = (tut_spr != null);

        go_spr = new sprite_t("hud/go.spr", renderer_t.layer_t.hud_bg, iy_check: false);
        go_alpha = 1.0f;
        go_y = 136f;
        go_y_vel = 0.0f;
        
        go_spr.set_sl_pos(240f, go_y);

        progress_bar = new sprite_t("hud/progress_bar.spr", renderer_t.layer_t.hud_bg, iy_check: false);
        progress_bar.set_helper_ids(bar_helper_names);
        monster_icon = new sprite_t("hud/monster_icon.spr", renderer_t.layer_t.hud_middle, iy_check: false);

        world_desc_t world_desc = game_t.gi.get_cur_world_desc();
        monster_icon.set_seq_by_idx((int)world_desc.monster_id);

        duke_icon = new sprite_t("hud/duke_icon.spr", renderer_t.layer_t.hud_top, iy_check: false);
        // Read after set_helper_ids so the top helper can be found by index, and before
        // set_progress_icons, which scales marker positions by it.
        bar_height = progress_bar.get_helper_rel_pos((int)bar_helper_t.top).Y;
        progress_bar.set_pos(bar_x, bar_y);
        set_progress_icons();

        score_spr = new sprite_number_t(sprite_number_t.size_t.small, 7, sprite_number_t.disp_t.normal, renderer_t.layer_t.hud_top);
        score_spr.set_pos(1052, 86);

        for (int m = 0; m < monster_t.lives_max; m++) {
            monster_lives[m] = new sprite_t("hud/monster_icon.spr", renderer_t.layer_t.hud_middle, iy_check: false);
            monster_lives[m].set_seq_by_idx((int)world_desc.monster_id);
            // Life icons sit in a row 51 units apart starting at bar_x, so the third icon is at x
            // 228.
            monster_lives[m].set_pos(bar_x + m * 51, 108);
        }
    }

    public void dispose() {
        if (tut_spr != null)
            tut_spr.dispose();
        go_spr.dispose();
        progress_bar.dispose();
        duke_icon.dispose();
        monster_icon.dispose();
        score_spr.dispose();
        foreach (sprite_t m_live_spr in monster_lives)
            m_live_spr.dispose();

        gi = null;
    }

    public bool is_tut_displayed() {
        return tut_displayed;
    }

    // --------

    private void set_progress_icons() {
        // Level Y grows downward and the top is at -height, so this gives the climbed fraction:
        // with height 2000 and duke at Y -500 it is 0.25, which places the marker at bar_y plus a
        // quarter of bar_height. Math.Min caps the monster fraction at 1; the duke fraction is not
        // capped.
        float duke_yp = -duke_t.gi.get_pos().Y/level_t.gi.get_height();
        set_progress_icon_pos(duke_icon, duke_yp);

        float monster_y = Math.Min(-monster_t.gi.get_pos().Y, level_t.gi.get_height());
        float monster_yp = monster_y/level_t.gi.get_height();
        set_progress_icon_pos(monster_icon, monster_yp);        
    }

    private void set_progress_icon_pos(sprite_t sprite, float yp) {
        float y = bar_y + bar_height*yp;
        sprite.set_pos(bar_x, y);
    }

    // --------

    public void set_monster_lives(int lives) {
        // Grays every slot from index lives upward. A value at or above lives_max changes nothing,
        // and no slot is switched back from gray here.
        for (int i = lives; i < monster_t.lives_max; i++)
            monster_lives[i].set_seq_by_idx(6); // gray
    }

    // --------

    public void update_tut() {
        // Only valid while is_tut_displayed() is true, because tut_spr is null when no popup was
        // created.
        if (input_t.gi.is_pressed(input_id_t.menu_select)) {
            tut_spr.set_visible(false);
            tut_displayed = false;
        }
    }

    public void update() {
        // Once the banner sequence ends, the banner fades by 0.08 per frame while its speed grows
        // by 2.5 each frame. After one frame go_y is 133.5 and alpha is 0.92; after 13 frames
        // alpha reaches 0 and the movement stops.
        if (!go_spr.is_seq_finished()) {
            go_spr.update();
        } else {
            if (go_alpha > 0.0f) {
                go_alpha = Math.Max(go_alpha - 0.08f, 0.0f);
                go_spr.set_alpha(go_alpha);

                go_y_vel -= 2.5f;
                go_y += go_y_vel;
                go_spr.set_sl_pos(240f, go_y);
            }
        }

        set_progress_icons();

        // Outside the playing state the score stops changing and the bar and both markers are
        // hidden; nothing here shows them again.
        if (level_t.gi.get_play_state() == play_state_t.playing) {
            score_spr.set_number(duke_t.gi.get_score());
        } else {
            progress_bar.set_visible(false);
            monster_icon.set_visible(false);
            duke_icon.set_visible(false);
        }
    }
}

} // ns princess_xna
