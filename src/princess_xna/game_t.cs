using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace princess_xna
{
    /// <summary>
    /// Inherited from XNA framework Game class; it is the main program "entry point"
    /// </summary>
    public class game_t : Microsoft.Xna.Framework.Game
    {

        /// <summary>
        /// Fixed step. Per-frame timers and speeds assume 60 updates per second.
        /// </summary>
        public const float  frame_dt = 1.0f / 60.0f;

        public const int    scr_width = 1280;
        public const int    scr_height = 720;

        public const int    brd_height = 88;
        public const int    brd_width = 160;

        private const int   loading_tip_num = 20;


        /// <summary>
        /// Singleton
        /// </summary>
        public static game_t gi;


        /// <summary>
        /// Whether to unlock all levels
        /// </summary>
        public bool unlock_all_levels;
        /// <summary>
        /// Whether to unlock all trophies
        /// </summary>
        public bool unlock_all_trophies;
        /// <summary>
        /// Whether to unlock all scraps
        /// </summary>
        public bool unlock_all_scraps;



        private bool            step_mode;

        private game_state_t    state;
        private game_state_t    next_state;
        private fade_t          fade;
        private color_rect_t    fade_rect;
        private sprite_t        loading_spr;
        private int             loading_tip_idx;
        private sprite_t        loading_tip_spr;

        /// <summary>
        /// Id of next menu screen to be used for game_state_t.menu state 
        /// </summary>
        private menu_t.screen_id_t  next_menu_screen;

        /// <summary>
        /// How was level finished
        /// </summary>
        private ko_type_t           ko_type;
        /// <summary>
        /// Score was reached when level finished
        /// </summary>
        private int                 score;
        /// <summary>
        /// Highest combo achieved when level finished
        /// </summary>
        private int                 highest_combo_cnt;
        /// <summary>
        /// Level max possible combo when level finished
        /// </summary>
        private int                 max_combo_cnt;
        /// <summary>
        /// Id of world
        /// </summary>
        private world_id_t          world_id;
        /// <summary>
        /// Id of level
        /// </summary>
        private int                 level_idx;


        private bool            new_york_autostart;



        private         Thread              loading_disp_thread;
        private         EventWaitHandle     loading_disp_thread_wait;



        /// <summary>
        /// Constructor
        /// </summary>
        public game_t()
        {
            // Singletons
            gi = this;
            // The instances are not kept here; later code reaches them through their gi fields.
            new filesys_t();
            new input_t();
            new sound_t();
            new renderer_t();
            new movie_t();
            new camera_t();

            new gprogress_t();
            new save_load_t();


            // Comes after filesys_t is created.
            sprite_t.load_data();


            // Configure gaming services
            this.Components.Add( new GamerServicesComponent( this ) );
            }  // game_t constructor


        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Load commonly used sounds
            filesys_t.gi.load_snd_eff_group( "sfx_group" );

            // Load generic textures for all levels
            filesys_t.gi.load_tex_group( "general" );


            // Create loading sprites
            loading_spr = new sprite_t( "loading.spr", renderer_t.layer_t.loading, false );
            loading_spr.set_sl_pos( 240, 136 );
            loading_spr.set_visible( false );


            loading_tip_idx = 0;
            loading_tip_spr = null;


            renderer_t.gi.load();
            movie_t.gi.load();


            // Create fading values and sprite
            fade = new fade_t();
            // Fading out and then snapping to faded-out makes the game begin fully covered.
            fade.start_fading_out();
            fade.set_faded_out();
            Color col = menu_screen_t.ms_def_bg_color;
            fade_rect = new color_rect_t( 8, 8, col, col, col, col, 
                     0, 0, scr_width, scr_height, renderer_t.layer_t.fade );
            // The first stepped Update sets the real alpha from the fade value.
            fade_rect.set_alpha( 0.0f );


            next_menu_screen = menu_t.screen_id_t.rennelor_logo;

            step_mode = false;
            state = game_state_t.none;
            // next_state differs from state, so the first update_state creates the menu. Leaving
            // none disposes nothing.
            next_state = game_state_t.menu;

            this.new_york_autostart = false;

            base.Initialize();
            }  // Initialize




        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="game_time">Provides a snapshot of timing values.</param>
        protected override void Update( GameTime game_time )
        {
            input_t.gi.poll();
            sound_t.gi.update();


            // Update fading
            bool step = !step_mode;
            if( step )
                fade.update();


            // Update the current state
            if( step )
                update_state();


            // Update sprites
            if( step )
                fade_rect.set_alpha( ( 1.0f - fade.get_value() ) );

            base.Update( game_time );


            // Explicitly request garbage collection
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();

            }  // Update



        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="game_time">Provides a snapshot of timing values.</param>
        protected override void Draw( GameTime game_time )
        {
            renderer_t.gi.render();
            base.Draw( game_time );

            filesys_t.gi.finish_deactivate_level_content();
            }  // Draw




        /// <summary>
        /// Updates current game state
        /// </summary>
        private void update_state()
        {
            // Switch states
            if( state != next_state )
                {
                // Request garbage collection
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();


                // Destroy current state
                if( state != game_state_t.none )
                    {
                    if( state == game_state_t.menu )
                        menu_t.gi.dispose();
                    else if( state == game_state_t.movie )
                        movie_t.gi.term();
                    else if( state == game_state_t.level )
                        {
                        // The results must be read before level_t.gi.dispose(); the fail and
                        // summary screens read them back through the getters below.
                        ko_type = duke_t.gi.get_ko_type();
                        score = duke_t.gi.get_score();
                        highest_combo_cnt = duke_t.gi.get_highest_combo_cnt();
                        max_combo_cnt = level_t.gi.get_max_combo_cnt();
                        level_t.gi.dispose();
                        }
                    else if( state == game_state_t.fail )
                        fail_scr_t.gi.dispose();
                    else if( state == game_state_t.summary )
                        summary_scr_t.gi.dispose();
                    
                    }  // if should dispose


                // Request garbage collection
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();


                // Set current state
                state = next_state;

                // Replaces whatever state was requested with the New York intro movie. next_state
                // is also set so that no second switch happens next frame.
                if( new_york_autostart )
                    {
                    new_york_autostart = false;
                    set_world_level( (int)world_id_t.new_york, 0 );
                    movie_t.gi.set_place( movie_t.place_t.intro );
			        next_state = state = game_state_t.movie; 
                    }


                // Init state
                if( state == game_state_t.menu )
                    new menu_t( next_menu_screen );
                else if( state == game_state_t.movie )
                    movie_t.gi.init();
                else if( state == game_state_t.level )
                    new level_t();
                else if( state == game_state_t.fail )
                    new fail_scr_t();
                else if( state == game_state_t.summary )
                    new summary_scr_t();


                }  // if next_state


            // Update current state
            if( state == game_state_t.menu )
                menu_t.gi.update();
            else if( state == game_state_t.movie )
                movie_t.gi.update();
            else if( state == game_state_t.level )
                level_t.gi.update();
            else if( state == game_state_t.fail )
                fail_scr_t.gi.update();
            else if( state == game_state_t.summary )
                summary_scr_t.gi.update();

            }  // update_state



        /// <summary>
        /// Sets whether loading spinner should be visible, also it pauses all rendering except it
        /// </summary>
        public void set_loading( bool loading )
        {
            loading_spr.set_visible( loading );
            renderer_t.gi.set_render_loading( loading );

            if( loading )
                {
                // Create random loading tip
                int idx;
                // Redraw until the tip differs from the previous one and meets the restrictions on
                // tips 20 and 19.
                while( true )
                    {
                    idx = math_hlp_t.rand_range_i( 1, loading_tip_num + 1);
                    if( idx != loading_tip_idx )
                        if( idx != loading_tip_num  ||  get_level_idx() == 0 ) // that tip is reserved for the only (tutorial) level
                            if( idx != 19  ||  !gprogress_t.gi.is_world_unlocked( (int)world_id_t.new_york ) ) // that tip is shown only while world 5 is locked
                                break;
                    }
                loading_tip_idx = idx;

                // For example index 7 yields "loading_tips/tip_07.spr".
                string spr_name = string.Format
                    ( "loading_tips/tip_{0:00}.spr", loading_tip_idx );

                loading_tip_spr = new sprite_t( spr_name, renderer_t.layer_t.loading, false );
                loading_tip_spr.set_sl_pos( 240, 240 );


                // Start thread which will be drawing loading sprite while display is locked
                loading_disp_thread = new Thread( new ThreadStart( loading_draw ) );
                // Must exist before Start, because loading_draw waits on it straight away.
                loading_disp_thread_wait = new ManualResetEvent(false);
                loading_disp_thread.Start();
                }
            else
                {
                // Terminate thread which draws loading sprite
                loading_disp_thread_wait.Set();
                loading_disp_thread.Join();
                loading_disp_thread = null;


                // Destroy loading tip
                if( loading_tip_spr != null )
                    {
                    loading_tip_spr.dispose();
                    loading_tip_spr = null;
                    }
                }
            }  // set_loading


        private void loading_draw()
        {
            // Waits about one 60 Hz frame per loop and exits as soon as the handle is set.
            while( !loading_disp_thread_wait.WaitOne( 16 ) )
                {
                loading_spr.update();
                renderer_t.gi.render();
                GraphicsDevice.Present();
                }
            }  // loading_draw




        /// <summary>
        /// Sets next state
        /// </summary>
        /// <param name="inext_state">  New state  </param>
        public void set_next_state( game_state_t inext_state )
        {
            next_state = inext_state;
            }   // set_next_state


        /// <summary>
        /// Sets next menu screen
        /// </summary>
        /// <param name="inext_menu_screen">  New screen  </param>
        public void set_next_menu_screen( menu_t.screen_id_t inext_menu_screen )
        {
            next_menu_screen = inext_menu_screen;
            }  // set_next_menu_screen


        /// <summary>
        /// Gets next menu screen
        /// </summary>
        public menu_t.screen_id_t get_next_menu_screen()
        {
            return next_menu_screen;
            }  // get_next_menu_screen



        /// <summary>
        /// Returns fade handler
        /// </summary>
        public fade_t get_fade() { return fade; }



        /// <summary>
        /// Sets id of world and its level which should be loaded soon in order to player play them
        /// </summary>
        /// <param name="iworld_idx">   Id of world to be played  </param>
        /// <param name="ilevel_idx">   Id of level
        /// in specified world to be played  </param>
        public void set_world_level( int iworld_idx, int ilevel_idx )
        {
            // No range check; get_cur_world_desc and get_cur_level_desc index with these values
            // directly.
            world_id = ( world_id_t )iworld_idx;
            level_idx = ilevel_idx;
            }  // set_world_level


        /// <summary>
        /// Gets id of world which is active
        /// </summary>
        public world_id_t get_world_id()  {  return world_id;  }


        /// <summary>
        /// Gets id of level which is active
        /// </summary>
        public int get_level_idx()  {  return level_idx;  }


        /// <summary>
        /// Gets description of current world
        /// </summary>
        public world_desc_t get_cur_world_desc()  { return world_desc_t.data[ ( int )world_id ]; }

        /// <summary>
        /// Gets description of current level
        /// </summary>
        public level_desc_t get_cur_level_desc()  { return world_desc_t.data[ ( int )world_id ].level_descs[level_idx]; }


        /// <summary>
        /// Gets what was type of KO when level was finished
        /// </summary>
        public ko_type_t get_ko_type()  { return ko_type; }

        /// <summary>
        /// Gets what was score when level was finished
        /// </summary>
        public int get_score()  { return score; }

        /// <summary>
        /// Gets what was highest combo count when level was finished
        /// </summary>
        public int get_highest_combo_cnt()  { return highest_combo_cnt; }

        /// <summary>
        /// Gets maximum achievable combo count in the level when level was finished
        /// </summary>
        public int get_max_combo_cnt()  { return max_combo_cnt; }


        /// <summary>
        /// Auto starts new york level after current level is finished
        /// </summary>
        public void set_new_york_autostart() { new_york_autostart = true; }


        }  // game_t class

}  // princess_xna namespace
