/*
 * Provides the shared base for menu screens: a full-screen background color shape, an optional
 * background sprite and a countdown timer. It also provides a tutorial screen that pages through
 * four images. Subclasses call base.update to run the timer. The tutorial screen ignores input
 * while fading in or out, and it requests the main screen once a fade-out completes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using vec2 = Microsoft.Xna.Framework.Vector2;
using color = Microsoft.Xna.Framework.Graphics.Color;

namespace princess_xna {
public class menu_screen_t {
    // --------

    public const float ms_wait_time = 2.0f;

    public const float ms_sel_fade_time = 0.1f;
    /// <summary>
    /// Equals frame_dt * 10, the per-frame change that covers 0 to 1 in ms_sel_fade_time seconds.
    /// </summary>
    public const float ms_sel_fade_step = 1.0f / (ms_sel_fade_time / game_t.frame_dt);

    // --------

    private bg_color_rect_t bg_color_rect;
    private sprite_t bg_spr;
    public static color ms_def_bg_color = new color(26, 26, 26, 255);

    /// <summary>
    /// Starts at 0, so wait_timer_finished is true until start_wait_timer sets 2 seconds; update
    /// lowers it by frame_dt per frame.
    /// </summary>
    private float wait_timer;

    // --------

    protected menu_screen_t() {
        bg_color_rect = new bg_color_rect_t(ms_def_bg_color, renderer_t.layer_t.ui_bg);
        bg_spr = null;

        wait_timer = 0.0f;
    }

    public virtual void dispose() {
        if (bg_spr != null)
            bg_spr.dispose();
        bg_color_rect.dispose();
    }

    protected void set_bg_color(Microsoft.Xna.Framework.Graphics.Color icolor) {
        bg_color_rect.set_color(icolor);
    }

    protected void set_bg_visible(bool ivisible) {
        bg_color_rect.set_visible(ivisible);
    }

    /// <summary>
    /// The previous sprite is disposed before it is replaced, so only one background sprite is
    /// alive at a time.
    /// </summary>
    protected void set_bg_spr(string bg_name) {
        if (bg_spr != null)
            bg_spr.dispose();
        bg_spr = new sprite_t(bg_name, renderer_t.layer_t.ui_bg, iy_check: false);
    }

    protected void start_wait_timer() {
        wait_timer = ms_wait_time;
    }

    protected bool wait_timer_finished() {
        return wait_timer <= 0.0f;
    }

    public virtual void update() {
        if (wait_timer > 0.0f)
            wait_timer -= game_t.frame_dt;
    }
}

public class ms_tutorial_t : menu_screen_t {
    private static string[] page_names = {
        "tutorial/page_0.spr",
        "tutorial/page_1.spr",
        "tutorial/page_2.spr",
        "tutorial/page_3.spr",
    };

    /// <summary>
    /// Must match the length of page_names, because it bounds sel_page_idx.
    /// </summary>
    private const int page_num = 4;

    // it saves position on tutorial, last visited page is reopened instead of page_0
    private static int sel_page_idx = 0;

    public ms_tutorial_t() {
        set_bg_color(Color.Black);
        set_page();

        game_t.gi.get_fade().start_fading_in();
    }

    public override void dispose() {
        base.dispose();
    }

    private void set_page() {
        set_bg_spr(page_names[sel_page_idx]);
    }

    public override void update() {
        base.update();

        fade_t fade = game_t.gi.get_fade();

        if (fade.is_fading_in()) {
            if (fade.is_faded_in()) {
                fade.stop_fading();
            }
            return;
        }

        if (fade.is_fading_out()) {
            if (fade.is_faded_out()) {
                menu_t.gi.set_next_screen(menu_t.screen_id_t.main);
            }
            return;
        }

        // Back only starts the fade-out; the screen switch happens in a later update, once the
        // fade reports faded out.
        if (input_t.gi.is_pressed(input_id_t.menu_back)) {
            menu_t.gi.play_sfx(menu_t.sfx_id_t.back);
            game_t.gi.get_fade().start_fading_out();
            return;
        }

        // Left and right stop at the first and last page instead of wrapping.
        if (input_t.gi.is_pressed(input_id_t.menu_left)) {
            if (sel_page_idx > 0) {
                sel_page_idx--;
                set_page();
            }
        }
        else if (input_t.gi.is_pressed(input_id_t.menu_right)) {
            if (sel_page_idx < page_num-1) {
                sel_page_idx++;
                set_page();
            }
        }
    }
}

} // ns princess_xna
