using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    /// <summary>
    /// Plays the movies between the menu, the level and the summary, and the credits movie
    /// </summary>
    public class movie_t
    {

        /// <summary>
        /// Where the movie state was entered from
        /// </summary>
        public enum place_t
        {
            intro,
            win,
            summary
        }


        /// <summary>
        /// Shape which draws the video full screen on the movie layer
        /// </summary>
        private class video_shape_t : shape_t
        {
            private VideoPlayer     player;

            public video_shape_t( VideoPlayer iplayer )
                : base( renderer_t.layer_t.movie )
            {
                player = iplayer;
                }

            /// <summary>
            /// The texture is null until the player has a frame, so nothing is drawn before then.
            /// </summary>
            public override void render()
            {
                Texture2D tex = player.GetTexture();
                if( !visible  ||  tex == null )
                    return;

                renderer_t.gi.sprite_batch.Draw( tex, new Rectangle( 0, 0, game_t.scr_width, game_t.scr_height ), color );
                }
            }


        /// <summary>
        /// Singleton
        /// </summary>
        public static movie_t gi;


        private place_t             place;
        private VideoPlayer         player;
        private video_shape_t       shape;

        private movie_desc_t        cur_md;
        private List<sfx_t>         sfxs = new List<sfx_t>();
        private bool[]              sfx_played;

        /// <summary>
        /// Movies of the current place, null until the first update
        /// </summary>
        private movie_desc_t[]      movies;
        private int                 movie_idx;



        /// <summary>
        /// Constructor
        /// </summary>
        public movie_t()
        {
            gi = this;
            }


        /// <summary>
        /// Creates the video player and its shape
        /// </summary>
        public void load()
        {
            player = new VideoPlayer();
            shape = new video_shape_t( player );
            shape.set_visible( false );
            }


        public void set_place( place_t iplace )
        {
            place = iplace;
            }


        /// <summary>
        /// Enters the movies: full brightness, no music
        /// </summary>
        public void init()
        {
            stop();
            // Clearing movies makes the next update rebuild the list for the current place.
            movies = null;

            sound_t.gi.stop_music();

            fade_t fade = game_t.gi.get_fade();
            fade.set_faded_in();
            fade.stop_fading();
            }


        /// <summary>
        /// Leaves the movies
        /// </summary>
        public void term()
        {
            stop();
            movies = null;
            }


        /// <summary>
        /// Plays the movies of the place in order, then goes to the state which follows them
        /// </summary>
        public void update()
        {
            // The first update builds the list. movie_idx -1 lets the code below start movie 0 on
            // the same frame; sounds are not polled that frame.
            if( movies == null )
                {
                movies = get_place_movies();
                movie_idx = -1;
                }
            else
                update_sfxs();

            if( movie_idx >= 0  &&  !is_finished() )
                return;

            movie_idx++;
            // An empty list, as for summary, finishes the place on the first update.
            if( movie_idx < movies.Length )
                start( movies[movie_idx] );
            else
                {
                stop();
                finish_place();
                }
            }  // update


        private movie_desc_t[] get_place_movies()
        {
            world_desc_t wd = game_t.gi.get_cur_world_desc();

            if( place == place_t.intro )
                {
                // The tower world plays the game intro before its own intro.
                if( game_t.gi.get_world_id() == world_id_t.tower )
                    return new movie_desc_t[] { world_desc_t.md_game_intro, wd.intro_movie };
                return new movie_desc_t[] { wd.intro_movie };
                }
            else if( place == place_t.win )
                return wd.outro_movies[( int )game_t.gi.get_ko_type()];

            return new movie_desc_t[0];
            }


        private void finish_place()
        {
            if( place == place_t.intro )
                game_t.gi.set_next_state( game_state_t.level );
            else if( place == place_t.win )
                game_t.gi.set_next_state( game_state_t.summary );
            else
                {
                // Both flags can apply together; credits are queued before the menu state is set.
                if( gprogress_t.gi.get_temple_first_finished() )
                    {
                    ms_credits_t.set_timed_finish();
                    game_t.gi.set_next_menu_screen( menu_t.screen_id_t.credits );
                    }
                if( gprogress_t.gi.get_new_york_just_unlocked() )
                    game_t.gi.set_new_york_autostart();

                game_t.gi.set_next_state( game_state_t.menu );
                }
            }  // finish_place


        /// <summary>
        /// Whether the current movie reached its end or its time
        /// </summary>
        private bool is_finished()
        {
            if( player.State == MediaState.Stopped )
                return true;

            // A time of 0 plays the movie to its end; otherwise it is cut at that many seconds.
            return cur_md.time != 0.0f  &&  player.PlayPosition.TotalSeconds >= cur_md.time;
            }


        private void update_sfxs()
        {
            // sfxs, sfx_played and cur_md.sfxs share indexes. Each sound plays once, when playback
            // passes its time.
            for( int i = 0; i < sfxs.Count; i++ )
                if( !sfx_played[i]  &&  player.PlayPosition.TotalSeconds >= cur_md.sfxs[i].time )
                    {
                    sfx_played[i] = true;
                    sfxs[i].play();
                    }
            }


        /// <summary>
        /// Starts playing a movie with its sounds
        /// </summary>
        public void start( movie_desc_t md )
        {
            // Disposes the previous movie's sounds first, so sfxs lines up with md.sfxs.
            stop();

            cur_md = md;
            player.IsLooped = false;
            player.Play( filesys_t.gi.load_video( md.name ) );
            shape.set_visible( true );

            if( md.sfxs != null )
                foreach( movie_sfx_desc_t msd in md.sfxs )
                    sfxs.Add( new sfx_t( msd.sfx_name, false ) );
            sfx_played = new bool[sfxs.Count];
            // Fires at once any sound whose time is already reached.
            update_sfxs();
            }  // start


        /// <summary>
        /// start() resets IsLooped to false, so call this after start.
        /// </summary>
        public void set_looped()
        {
            player.IsLooped = true;
            }


        /// <summary>
        /// Stops the movie and its sounds and hides it
        /// </summary>
        public void stop()
        {
            // Needs load() to have created the player and the shape.
            player.Stop();
            shape.set_visible( false );

            foreach( sfx_t sfx in sfxs )
                {
                sfx.stop();
                sfx.dispose();
                }
            sfxs.Clear();
            }

        }  // movie_t class

}  // princess_xna namespace
