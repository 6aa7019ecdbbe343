/*
 * Shows eight collectible scraps on two pages, four per page, with placeholder art for locked
 * ones. Arrow input moves the selection through a per-slot table that can cross pages, and page
 * keys turn pages. Select zooms an unlocked scrap, and back leaves zoom or fades out to the main
 * menu. Every change to page, slot or zoom is followed by set_page, which rebuilds the background,
 * arrows, zoom sprite and per-scrap visibility. The page and slot are static, so the selection
 * survives between instances of the screen.
 */
using Microsoft.Xna.Framework;

namespace princess_xna
{
    public class ms_scrapbook_t : menu_screen_t
    {
        ///
        /// data
        /// 
        static string[] page_names = new string[] {
            "scrapbook/page_0.spr",
            "scrapbook/page_1.spr",
        };

        struct scrap_data_t
        {
            public string sel_name;
            public string unsel_name;
            public string zoom_name;
            /// <summary>
            /// Noscrap_pos places the locked placeholder and scrap_pos places the unlocked art,
            /// since the two images differ in size and offset.
            /// </summary>
            public Vector2 noscrap_pos;
            public Vector2 scrap_pos;

            public scrap_data_t(string isel_name, string iunsel_name, string izoom_name,
            	float insx, float insy, float isx, float isy)
            {
                sel_name = isel_name;
                unsel_name = iunsel_name;
                zoom_name = izoom_name;
                noscrap_pos = new Vector2();
                noscrap_pos.X = insx;
                noscrap_pos.Y = insy;
                scrap_pos = new Vector2();
                scrap_pos.X = isx;
                scrap_pos.Y = isy;
            }
        }

        const int page_num = 2;
        const int scrap_per_page_num = 4;

        public const int scrap_num = 8;

        /// <summary>
        /// Entry order is the global scrap index, page times four plus slot, and matches the index
        /// passed to get_scrap_unlocked.
        /// </summary>
        static scrap_data_t[] scrap_data = new scrap_data_t[] {
            new scrap_data_t("scrapbook/octo_sel.spr",      "scrapbook/octo_unsel.spr",      "scrapbook/octo_zoom.spr",      107f,  36f, 102f,  10f),
            new scrap_data_t("scrapbook/skull_sel.spr",     "scrapbook/skull_unsel.spr",     "scrapbook/skull_zoom.spr",      42f, 156f,  34f, 135f),
            new scrap_data_t("scrapbook/fish_sel.spr",      "scrapbook/fish_unsel.spr",      "scrapbook/fish_zoom.spr",      265f,  36f, 258f,   6f),
            new scrap_data_t("scrapbook/ghost_sel.spr",     "scrapbook/ghost_unsel.spr",     "scrapbook/ghost_zoom.spr",     330f, 156f, 322f, 131f),
            new scrap_data_t("scrapbook/robot_sel.spr",     "scrapbook/robot_unsel.spr",     "scrapbook/robot_zoom.spr",     107f,  36f, 100f,  10f),
            new scrap_data_t("scrapbook/kong_sel.spr",      "scrapbook/kong_unsel.spr",      "scrapbook/kong_zoom.spr",       42f, 156f,  34f, 150f),
            new scrap_data_t("scrapbook/paper_sel.spr",     "scrapbook/paper_unsel.spr",     "scrapbook/paper_zoom.spr",     265f,  36f, 270f,  17f),
            new scrap_data_t("scrapbook/ancientscrap_sel.spr", "scrapbook/ancientscrap_unsel.spr", "scrapbook/ancientscrap_zoom.spr",     330f, 156f, 268f, 140f),
        };

        /// 
        /// static state
        ///
        static int sel_page_idx = 0;
        /// <summary>
        /// Slot within the current page, 0 to 3. Slots 0 and 2 sit in the top row, slots 1 and 3 in
        /// the bottom row.
        /// </summary>
        static int sel_scrap_idx = 0;

        /// <summary>
        /// Indexed by slot and direction, each pair holds a page delta and a new slot, where a slot
        /// of -1 blocks the move. For example, slot 2 moving right gives page +1, slot 0. Slot 0
        /// moving left gives page -1, slot 2, which is rejected on page 0.
        /// </summary>
        int[,,] scrap_idx_movement = new int[,,] {
             // left      right       up       down
             {{ -1, 2 }, {  0, 2 }, { 0, -1 }, {0, 1 }},
             {{ -1, 3 }, {  0, 3 }, { 0, 0 }, {0, -1 }},
             {{  0, 0 }, {  1, 0 }, { 0, -1 }, {0, 3 }},
             {{  0, 1 }, {  1, 1 }, { 0, 2 }, {0, -1 }},
        };

        ///
        /// dynamic state
        ///
        bool scrap_zoom;
        sprite_t page_left_spr;
        sprite_t page_right_spr;
        sprite_t zoom_spr;
        sprite_t[] sel_sprs = new sprite_t[scrap_num];
        sprite_t[] unsel_sprs = new sprite_t[scrap_num];

        ///
        /// methods
        /// 
        public ms_scrapbook_t()
        {
            //////
            // scraps
            //
            for (int i = 0; i < scrap_num; i++)
            {
                scrap_data_t sd = scrap_data[i];
                // Locked or unlocked art is chosen once here, so an unlock made while the screen
                // is open is not reflected.
                bool unlocked = gprogress_t.gi.get_scrap_unlocked(i);
                if (!unlocked)
                {
                    sel_sprs[i] = new sprite_t("scrapbook/noscrap_sel.spr", renderer_t.layer_t.ui_back, false);
                    sel_sprs[i].set_sm_pos(sd.noscrap_pos);
                    unsel_sprs[i] = new sprite_t("scrapbook/noscrap_unsel.spr", renderer_t.layer_t.ui_back, false);
                    unsel_sprs[i].set_sm_pos(sd.noscrap_pos);
                }
                else
                {
                    sel_sprs[i] = new sprite_t(sd.sel_name, renderer_t.layer_t.ui_back, false);
                    sel_sprs[i].set_sm_pos(sd.scrap_pos);
                    unsel_sprs[i] = new sprite_t(sd.unsel_name, renderer_t.layer_t.ui_back, false);
                    unsel_sprs[i].set_sm_pos(sd.scrap_pos);
                }
            }

            ///
            // the rest
            //
            scrap_zoom = false;
            page_left_spr = new sprite_t("page_left.spr", renderer_t.layer_t.ui_middle, false);
            page_left_spr.set_sm_pos(50, 25);
            page_right_spr = new sprite_t("page_right.spr", renderer_t.layer_t.ui_middle, false);
            page_right_spr.set_sm_pos(430, 25);
            // Applies the saved page and slot to the freshly built sprites before the fade-in
            // starts.
            set_page();

            game_t.gi.get_fade().start_fading_in();
        }

        public override void dispose()
        {
            for (int i = 0; i < scrap_num; i++)
            {
                if (sel_sprs[i] != null)
                    sel_sprs[i].dispose();
                if (unsel_sprs[i] != null)
                    unsel_sprs[i].dispose();
            }

            page_left_spr.dispose();
            page_right_spr.dispose();
            // Zoom_spr exists only while zoomed, so it may be null here.
            if (zoom_spr != null)
                zoom_spr.dispose();

            base.dispose();
        }

        void set_page()
        {
            if (!scrap_zoom)
            {
                set_bg_spr(page_names[sel_page_idx]);                
                // With two pages, the right arrow shows only on page 0 and the left arrow only on
                // page 1.
                page_right_spr.set_visible(sel_page_idx == 0);
                page_left_spr.set_visible(sel_page_idx == 1);
                if (zoom_spr != null)
                {
                    zoom_spr.dispose();
                    zoom_spr = null;
                }
            }
            else
            {
                // Zoom always uses the first page background and hides both arrows. Any earlier
                // zoom sprite is disposed before the selected scrap's zoom art replaces it.
                set_bg_spr(page_names[0]);                  
                page_right_spr.set_visible(false);
                page_left_spr.set_visible(false);
                scrap_data_t sd = scrap_data[get_sel_scrap_idx()];
                if (zoom_spr != null)
                    zoom_spr.dispose();
                zoom_spr = new sprite_t(sd.zoom_name, renderer_t.layer_t.ui_middle, false);
            }

            // Page 1 gives the visible range 4 to 7, for example. While zoomed, every scrap is
            // hidden.
            int beg_scrap = sel_page_idx * scrap_per_page_num;
            int end_scrap = beg_scrap + scrap_per_page_num;
            for (int i = 0; i < scrap_num; i++)
            {
                if (sel_sprs[i] != null)
                {
                    if (scrap_zoom || i < beg_scrap || i >= end_scrap)
                    {
                        sel_sprs[i].set_visible(false);
                        unsel_sprs[i].set_visible(false);
                    }
                    else
                    {
                        if (i != get_sel_scrap_idx())
                        {
                            sel_sprs[i].set_visible(false);
                            unsel_sprs[i].set_visible(true);
                        }
                        else
                        {
                            sel_sprs[i].set_visible(true);
                            unsel_sprs[i].set_visible(false);                           
                        }
                    }
                }
            }
        }

        int get_sel_scrap_idx()
        {
            // For example, page 1, slot 2 gives scrap 6.
            return sel_page_idx * scrap_per_page_num + sel_scrap_idx;
        }

        public override void update()
        {
            base.update();

            fade_t fade = game_t.gi.get_fade();
            // Input is ignored during either fade. A finished fade-in is stopped, and a finished
            // fade-out switches to the main screen.
            if (fade.is_fading_in())
            {
                if (fade.is_faded_in())
                    fade.stop_fading();
            }
            else if (fade.is_fading_out())
            {
                if (fade.is_faded_out())  
                    menu_t.gi.set_next_screen(menu_t.screen_id_t.main);
            }
            else
            {
                if (input_t.gi.is_pressed(input_id_t.menu_back))
                {
                    menu_t.gi.play_sfx(menu_t.sfx_id_t.back);
                    
                    // Leaving zoom does not return, so the navigation and select checks below also
                    // run in this frame. Leaving the screen returns at once so nothing else
                    // reacts.
                    if (scrap_zoom)
                    {
                        scrap_zoom = false;
                        set_page();
                        menu_t.gi.play_sfx(menu_t.sfx_id_t.scrap_zoom);
                    }
                    else
                    {
                        game_t.gi.get_fade().start_fading_out();
                        return;
                    }
                }

                if (!scrap_zoom)
                {
                    // Page turns keep the slot, so the same position is selected on the new page.
                    if (input_t.gi.is_pressed(input_id_t.menu_page_left))
                    {
                        if (sel_page_idx > 0)
                        {
                            sel_page_idx--;
                            set_page();
                            menu_t.gi.play_sfx(menu_t.sfx_id_t.scrap_page_turn);
                        }
                    }
                    else if (input_t.gi.is_pressed(input_id_t.menu_page_right))
                    {
                        if (sel_page_idx < page_num - 1)
                        {
                            sel_page_idx++;
                            set_page();
                            menu_t.gi.play_sfx(menu_t.sfx_id_t.scrap_page_turn);
                        }
                    }

                    int move_type = -1;
                    // If several directions are pressed, left wins over right, right over up, and
                    // up over down.
                    if (input_t.gi.is_pressed(input_id_t.menu_left))
                        move_type = 0;
                    else if (input_t.gi.is_pressed(input_id_t.menu_right))
                        move_type = 1;
                    else if (input_t.gi.is_pressed(input_id_t.menu_up))
                        move_type = 2;
                    else if (input_t.gi.is_pressed(input_id_t.menu_down))
                        move_type = 3;

                    if (move_type != -1)
                    {
                        int new_page_idx = sel_page_idx + scrap_idx_movement[sel_scrap_idx, move_type, 0];
                        int new_scrap_idx = scrap_idx_movement[sel_scrap_idx, move_type, 1];
                        // The page bound check rejects table moves that would leave the first or
                        // last page.
                        if (new_page_idx >= 0 && new_page_idx < page_num &&
                            new_scrap_idx != -1)
                        {
                            sel_page_idx = new_page_idx;
                            sel_scrap_idx = new_scrap_idx;
                            set_page();
                            menu_t.gi.play_sfx(menu_t.sfx_id_t.map_nav);
                        }
                    }

                    if (input_t.gi.is_pressed(input_id_t.menu_select))
                    {
                        // Locked scraps cannot be zoomed; select does nothing on a placeholder.
                        bool unlocked = gprogress_t.gi.get_scrap_unlocked(get_sel_scrap_idx());
                        if (unlocked)
                        {
                            scrap_zoom = true;
                            set_page();
                            menu_t.gi.play_sfx(menu_t.sfx_id_t.scrap_zoom);
                        }
                    }
                }
            }
        }
    }
}
