/*
 * Owns the front-end menu: one active screen object, the shared menu sound effects, and the menu
 * music. Callers choose a screen with set_next_screen(). On the next update() the old screen is
 * disposed and the matching new one is created. Music starts on entry to most screens, and a
 * change in trial mode sends the menu back to the main screen. dispose() releases the screen, the
 * sounds and the static gi reference.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace princess_xna
{
	public class menu_t
	{
		public static menu_t gi;

		public enum screen_id_t
		{
			none=0,	
			rennelor_logo,
			main,
			story_map,
			score_attack,
			tutorial,
			scrapbook,
			trophy_room,
			credits,
			upsell,
		};
		
		public enum sfx_id_t
		{
			dir=0,
			activate,
			back,
			map_enter,
			map_nav,
			map_wrong_way,
			level_start,
			scrap_zoom,
			scrap_page_turn,
			trophy_dir,
			reset_done,
			num,
		};
		
		bool prev_trial_mode;
		screen_id_t cur_ms_id;
		screen_id_t next_ms_id;
		menu_screen_t screen;
		
		sfx_t[] sfxs = new sfx_t[(int)sfx_id_t.num];
		/// <summary>
		/// Must stay in sfx_id_t order with exactly sfx_id_t.num entries, because the constructor
		/// indexes both arrays together. map_enter and scrap_zoom load the same file.
		/// </summary>
		string[] sfx_names=
		new string[]
		{
			"sfx/menu/dir",
			"sfx/menu/activate",
			"sfx/menu/back",
			"sfx/menu/map_enter_scrap_zoom",
			"sfx/menu/map_nav",
			"sfx/menu/map_wrong_way",
			"sfx/menu/level_start",
			"sfx/menu/map_enter_scrap_zoom",
			"sfx/menu/scrap_page_turn",
			"sfx/menu/trophy_dir",
			"sfx/menu/reset_done",
		};
		
		public menu_t(screen_id_t inext_ms_id)
		{
			gi = this;
			cur_ms_id = screen_id_t.none;
			next_ms_id = inext_ms_id;
			screen = null;
			
			filesys_t.gi.load_tex_group("menu");
			
			for (int i = 0; i < (int)(sfx_id_t.num); i++)
			{
				sfxs[i] = new sfx_t(sfx_names[i], false);
			}		

			filesys_t.gi.load_msx("music/menu_music_intro");
			filesys_t.gi.load_msx("music/menu_music_loop");
			
			// Stored so that update can detect a change in Guide.IsTrialMode, for example after
			// the game is bought.
			prev_trial_mode = Guide.IsTrialMode;
		}
		
		public void dispose()
		{
			if (screen != null) screen.dispose();
			sound_t.gi.stop_music();
			foreach (sfx_t sfx in sfxs)
			{
				sfx.dispose();
			}
			sound_t.gi.stop_sfxs();
			sfxs = null;
			
			gi = null;
		}
		
		public void set_next_screen(screen_id_t inext_ms_id)
		{
			next_ms_id = inext_ms_id;
		}
		
		public void play_sfx(sfx_id_t sfx_id)
		{
			sfxs[(int)sfx_id].restart();
		}
		
		public void update()
		{
			// When the trial state changes, any screen other than main is replaced by main.
			if (prev_trial_mode != Guide.IsTrialMode)
			{
				prev_trial_mode = Guide.IsTrialMode;
				if (cur_ms_id != screen_id_t.main)
				{
					next_ms_id = screen_id_t.main;
				}
			}
			
			// The old screen is disposed before the new one is constructed, so the two never exist
			// together.
			if (cur_ms_id != next_ms_id)
			{
				if (screen != null)
				{
					screen.dispose();
					screen = null;
				}
			}
			
			if (cur_ms_id != next_ms_id)
			{
				cur_ms_id = next_ms_id;
				
				// Depends on enum order: none and rennelor_logo are below main, so they get no
				// music, and credits is excluded by name. Music that is already playing is not
				// restarted.
				if (cur_ms_id >= screen_id_t.main && cur_ms_id != screen_id_t.credits && !sound_t.gi.music_playing ())
				{
					sound_t.gi.start_music ("music/menu_music_intro", "music/menu_music_loop");
				}
				
				if (cur_ms_id == screen_id_t.rennelor_logo)
				{
					screen = new ms_rennelor_logo_t();
				}
				else if (cur_ms_id == screen_id_t.main)
				{
					screen = new ms_main_t();
				}
				else if (cur_ms_id == screen_id_t.story_map)
				{
					screen = new ms_story_map_t();
				}
				else if (cur_ms_id == screen_id_t.score_attack)
				{
					screen = new ms_score_attack_t();
				}
				else if (cur_ms_id == screen_id_t.tutorial)
				{
					screen = new ms_tutorial_t();
				}
				else if (cur_ms_id == screen_id_t.scrapbook)
				{
					screen = new ms_scrapbook_t();
				}
				else if (cur_ms_id == screen_id_t.trophy_room)
				{
					screen = new ms_trophy_room_t();
				}
				else if (cur_ms_id == screen_id_t.credits)
				{
					screen = new ms_credits_t();
				}
				else if (cur_ms_id == screen_id_t.upsell)
				{
					screen = new ms_upsell_t();
				}
			}
			
			// A newly created screen gets its first update in the same call that created it.
			screen.update();
		}
	};
}
