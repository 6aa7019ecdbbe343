/*
 * Shows the story map of worlds with a medal or a lock each and a cursor on the selected world.
 * Left and right move only between unlocked neighbours. Back or select sets a flag and starts the
 * fade out; once faded out, update either returns to the main menu or sets up level 0 of the
 * world, its intro movie and the map as the menu screen to come back to.
 */
using Microsoft.Xna.Framework;

namespace princess_xna
{
	public class ms_story_map_t : menu_screen_t
	{
		// world positions on the map, one per world of world_desc_t
		static Vector2[] world_poss=
		new Vector2[]
		{
			new Vector2( 70.0f, 200.0f),
			new Vector2(140.0f, 130.0f),
			new Vector2(210.0f, 190.0f),
			new Vector2(280.0f, 110.0f),
			new Vector2(350.0f, 180.0f),
			new Vector2(420.0f,  90.0f),
		};
		
		/// <summary>
		/// Static, so the map reopens on the last chosen world.
		/// </summary>
		static int sel_world_idx = 0;
		/// <summary>
		/// Set before the screen is built and used once by the constructor, which then clears it.
		/// </summary>
		static bool select_last_unlocked = false;
		
		bool back_to_main;
		bool start_level;
		
		sprite_t cursor_spr;
		sprite_t[] medal_sprs;
		sprite_t[] lock_sprs;
		
		public static void set_select_last_unlocked()
		{
			select_last_unlocked = true;
		}
		
		public ms_story_map_t()
		{
			set_bg_spr("story_map/bg.spr");
			
			// Also moves a remembered world that is now locked, for example after a progress
			// reset, to the highest unlocked one.
			if (select_last_unlocked || !gprogress_t.gi.is_world_unlocked(sel_world_idx))
			{
				select_last_unlocked = false;
				sel_world_idx = gprogress_t.gi.get_highest_unlocked_world_idx();
			}
			
			// world_poss is indexed by the same i, so it needs at least as many entries as
			// world_desc_t.data.
			int world_num = world_desc_t.data.Length;
			medal_sprs = new sprite_t[world_num];
			lock_sprs = new sprite_t[world_num];
			for (int i = 0; i < world_num; i++)
			{
				medal_sprs[i] = new sprite_t("large_medal.spr", renderer_t.layer_t.ui_back, false);
				medal_sprs[i].set_sm_pos(world_poss[i]);
				lock_sprs[i] = new sprite_t("story_map/lock.spr", renderer_t.layer_t.ui_back, false);
				lock_sprs[i].set_sm_pos(world_poss[i]);
			}
			
			cursor_spr = new sprite_t("story_map/cursor.spr", renderer_t.layer_t.ui_middle, false);
			
			back_to_main = false;
			start_level = false;
			
			set_worlds();
			
			menu_t.gi.play_sfx(menu_t.sfx_id_t.map_enter);
			game_t.gi.get_fade().start_fading_in();
		}
		
		public override void dispose()
		{
			cursor_spr.dispose();
			for (int i = 0; i < medal_sprs.Length; i++)
			{
				medal_sprs[i].dispose();
				lock_sprs[i].dispose();
			}
			
			base.dispose();
		}
		
		void set_worlds()
		{
			for (int i = 0; i < medal_sprs.Length; i++)
			{
				bool unlocked = gprogress_t.gi.is_world_unlocked(i);
				// Medal sequences come in pairs, plain then highlighted: a medal value of 2 gives
				// sequence 4, or 5 on the selected world.
				int medal_idx = (int)gprogress_t.gi.get_medal(i, 0) * 2;
				if (i == sel_world_idx)
				{
					medal_idx++;
				}
				medal_sprs[i].set_seq_by_idx(medal_idx);
				medal_sprs[i].set_visible(unlocked);
				lock_sprs[i].set_visible(!unlocked);
			}
			
			cursor_spr.set_sm_pos(world_poss[sel_world_idx]);
		}
		
		void move_sel(int dir)
		{
			int idx = sel_world_idx + dir;
			// No wrap at either end, and no sound.
			if (idx < 0 || idx >= medal_sprs.Length)
			{
				return;
			}
			
			// A locked neighbour blocks the move; the cursor never jumps over it.
			if (!gprogress_t.gi.is_world_unlocked(idx))
			{
				menu_t.gi.play_sfx(menu_t.sfx_id_t.map_wrong_way);
				return;
			}
			
			sel_world_idx = idx;
			set_worlds();
			menu_t.gi.play_sfx(menu_t.sfx_id_t.map_nav);
		}
		
		public override void update()
		{
			base.update();
			
			fade_t fade = game_t.gi.get_fade();
			
			if (fade.is_fading_in())
			{
				if (fade.is_faded_in())
				{
					fade.stop_fading();
				}
			}
			else if (fade.is_fading_out())
			{
				if (fade.is_faded_out())
				{
					// Only one flag is set per visit, since both are set only where a fade out
					// starts and input is ignored while fading.
					if (back_to_main)
					{
						menu_t.gi.set_next_screen(menu_t.screen_id_t.main);
					}
					else if (start_level)
					{
						sound_t.gi.stop_music();
						// Level 0 of the chosen world, with the story map set as the screen to
						// return to after the level.
						game_t.gi.set_world_level(sel_world_idx, 0);
						game_t.gi.set_next_menu_screen(menu_t.screen_id_t.story_map);
						movie_t.gi.set_place(movie_t.place_t.intro);
						game_t.gi.set_next_state(game_state_t.movie);
					}
				}
			}
			else
			{
				if (input_t.gi.is_pressed(input_id_t.menu_back))
				{
					back_to_main = true;
					menu_t.gi.play_sfx(menu_t.sfx_id_t.back);
					fade.start_fading_out();
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_left))
				{
					move_sel(-1);
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_right))
				{
					move_sel(1);
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_select))
				{
					// Locked worlds cannot be selected, so this check only repeats the rule
					// move_sel keeps.
					if (gprogress_t.gi.is_world_unlocked(sel_world_idx))
					{
						start_level = true;
						menu_t.gi.play_sfx(menu_t.sfx_id_t.level_start);
						fade.start_fading_out();
					}
				}
			}
		}
	};
}
