/*
 * Shows twelve trophies in a 4 by 3 grid, with the picture for unlocked ones and a shared locked
 * picture otherwise, plus an unlocked of total count. A cursor moves one cell per update without
 * wrapping and shows the description of the selected trophy, or a hidden description if it is
 * locked. Back fades out, and when the fade is done the screen returns to the main menu.
 */
using Microsoft.Xna.Framework;

namespace princess_xna
{
	public class ms_trophy_room_t : menu_screen_t
	{
		/// <summary>
		/// Must equal col_num * row_num, since grid positions and navigation derive from col_num
		/// and row_num.
		/// </summary>
		public const int trophy_num = 12;
		const int col_num = 4;
		const int row_num = 3;
		/// <summary>
		/// desc.spr sequence for locked trophies, placed after the twelve per-trophy sequences 0 to
		/// 11.
		/// </summary>
		const int hidden_desc_seq_idx = 12;
		
		const float grid_x = 90.0f;
		const float grid_y = 50.0f;
		const float grid_step_x = 100.0f;
		const float grid_step_y = 60.0f;
		
		/// <summary>
		/// Static, so the cursor keeps its place between visits.
		/// </summary>
		static int sel_trophy_idx = 0;
		
		sprite_t[] trophy_sprs = new sprite_t[trophy_num];
		sprite_t cursor_spr;
		sprite_t desc_spr;
		sprite_number_t count_spr;
		sprite_number_t slash_spr;
		sprite_number_t total_spr;
		
		public ms_trophy_room_t()
		{
			set_bg_spr("trophy_room/bg.spr");
			
			for (int i = 0; i < trophy_num; i++)
			{
				if (gprogress_t.gi.get_trophy_unlocked(i))
				{
					trophy_sprs[i] = new sprite_t("trophy_room/trophy.spr", renderer_t.layer_t.ui_back, false);
					// Sequence i of trophy.spr is trophy i's picture.
					trophy_sprs[i].set_seq_by_idx(i);
				}
				else
				{
					trophy_sprs[i] = new sprite_t("trophy_room/locked.spr", renderer_t.layer_t.ui_back, false);
				}
				trophy_sprs[i].set_sm_pos(get_trophy_pos(i));
			}
			
			cursor_spr = new sprite_t("trophy_room/cursor.spr", renderer_t.layer_t.ui_middle, false);
			desc_spr = new sprite_t("trophy_room/desc.spr", renderer_t.layer_t.ui_middle, false);
			desc_spr.set_sm_pos(240.0f, 235.0f);
			
			// Two digits for the count, then the slash and the total each start at the previous
			// sprite's end x, so they read as one line.
			count_spr = new sprite_number_t(sprite_number_t.size_t.big, 2,
			                                sprite_number_t.disp_t.normal, renderer_t.layer_t.ui_middle);
			count_spr.set_pos(960.0f, 100.0f);
			count_spr.set_number(gprogress_t.gi.get_trophy_unlocked_num());
			
			slash_spr = new sprite_number_t(sprite_number_t.size_t.big, 1,
			                                sprite_number_t.disp_t.normal, renderer_t.layer_t.ui_middle);
			slash_spr.set_pos(count_spr.get_end_x(), 100.0f);
			slash_spr.set_special('/');
			
			total_spr = new sprite_number_t(sprite_number_t.size_t.big, 2,
			                                sprite_number_t.disp_t.normal, renderer_t.layer_t.ui_middle);
			total_spr.set_pos(slash_spr.get_end_x(), 100.0f);
			total_spr.set_number(trophy_num);
			
			set_sel();
			
			game_t.gi.get_fade().start_fading_in();
		}
		
		public override void dispose()
		{
			for (int i = 0; i < trophy_num; i++)
			{
				trophy_sprs[i].dispose();
			}
			cursor_spr.dispose();
			desc_spr.dispose();
			count_spr.dispose();
			slash_spr.dispose();
			total_spr.dispose();
			
			base.dispose();
		}
		
		static Vector2 get_trophy_pos(int trophy_idx)
		{
			// Row-major grid: index 6 gives column 2 and row 1, at (290, 110).
			return new Vector2(grid_x + (trophy_idx % col_num) * grid_step_x,
			                   grid_y + (trophy_idx / col_num) * grid_step_y);
		}
		
		void set_sel()
		{
			cursor_spr.set_sm_pos(get_trophy_pos(sel_trophy_idx));
			
			if (gprogress_t.gi.get_trophy_unlocked(sel_trophy_idx))
			{
				desc_spr.set_seq_by_idx(sel_trophy_idx);
			}
			else
			{
				desc_spr.set_seq_by_idx(hidden_desc_seq_idx);
			}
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
					menu_t.gi.set_next_screen(menu_t.screen_id_t.main);
				}
			}
			else
			{
				if (input_t.gi.is_pressed(input_id_t.menu_back))
				{
					menu_t.gi.play_sfx(menu_t.sfx_id_t.back);
					fade.start_fading_out();
					// Returning skips navigation, so back and a direction cannot both act in one
					// update.
					return;
				}
				
				int col = sel_trophy_idx % col_num;
				int row = sel_trophy_idx / col_num;
				
				// The else-if chain takes only one direction per update.
				if (input_t.gi.is_pressed(input_id_t.menu_left))
				{
					col--;
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_right))
				{
					col++;
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_up))
				{
					row--;
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_down))
				{
					row++;
				}
				
				// The column and row are checked rather than idx alone. From index 4, left gives
				// column -1 and idx 3, which exists but sits on the row above, so the move is
				// rejected. With no key pressed idx equals the selection, which keeps the sound
				// from playing.
				int idx = row * col_num + col;
				if (col >= 0 && col < col_num && row >= 0 && row < row_num && idx != sel_trophy_idx)
				{
					sel_trophy_idx = idx;
					set_sel();
					menu_t.gi.play_sfx(menu_t.sfx_id_t.trophy_dir);
				}
			}
		}
	};
}
