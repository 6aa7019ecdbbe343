/*
 * Runs the main menu in three steps: a press start prompt until input_t picks a player, a wait for
 * save_load_t's storage device followed by loading the save, then the item list. Each update first
 * handles the shared fade: while fading out it only waits and then hands next_screen to menu_t,
 * which is why leave only records the target and starts the fade. Item sprites cross-fade through
 * sel_times, and the static sel_item_idx keeps the selection across screen instances.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace princess_xna
{
	public class ms_main_t : menu_screen_t
	{
		enum item_id_t
		{
			story=0,
			score_attack,
			tutorial,
			scrapbook,
			trophies,
			credits,
			unlock,
			reset,
			exit,
			num,
		};
		
		enum state_t
		{
			press_start=0,
			get_device,
			menu,
		};
		
		/// <summary>
		/// Order must match item_id_t, since the constructor builds each sprite path from
		/// item_names[i].
		/// </summary>
		static string[] item_names=
		new string[]
		{
			"story",
			"score_attack",
			"tutorial",
			"scrapbook",
			"trophies",
			"credits",
			"unlock",
			"reset",
			"exit",
		};
		
		const float item_x = 240.0f;
		const float item_y = 64.0f;
		const float item_step_y = 22.0f;
		const float new_x_offs = 80.0f;
		
		// the selected row is kept so coming back selects the same item
		static int sel_item_idx = 0;
		
		state_t state;
		menu_t.screen_id_t next_screen;
		
		sprite_t press_start_spr;
		/// <summary>
		/// Indexed by item_id_t; new_sprs stays null for items without a badge, so every use checks
		/// for null except the four fixed lookups in set_items.
		/// </summary>
		sprite_t[] sel_sprs = new sprite_t[(int)item_id_t.num];
		sprite_t[] unsel_sprs = new sprite_t[(int)item_id_t.num];
		sprite_t[] new_sprs = new sprite_t[(int)item_id_t.num];
		/// <summary>
		/// Per item, 0 to 1: the selected sprite gets this as alpha and the unselected one gets the
		/// rest.
		/// </summary>
		float[] sel_times = new float[(int)item_id_t.num];
		
		public ms_main_t()
		{
			set_bg_spr("main/bg.spr");
			
			press_start_spr = new sprite_t("main/press_start.spr", renderer_t.layer_t.ui_middle, false);
			press_start_spr.set_sm_pos(240.0f, 200.0f);
			
			for (int i = 0; i < (int)item_id_t.num; i++)
			{
				sel_sprs[i] = new sprite_t("main/" + item_names[i] + "_sel.spr", renderer_t.layer_t.ui_middle, false);
				unsel_sprs[i] = new sprite_t("main/" + item_names[i] + "_unsel.spr", renderer_t.layer_t.ui_back, false);
				
				// Only these four get a badge, matching the four lookups at the end of set_items.
				if (i == (int)item_id_t.story || i == (int)item_id_t.score_attack ||
				    i == (int)item_id_t.scrapbook || i == (int)item_id_t.trophies)
				{
					new_sprs[i] = new sprite_t("main/new.spr", renderer_t.layer_t.ui_front, false);
				}
			}
			
			// Unlock is hidden outside trial mode, so a remembered unlock selection falls back to
			// reset.
			if (!is_shown(sel_item_idx))
			{
				sel_item_idx = (int)item_id_t.reset;
			}
			
			for (int i = 0; i < (int)item_id_t.num; i++)
			{
				// The selected item starts fully lit, so entering the screen shows no cross-fade.
				sel_times[i] = (i == sel_item_idx) ? 1.0f : 0.0f;
			}
			
			next_screen = menu_t.screen_id_t.main;
			
			// With no player index chosen yet the prompt is shown; coming back from another screen
			// goes straight to the list.
			if (input_t.gi.get_player_idx() == (PlayerIndex)(-1))
			{
				show_press_start();
			}
			else
			{
				show_menu();
			}
			
			game_t.gi.get_fade().start_fading_in();
		}
		
		public override void dispose()
		{
			press_start_spr.dispose();
			for (int i = 0; i < (int)item_id_t.num; i++)
			{
				sel_sprs[i].dispose();
				unsel_sprs[i].dispose();
				if (new_sprs[i] != null) new_sprs[i].dispose();
			}
			
			base.dispose();
		}
		
		void show_press_start()
		{
			state = state_t.press_start;
			press_start_spr.set_visible(true);
			set_items();
		}
		
		void show_menu()
		{
			state = state_t.menu;
			press_start_spr.set_visible(false);
			set_items();
		}
		
		// unlock full game is shown only in trial mode
		bool is_shown(int item_idx)
		{
			return item_idx != (int)item_id_t.unlock || Guide.IsTrialMode;
		}
		
		void set_items()
		{
			// Shown items are packed into rows with hidden ones skipped: outside trial mode reset
			// takes row 6 at y = 64 + 6 * 22 = 196 and exit row 7 at 218. In the press start state
			// every item is hidden.
			bool menu = (state == state_t.menu);
			int row = 0;
			for (int i = 0; i < (int)item_id_t.num; i++)
			{
				if (menu && is_shown(i))
				{
					float y = item_y + row * item_step_y;
					row++;
					sel_sprs[i].set_sm_pos(item_x, y);
					unsel_sprs[i].set_sm_pos(item_x, y);
					if (new_sprs[i] != null) new_sprs[i].set_sm_pos(item_x + new_x_offs, y);
					sel_sprs[i].set_alpha(sel_times[i]);
					unsel_sprs[i].set_alpha(1.0f - sel_times[i]);
				}
				else
				{
					sel_sprs[i].set_visible(false);
					unsel_sprs[i].set_visible(false);
				}
			}
			
			new_sprs[(int)item_id_t.story].set_visible(menu && gprogress_t.gi.get_new_story());
			new_sprs[(int)item_id_t.score_attack].set_visible(menu && gprogress_t.gi.get_new_score_attack_unlocked());
			new_sprs[(int)item_id_t.scrapbook].set_visible(menu && gprogress_t.gi.get_new_scrap());
			new_sprs[(int)item_id_t.trophies].set_visible(menu && gprogress_t.gi.get_new_trophy());
		}
		
		void update_sel_times()
		{
			for (int i = 0; i < (int)item_id_t.num; i++)
			{
				if (i == sel_item_idx)
				{
					// Each update moves the selected item 1 step toward full and every other
					// toward zero, so a change cross-fades over about 1 / ms_sel_fade_step
					// updates.
					sel_times[i] = System.Math.Min(sel_times[i] + ms_sel_fade_step, 1.0f);
				}
				else
				{
					sel_times[i] = System.Math.Max(sel_times[i] - ms_sel_fade_step, 0.0f);
				}
			}
		}
		
		void move_sel(int dir)
		{
			int idx = sel_item_idx;
			do
			{
				// Adding num keeps the index positive for dir -1: from story, (0 - 1 + 9) % 9 = 8
				// gives exit. The loop skips unlock when it is hidden and always ends, because
				// every other item is shown.
				idx = (idx + dir + (int)item_id_t.num) % (int)item_id_t.num;
			}
			while (!is_shown(idx));
			
			sel_item_idx = idx;
			menu_t.gi.play_sfx(menu_t.sfx_id_t.dir);
		}
		
		void leave(menu_t.screen_id_t screen_id)
		{
			next_screen = screen_id;
			menu_t.gi.play_sfx(menu_t.sfx_id_t.activate);
			game_t.gi.get_fade().start_fading_out();
		}
		
		void select_item()
		{
			item_id_t item = (item_id_t)sel_item_idx;
			
			if (item == item_id_t.story)
			{
				gprogress_t.gi.clear_new_story();
				leave(menu_t.screen_id_t.story_map);
			}
			else if (item == item_id_t.score_attack)
			{
				leave(menu_t.screen_id_t.score_attack);
			}
			else if (item == item_id_t.tutorial)
			{
				leave(menu_t.screen_id_t.tutorial);
			}
			else if (item == item_id_t.scrapbook)
			{
				gprogress_t.gi.clear_new_scrap();
				leave(menu_t.screen_id_t.scrapbook);
			}
			else if (item == item_id_t.trophies)
			{
				gprogress_t.gi.clear_new_trophy();
				leave(menu_t.screen_id_t.trophy_room);
			}
			else if (item == item_id_t.credits)
			{
				leave(menu_t.screen_id_t.credits);
			}
			else if (item == item_id_t.unlock)
			{
				ms_upsell_t.set_next_menu_screen(menu_t.screen_id_t.main);
				leave(menu_t.screen_id_t.upsell);
			}
			else if (item == item_id_t.reset)
			{
				// Reset stays on this screen with no fade; progress is cleared in both places
				// before saving so the save holds the cleared state.
				gprogress_t.gi.reset();
				ms_score_attack_t.reset_progress();
				save_load_t.gi.save();
				menu_t.gi.play_sfx(menu_t.sfx_id_t.reset_done);
			}
			else if (item == item_id_t.exit)
			{
				game_t.gi.Exit();
			}
		}
		
		public override void update()
		{
			base.update();
			
			fade_t fade = game_t.gi.get_fade();
			
			// Input is ignored for the whole fade out, so a second select cannot change
			// next_screen.
			if (fade.is_fading_out())
			{
				if (fade.is_faded_out())
				{
					menu_t.gi.set_next_screen(next_screen);
				}
				return;
			}
			
			if (fade.is_fading_in() && fade.is_faded_in())
			{
				fade.stop_fading();
			}
			
			if (state == state_t.press_start)
			{
				// Once a player is picked, the storage device is requested and its result is
				// polled on later updates.
				if (input_t.gi.init_player_idx())
				{
					save_load_t.gi.start_get_device();
					state = state_t.get_device;
				}
			}
			else if (state == state_t.get_device)
			{
				// Loading runs on any device state other than getting, then the list appears.
				if (save_load_t.gi.get_device_state() != save_load_t.device_state_t.getting)
				{
					save_load_t.gi.load();
					show_menu();
				}
			}
			else if (!fade.is_fading())
			{
				if (input_t.gi.is_pressed(input_id_t.menu_back))
				{
					menu_t.gi.play_sfx(menu_t.sfx_id_t.back);
					// Clearing the player makes the next press start pick the controller again.
					input_t.gi.reset_player_idx();
					show_press_start();
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_up))
				{
					move_sel(-1);
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_down))
				{
					move_sel(1);
				}
				else if (input_t.gi.is_pressed(input_id_t.menu_select))
				{
					select_item();
				}
			}
			
			if (state == state_t.menu)
			{
				// is_shown reads Guide.IsTrialMode on every call, so the selection is checked
				// again each update in case unlock has just been hidden.
				if (!is_shown(sel_item_idx))
				{
					sel_item_idx = (int)item_id_t.reset;
				}
				update_sel_times();
				set_items();
			}
		}
	};
}
