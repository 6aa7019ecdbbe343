/*
 * Runs the in-level pause menu. update is called once per frame and opens the menu when pause is
 * pressed or when the game loses focus, the controller or the guide overlay takes over. It returns
 * whether the menu still owns the frame. Items form a main list and two yes/no confirmation
 * groups. all_fade moves the whole menu and group_fade swaps groups, and input is read only while
 * neither is moving. Choosing yes starts the game-wide fade, and when it completes the open
 * confirmation's finish method either restarts the level or leaves for the menu state.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    /// <summary>
    /// Pause menu shown over a running level
    /// </summary>
    public class pause_menu_t
    {

        /// <summary>
        /// Singleton
        /// </summary>
        public static pause_menu_t gi;


        /// <summary>
        /// Id of the menu item. Should be the same as the index in items array
        /// </summary>
        private enum item_id_t
        {
            resume,
            retry,
            sfx_vol,
                sfx_vol_off,
                sfx_vol_low,
                sfx_vol_med,
                sfx_vol_high,
            music_vol,
                music_vol_off,
                music_vol_low,
                music_vol_med,
                music_vol_high,
            exit,
            /// <summary>
            /// retry_sure and exit_sure are confirmation titles; they use row -1 and have no
            /// unselected sprite.
            /// </summary>
            retry_sure,
                retry_yes,
                retry_no,
            exit_sure,
                exit_yes,
                exit_no,
            num
        }


        /// <summary>
        /// Id of menu item group
        /// </summary>
        private enum group_id_t
        { 
            main = 0,
            retry_sure = 1,
            exit_sure = 2
        }


        /// <summary>
        /// Id of menu item row
        /// </summary>
        private enum main_row_id_t
        {
            resume,
            retry,
            sfx_vol,
            music_vol,
            exit,
            num
        }


        /// <summary>
        /// Menu item 
        /// </summary>
        private class item_t
        {

            /// <summary>
            ///     Constructor
            /// </summary>
            /// <param name="sel_name">  Sprite file name of selected item appearance  </param>
            /// <param name="unsel_name"> Filename of unselected, or null if none  </param>
            /// <param name="iactive">     Initial value of active state  </param>
            /// <param name="igroup">      Id of the group the item belongs to  </param>
            /// <param name="irow">        Row number which the item represents  </param>
            /// <param name="x_offs">   Column x offset from Row's x  </param>
            /// <param name="y_row">    Row y  </param>
            public item_t( string sel_name, string unsel_name, bool iactive, group_id_t igroup, int irow, float x_offs, float y_row )
            {
                sel_spr = new sprite_t( sel_name, renderer_t.layer_t.ui_middle, false );
                // Screen position is x = 240 plus the column offset and y = 124 plus 25 per row;
                // e.g. row 3 sits at y = 199.
                sel_spr.set_sm_pos( 240.0f + x_offs, 124.0f + y_row * 25.0f );
                if( unsel_name==null )
                    unsel_spr = null;
                else
                    {
                    unsel_spr = new sprite_t( unsel_name, renderer_t.layer_t.ui_back, false );
                    unsel_spr.set_sm_pos( 240.0f + x_offs, 124.0f + y_row * 25.0f );
                    }

                active = iactive;
                group = igroup;
                row = irow;

                // Reads the singleton's cur_row, so gi must already point at the menu being built.
                // Row -1 marks a title that is always drawn fully selected.
                if( row == -1  ||  row == gi.cur_row )
                    sel_time = 1.0f;            // selected
                else
                    sel_time = 0.0f;            // unselected
                }

            /// <summary>
            /// alpha0 goes to the selected sprite and alpha1 to the unselected one, so update can
            /// cross-fade them by sel_time.
            /// </summary>
            public void set_alpha( float alpha0, float alpha1 )
            {
                // Inactive items, such as volume levels not currently chosen, are hidden instead
                // of faded.
                if( !active )
                    {
                    sel_spr.set_visible( false );
                    if( unsel_spr!=null ) unsel_spr.set_visible( false );
                    return;
                    }

                sel_spr.set_alpha( alpha0 );
                if( unsel_spr!=null ) unsel_spr.set_alpha( alpha1 );
                }

            public void dispose()
            {
                sel_spr.dispose();
                if( unsel_spr != null )
                    unsel_spr.dispose();
                }

            public sprite_t sel_spr;
            public sprite_t unsel_spr;
            public group_id_t group;
            public int row;
            // Selection time, from 0 to 1
            public float sel_time;
            public bool active;
            }


        private enum sure_row_id_t
        {
            yes,
            no,
            num
        }


        /// <summary>
        /// Indexed by item_id_t, so each slot filled in the constructor must use the matching enum
        /// value.
        /// </summary>
        private item_t[]                items = new item_t[ (int)item_id_t.num ];

        /// <summary>
        /// Row under the cursor in the current group; it holds a main_row_id_t or sure_row_id_t
        /// value depending on cur_group. It is not reset when the menu reopens.
        /// </summary>
        private int                     cur_row;
        /// <summary>
        /// True from the frame the menu opens until all_fade has faded fully out again.
        /// </summary>
        private bool                    paused;
        /// <summary>
        /// Fade of the whole menu; it scales every item alpha, and 0.9 of it gives the backdrop
        /// opacity.
        /// </summary>
        private fade_t                  all_fade = new fade_t();
        /// <summary>
        /// Fade of the current group alone; once it is fully out, update switches cur_group to
        /// next_group and fades back in.
        /// </summary>
        private fade_t                  group_fade = new fade_t();
        private color_rect_t            bg_rect;
        private sprite_t                title_spr;
        /// <summary>
        /// Group left at the last switch; init_main uses it to put the cursor back on the row that
        /// opened that group.
        /// </summary>
        private group_id_t              prev_group;
        private group_id_t              cur_group;
        /// <summary>
        /// Target set by the update_ methods and applied only after group_fade has faded fully out.
        /// </summary>
        private group_id_t              next_group;




        /// <summary>
        /// Constructor
        /// </summary>
        public pause_menu_t()
        {
            // Must come before the items are built, because item_t reads gi.cur_row.
            gi = this;

            // With cur_row 0, resume and the two yes rows start selected, along with the titles.
            // init_retry_sure and init_exit_sure reset the yes/no rows before they are shown.
            cur_row = 0;
            paused = false;

            bg_rect = new color_rect_t( 8, 8, Color.Black, Color.Black, Color.Black, Color.Black, 
                     0, 0, game_t.scr_width, game_t.scr_height, renderer_t.layer_t.ui_bg );
            bg_rect.set_alpha( 0.0f );

            title_spr = new sprite_t( "pause/title.spr", renderer_t.layer_t.ui_back, false );
            title_spr.set_sm_pos( 220, 18 );
            title_spr.set_visible( false );


            // Construct menu items
            items[(int)item_id_t.resume]            = new item_t( "pause/resume_sel.spr", "pause/resume_unsel.spr", true, group_id_t.main, ( int )main_row_id_t.resume, 0.0f, 0.0f );
            items[(int)item_id_t.retry]             = new item_t( "pause/retry_sel.spr", "pause/retry_unsel.spr", true, group_id_t.main, ( int )main_row_id_t.retry, 0.0f, 1.0f );

            items[(int)item_id_t.sfx_vol]           = new item_t( "pause/sfx_sel.spr", "pause/sfx_unsel.spr", true, group_id_t.main, ( int )main_row_id_t.sfx_vol, -21.0f, 2.0f );
            items[(int)item_id_t.sfx_vol_off]       = new item_t( "pause/off_sel.spr", "pause/off_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.sfx_vol, 47.0f, 2.0f );
            items[(int)item_id_t.sfx_vol_low]       = new item_t( "pause/low_sel.spr", "pause/low_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.sfx_vol, 47.0f, 2.0f );
            items[(int)item_id_t.sfx_vol_med]       = new item_t( "pause/med_sel.spr", "pause/med_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.sfx_vol, 47.0f, 2.0f );
            items[(int)item_id_t.sfx_vol_high]      = new item_t( "pause/high_sel.spr", "pause/high_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.sfx_vol, 47.0f, 2.0f );

            items[(int)item_id_t.music_vol]         = new item_t( "pause/music_sel.spr", "pause/music_unsel.spr", true, group_id_t.main, ( int )main_row_id_t.music_vol, -21.0f, 3.0f );
            items[(int)item_id_t.music_vol_off]     = new item_t( "pause/off_sel.spr", "pause/off_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.music_vol, 46.0f, 3.0f );
            items[(int)item_id_t.music_vol_low]     = new item_t( "pause/low_sel.spr", "pause/low_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.music_vol, 46.0f, 3.0f );
            items[(int)item_id_t.music_vol_med]     = new item_t( "pause/med_sel.spr", "pause/med_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.music_vol, 46.0f, 3.0f );
            items[(int)item_id_t.music_vol_high]    = new item_t( "pause/high_sel.spr", "pause/high_unsel.spr", false, group_id_t.main, ( int )main_row_id_t.music_vol, 46.0f, 3.0f );

            items[( int )item_id_t.exit] = new item_t( "pause/exit_sel.spr", "pause/exit_unsel.spr", true, group_id_t.main, ( int )main_row_id_t.exit, 0.0f, 4.0f );

            items[( int )item_id_t.retry_sure] = new item_t( "pause/retry_sure.spr", null, true, group_id_t.retry_sure, -1, 0.0f, 1.0f );
            items[(int)item_id_t.retry_yes] = new item_t( "pause/yes_sel.spr", "pause/yes_unsel.spr", true, group_id_t.retry_sure, ( int )sure_row_id_t.yes, 0.0f, 3.0f );
            items[(int)item_id_t.retry_no] = new item_t( "pause/no_sel.spr", "pause/no_unsel.spr", true, group_id_t.retry_sure, ( int )sure_row_id_t.no, 0.0f, 4.0f );

            items[(int)item_id_t.exit_sure] = new item_t( "pause/exit_sure.spr", null, true, group_id_t.exit_sure, -1, 0.0f, 1.0f );
            items[(int)item_id_t.exit_yes] = new item_t( "pause/yes_sel.spr", "pause/yes_unsel.spr", true, group_id_t.exit_sure, ( int )sure_row_id_t.yes, 0.0f, 3.0f );
            items[(int)item_id_t.exit_no] = new item_t( "pause/no_sel.spr", "pause/no_unsel.spr", true, group_id_t.exit_sure, ( int )sure_row_id_t.no, 0.0f, 4.0f );

            // Turn on the volume options that match the current sound levels before the first
            // draw.
            set_sfx_vol_active();
            set_music_vol_active();

            // Every item starts fully transparent until the menu fades in.
            foreach( item_t item in items )
                item.set_alpha( 0.0f, 0.0f );
            }   // pause_menu_t constructor



        public void dispose()
        {
            bg_rect.dispose();
            title_spr.dispose();

            foreach( item_t item in items )
                item.dispose();

            // Clears the singleton set by the constructor; no item_t may be built after this.
            gi = null;
            }



        private void set_sfx_vol_active()
        {
            // Exactly one of the four options is active for an index from 0 to 3; any other index
            // leaves all four hidden.
            int vol = sound_t.gi.get_sfx_volume_idx();
            items[(int)item_id_t.sfx_vol_off].active = vol == 0;
            items[(int)item_id_t.sfx_vol_low].active = vol == 1;
            items[(int)item_id_t.sfx_vol_med].active = vol == 2;
            items[(int)item_id_t.sfx_vol_high].active = vol == 3;
            }


        private void set_music_vol_active()
        {
            int vol = sound_t.gi.get_music_volume_idx();
            items[(int)item_id_t.music_vol_off].active = vol == 0;
            items[(int)item_id_t.music_vol_low].active = vol == 1;
            items[(int)item_id_t.music_vol_med].active = vol == 2;
            items[(int)item_id_t.music_vol_high].active = vol == 3;
            }


        /// <summary>
        /// Updates once per game frame; returns if it still active
        /// </summary>
        /// <returns> True if  it still is running; False if should be closed. </returns>
        public bool update()
        {
            fade_t global_fade = game_t.gi.get_fade();

            bool pause = input_t.gi.is_pressed( input_id_t.level_pause );
            // The guide overlay, loss of window focus or a disconnected controller forces the menu
            // open even without a press.
            if( Guide.IsVisible || !game_t.gi.IsActive || !input_t.gi.is_connected() )
                pause = true;

            // Opening waits while the game-wide fade is moving. group_fade is set fully in at
            // once, so only all_fade animates the opening. The same press cannot close the menu on
            // this frame: all_fade is now fading, so the input branch below is skipped.
            if( !paused  &&  !global_fade.is_fading() )
                if( pause )
                    {
                    paused = true;
                    all_fade.start_fading_in();
                    group_fade.set_faded_in();
                    cur_group = group_id_t.main;
                    sound_t.gi.set_paused( true );
                    }

            // Returning false means the menu is closed and the level runs as usual.
            if( !paused )
                return false;

            // If we need to close the menu
            if( global_fade.is_faded_out() )
                {
                // The game-wide fade goes out here only after a confirmed yes, so the open
                // confirmation group tells which action to finish.
                if( cur_group == group_id_t.retry_sure )
                    finish_retry_sure();
                else if( cur_group == group_id_t.exit_sure )
                    finish_exit_sure();

                return false;
                }

            // While the game-wide fade runs, the menu freezes but still reports itself as running.
            if( global_fade.is_fading() )
                return true;


            all_fade.update();
            group_fade.update();
            bg_rect.set_alpha( all_fade.get_value() * 0.9f );
            title_spr.set_alpha( all_fade.get_value() );

            foreach( item_t item in items )
                {
                float all_group_fade;
                // Items of other groups are invisible, and their sel_time is left as it was.
                if( item.group != cur_group )
                    all_group_fade = 0.0f;
                else
                    {
                    all_group_fade = all_fade.get_value() * group_fade.get_value();

                    // Each frame, sel_time moves by menu_screen_t.ms_sel_fade_step toward 1 for
                    // the row under the cursor and toward 0 for the others, clamped to 0..1. This
                    // cross-fades the two sprites of every item in the row.
                    if( item.row != -1 )
                        if( item.row == cur_row )
                            item.sel_time = Math.Min( item.sel_time + menu_screen_t.ms_sel_fade_step, 1.0f );
                        else
                            item.sel_time = Math.Max( item.sel_time - menu_screen_t.ms_sel_fade_step, 0.0f );
                    }
                    
                // Example: sel_time 0.25 with both fades at 1 draws the selected sprite at 0.25
                // and the unselected one at 0.75.
                item.set_alpha( item.sel_time * all_group_fade, ( 1.0f - item.sel_time ) * all_group_fade );
                }


            // Input is ignored during any fade. A fade that has reached fully in is stopped, so
            // the next frame goes back to reading input.
            if( all_fade.is_fading()  ||  group_fade.is_fading() )
                {
                if( all_fade.is_faded_in() ) all_fade.stop_fading();
                if( group_fade.is_faded_in() ) group_fade.stop_fading();

                // The menu has faded fully out after resume or a second pause press, so sound is
                // unpaused and the frame goes back to the level.
                if( all_fade.is_faded_out() )
                    {
                    paused = false;
                    sound_t.gi.set_paused( false );
                    return false;
                    }


                // Groups are swapped while the old one is invisible; the new group's cursor is
                // prepared and then it fades in.
                if( group_fade.is_faded_out() )
                    {
                    prev_group = cur_group;
                    cur_group = next_group;

                    if( cur_group == group_id_t.main )
                        init_main();
                    else if( cur_group == group_id_t.retry_sure )
                        init_retry_sure();
                    else if( cur_group == group_id_t.exit_sure )
                        init_exit_sure();

                    group_fade.start_fading_in();
                    }
                }
            else
                {
                // Pressing pause again while idle starts the closing fade; the group update still
                // runs on this frame.
                if( input_t.gi.is_pressed( input_id_t.level_pause ) )
                    all_fade.start_fading_out();

                if( cur_group == group_id_t.main )
                    update_main();
                else if( cur_group == group_id_t.retry_sure )
                    update_retry_sure();
                else if( cur_group == group_id_t.exit_sure )
                    update_exit_sure();


                // If none row has been selected, close menu
                if( !paused )
                    return false;
                }

            return true;
            }  // update



        /// <summary>
        /// Initializes main group
        /// </summary>
        private void init_main()
        {
            // Coming back from the retry confirmation puts the cursor on retry; any other way
            // back, which here is the exit confirmation, puts it on exit.
            if( prev_group == group_id_t.retry_sure )
                cur_row = ( int )main_row_id_t.retry;
            else
                cur_row = ( int )main_row_id_t.exit;
            }  // init_main



        /// <summary>
        /// Updates main group
        /// </summary>
        private void update_main()
        {
            // Up and down wrap between resume and exit; a move takes priority over any other input
            // on the same frame.
            if( input_t.gi.is_pressed( input_id_t.menu_up ) )
                {
                if( cur_row > 0 )
                    cur_row--;
                else
                    cur_row = ( int )main_row_id_t.exit;
                }
            else if( input_t.gi.is_pressed( input_id_t.menu_down ) )
                {
                if( cur_row < ( int )main_row_id_t.exit )
                    cur_row++;
                else
                    cur_row = ( int )main_row_id_t.resume;
                }
            else if( cur_row == ( int )main_row_id_t.resume )
                {
                if( input_t.gi.is_pressed( input_id_t.menu_select ) )
                    all_fade.start_fading_out();
                }
            else
            if( cur_row == ( int )main_row_id_t.sfx_vol )
                {
                // -1 stands for no left or right press and fails the range check. A step below 0
                // or above volume_idx_max fails it too, so the level never wraps.
                int num = -1;
                if( input_t.gi.is_pressed( input_id_t.menu_left ) )
                    num = sound_t.gi.get_sfx_volume_idx() - 1;
                else if( input_t.gi.is_pressed( input_id_t.menu_right ) )
                    num = sound_t.gi.get_sfx_volume_idx() + 1;

                if( num >= 0  &&  num <= sound_t.volume_idx_max )
                    {
                    sound_t.gi.set_sfx_volume_idx( num );
                    set_sfx_vol_active();
                    }
                }
            else
            if( cur_row == ( int )main_row_id_t.music_vol )
                {
                int num = -1;
                if( input_t.gi.is_pressed( input_id_t.menu_left ) )
                    num = sound_t.gi.get_music_volume_idx() - 1;
                else if( input_t.gi.is_pressed( input_id_t.menu_right ) )
                    num = sound_t.gi.get_music_volume_idx() + 1;

                if( num >= 0  &&  num <= sound_t.volume_idx_max )
                    {
                    sound_t.gi.set_music_volume_idx( num );
                    set_music_vol_active();
                    }
                }
            else
            if( cur_row == ( int )main_row_id_t.retry )
                {
                // Selecting retry or exit only starts the group fade-out; the confirmation group
                // takes over once update sees group_fade fully out.
                if( input_t.gi.is_pressed( input_id_t.menu_select ) )
                    {
                    group_fade.start_fading_out();
                    next_group = group_id_t.retry_sure;
                    }
                }
            else
            if( cur_row == ( int )main_row_id_t.exit )
                {
                if( input_t.gi.is_pressed( input_id_t.menu_select ) )
                    {
                    group_fade.start_fading_out();
                    next_group = group_id_t.exit_sure;
                    }
                }
            } // update_main



        /// <summary>
        /// Initializes retry sure group
        /// </summary>
        private void init_retry_sure()
        {
            // The cursor starts on no. sel_time is set directly, so the buttons appear in their
            // final state instead of cross-fading from what they showed last time.
            cur_row = ( int )sure_row_id_t.no;
            items[( int )item_id_t.retry_yes].sel_time = 0.0f;
            items[( int )item_id_t.retry_no].sel_time = 1.0f;
            }  // init_retry_sure


        /// <summary>
        /// Updates retry sure group
        /// </summary>
        private void update_retry_sure()
        {
            // no + yes - cur_row equals 1 - cur_row, so each up or down press swaps between yes
            // (0) and no (1).
            if( input_t.gi.is_pressed( input_id_t.menu_up )  ||
                input_t.gi.is_pressed( input_id_t.menu_down ) )
                cur_row = ( int )sure_row_id_t.no + ( int )sure_row_id_t.yes - cur_row;
            else if( input_t.gi.is_pressed( input_id_t.menu_back ) ||
                ( cur_row == ( int )sure_row_id_t.no  &&  input_t.gi.is_pressed( input_id_t.menu_select ) ) )
                {
                // Back, or select on no, returns to the main group, where init_main puts the
                // cursor on retry.
                group_fade.start_fading_out();
                next_group = group_id_t.main;
                }
            else if( cur_row == ( int )sure_row_id_t.yes )
                {
                // Yes starts the game-wide fade-out; update then waits and calls finish_retry_sure
                // once that fade is fully out.
                if( input_t.gi.is_pressed( input_id_t.menu_select ) )
                    game_t.gi.get_fade().start_fading_out();
                }
            } // update_retry_sure


        /// <summary>
        /// Finishes retry sure group
        /// </summary>
        private void finish_retry_sure()
        {
            // Sound was paused when the menu opened, so it is unpaused before the music is stopped
            // and the restart scheduled.
            sound_t.gi.set_paused( false );
            sound_t.gi.stop_music();
            level_t.gi.schedule_restart();
            }  // finish_retry_sure



        /// <summary>
        /// Initializes exit sure group
        /// </summary>
        private void init_exit_sure()
        {
            cur_row = ( int )sure_row_id_t.no;
            items[( int )item_id_t.exit_yes].sel_time = 0.0f;
            items[( int )item_id_t.exit_no].sel_time = 1.0f;
            }  // init_exit_sure


        /// <summary>
        /// Updates exit sure group
        /// </summary>
        private void update_exit_sure()
        {
            // Uses the same toggling and back handling as update_retry_sure, here for the exit
            // confirmation.
            if( input_t.gi.is_pressed( input_id_t.menu_up )  ||
                input_t.gi.is_pressed( input_id_t.menu_down ) )
                cur_row = ( int )sure_row_id_t.no + ( int )sure_row_id_t.yes - cur_row;
            else if( input_t.gi.is_pressed( input_id_t.menu_back ) ||
                ( cur_row == ( int )sure_row_id_t.no  &&  input_t.gi.is_pressed( input_id_t.menu_select ) ) )
                {
                group_fade.start_fading_out();
                next_group = group_id_t.main;
                }
            else if( cur_row == ( int )sure_row_id_t.yes )
                {
                // When the game-wide fade completes, update calls finish_exit_sure.
                if( input_t.gi.is_pressed( input_id_t.menu_select ) )
                    game_t.gi.get_fade().start_fading_out();
                }
            } // update_exit_sure


        /// <summary>
        /// Finishes exit sure group
        /// </summary>
        private void finish_exit_sure()
        {
            sound_t.gi.set_paused( false );
            sound_t.gi.stop_music();

            // Starts unloading the level content and asks the game to switch to the menu state.
            filesys_t.gi.start_deactivate_level_content();
            game_t.gi.set_next_state( game_state_t.menu );
            }  // finish_exit_sure

        }  // pause_menu_t class

}  // princess_xna namespace
