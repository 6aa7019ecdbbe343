/*
 * Runs the two-choice screen shown after a failed level: retry and exit items that cross-fade
 * between selected and unselected sprites over a background. The constructor registers the
 * instance in gi, builds the sprites, switches the music and starts the shared fade in. update,
 * called each frame, reads menu input only while the fade is fully in. Once select has faded the
 * screen fully out, it acts on the chosen row.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    class fail_scr_t
    {
        private enum item_id_t
        {
            retry,
            exit,
            num
        }

        /// <summary>
        /// Set by the constructor and cleared by dispose, so it is non-null only while a screen
        /// exists.
        /// </summary>
        public static fail_scr_t gi;

        private item_t[] items = new item_t[(int)item_id_t.num];

        private sprite_t bg_spr;

        /// <summary>
        /// Row 0 is retry and row 1 is exit; the flip in update relies on there being exactly these
        /// two rows.
        /// </summary>
        private int cur_row;

        public void load()
        {
            sprite_t.load_texs("fail/fail_bg.spr");
        }

        public fail_scr_t()
        {

            gi = this;

            bg_spr = new sprite_t("fail/fail_bg.spr", renderer_t.layer_t.ui_back, false);
            bg_spr.set_pos(0.0f, 0.0f);

            items[(int)item_id_t.retry] = new item_t(
                "pause/retry_sel.spr",
                "pause/retry_unsel.spr",
                0);

            items[(int)item_id_t.exit] = new item_t(
                "pause/exit_sel.spr",
                "pause/exit_unsel.spr",
                1);

            sound_t.gi.stop_music();
            sound_t.gi.start_music("music/fail_music", "");

            fade_t fade = game_t.gi.get_fade();
            fade.start_fading_in();

            cur_row = 0;
            // One immediate update sets the item alphas from sel_time before the first frame is
            // drawn.
            update();
        }

        public void dispose()
        {
            bg_spr.dispose();
            foreach (item_t item in items)
                item.dispose();
            sound_t.gi.stop_music();
            gi = null;
        }

        public void update()
        {
            fade_t fade = game_t.gi.get_fade();

            if (fade.is_faded_in())
            {
                if (input_t.gi.is_pressed(input_id_t.menu_up) ||
                    input_t.gi.is_pressed(input_id_t.menu_down))
                {
                    // Maps 0 to 1 and 1 to 0, so up and down both just flip between the two rows.
                    cur_row = 1 - cur_row;
                }

                if (input_t.gi.is_pressed(input_id_t.menu_select))
                {
                    fade.start_fading_out();
                }
            }
            else if (fade.is_faded_out())
            {
                if (cur_row == 0)
                    game_t.gi.set_next_state(game_state_t.level);
                else
                {
                    sound_t.gi.stop_music();
                    filesys_t.gi.start_deactivate_level_content();
                    game_t.gi.set_next_state(game_state_t.menu);
                }
            }

            // Moves sel_time by ms_sel_fade_step each update, up for the selected row and down for
            // the other, clamped to 0..1; the two alphas always sum to 1, so a flip cross-fades
            // over 1/step updates.
            foreach (item_t item in items)
            {
                if (item.row == cur_row)
                    item.sel_time = Math.Min(item.sel_time + menu_screen_t.ms_sel_fade_step, 1.0f);
                else
                    item.sel_time = Math.Max(item.sel_time - menu_screen_t.ms_sel_fade_step, 0.0f);
                item.sel_spr.set_alpha(item.sel_time);
                item.unsel_spr.set_alpha(1.0f - item.sel_time);
            }
        }

        private class item_t
        {
            public sprite_t sel_spr;
            public sprite_t unsel_spr;
            public int row;
            public float sel_time;

            public item_t(string sel_name, string unsel_name, int irow)
            {
                row = irow;
                sel_spr = new sprite_t(sel_name, renderer_t.layer_t.ui_middle, false);
                // Rows sit 35 apart from y 170, so row 0 is at 170 and row 1 at 205; both sprites
                // share the spot so they blend in place.
                sel_spr.set_sm_pos(135.0f, 170.0f + row * 35);
                sel_spr.set_visible(false);
                unsel_spr = new sprite_t(unsel_name, renderer_t.layer_t.ui_back, false);
                unsel_spr.set_sm_pos(135.0f, 170.0f + row * 35);
                unsel_spr.set_visible(false);
                // Row 0 starts fully selected, matching cur_row = 0, so no fade plays on entry.
                if (row == 0)
                    sel_time = 1.0f;
                else
                    sel_time = 0.0f;
            }

            public void dispose()
            {
                sel_spr.dispose();
                unsel_spr.dispose();
            }
        }
    }
}
