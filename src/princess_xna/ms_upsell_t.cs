/*
 * Upsell menu screen that cycles feature sprites over a background every three seconds and offers
 * a marketplace purchase. update drives a small state machine: wait for the fade-in, handle input
 * while idle, and after a fade-out switch to the screen chosen earlier through
 * set_next_menu_screen. When the signed-in gamer may not buy content, a darkened overlay and a
 * notice sprite are shown until select or back dismisses them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace princess_xna {
	public class ms_upsell_t : menu_screen_t {
		private static string[] feature_names = {
			"upsell/upsell_1.spr",
			"upsell/upsell_2.spr",
			"upsell/upsell_3.spr",
			"upsell/upsell_4.spr",
			"upsell/upsell_5.spr",
			"upsell/upsell_6.spr",
			"upsell/upsell_7.spr",
			"upsell/upsell_8.spr",
		};

		/// <summary>
		/// Static, so it must be set before the back-out fade completes; it is the screen shown
		/// after leaving through back.
		/// </summary>
		private static menu_t.screen_id_t next_menu_screen;

		public static void set_next_menu_screen(
				menu_t.screen_id_t inext_menu_screen) {
			next_menu_screen = inext_menu_screen;
		}

		private int feature_idx;
		private float feature_delay;
		private sprite_t feature_spr;

		private color_rect_t dark_rect;
		private sprite_t cant_buy_spr;

		public ms_upsell_t() {
			set_bg_spr("upsell/upsell_bg.spr");

			// Swaps 100 random pairs in the shared static array, so each new screen shows the
			// features in a fresh order.
			for (int i = 0; i < 100; i++) {
				int idx0 = math_hlp_t.rand_range_i(0, feature_names.Length - 1);
				int idx1 = math_hlp_t.rand_range_i(0, feature_names.Length - 1);
				string temp = feature_names[idx0];
				feature_names[idx0] = feature_names[idx1];
				feature_names[idx1] = temp;
			}

			// Starting at -1 with zero delay makes the first call move to index 0 and create the
			// first sprite at once, given a non-negative frame_dt.
			feature_idx = -1;
			feature_delay = 0.0f;
			update_feature_spr();

			// Full-screen black rectangle kept invisible at alpha 0 until a purchase is refused.
			dark_rect = new color_rect_t(8, 8,
											Color.Black,
											Color.Black,
											Color.Black,
											Color.Black,
											0, 0,
											game_t.scr_width, game_t.scr_height,
											renderer_t.layer_t.ui_front);
			dark_rect.set_alpha(0.0f);
			cant_buy_spr = new sprite_t("upsell/cant_buy.spr",
										renderer_t.layer_t.ui_very_front,
										sprite_t.y_check_false);
			cant_buy_spr.set_pos(640.0f, 360.0f);
			cant_buy_spr.set_visible(false);

			game_t.gi.get_fade().start_fading_in();
		}

		public override void dispose() {
			base.dispose();
			feature_spr.dispose();
			dark_rect.dispose();
			cant_buy_spr.dispose();
		}

		/// <summary>
		/// Counts down by frame time and only swaps sprites when the delay runs out. Each swap
		/// disposes the old sprite before making the next one.
		/// </summary>
		private void update_feature_spr() {
			feature_delay -= game_t.frame_dt;
			if (feature_delay > 0.0f) return;

			feature_delay = 3.0f;

			// Wraps around: with 8 names, index 7 goes back to 0.
			feature_idx = (feature_idx + 1) % feature_names.Length;

			if (feature_spr != null) feature_spr.dispose();
			feature_spr = new sprite_t(
					feature_names[feature_idx],
					renderer_t.layer_t.ui_middle,
					sprite_t.y_check_false);
			feature_spr.set_pos(640, 360);
		}


		public override void update() {
			base.update();

			// Input is ignored while either fade is running. A finished fade-in is stopped so the
			// idle branch can run.
			fade_t fade = game_t.gi.get_fade();
			if (fade.is_fading_in()) {
				if (fade.is_faded_in()) {
					fade.stop_fading();
				}
			} else if (fade.is_fading_out()) {
				if (fade.is_faded_out()) {
					menu_t.gi.set_next_screen(next_menu_screen);
				}
			} else {
				// While the notice is up, feature cycling pauses and only select or back is
				// handled, to close the notice.
				if (cant_buy_spr.is_visible()) {
					if (input_t.gi.is_pressed(input_id_t.menu_select) ||
							input_t.gi.is_pressed(input_id_t.menu_back)) {
						dark_rect.set_alpha(0.0f);
						cant_buy_spr.set_visible(false);
					}
				} else {
					update_feature_spr();

					if (input_t.gi.is_pressed(input_id_t.menu_select)) {
						// The null check covers a controller index with no signed-in gamer, which
						// leads to the notice rather than the marketplace.
						SignedInGamer gamer = SignedInGamer.SignedInGamers[
							input_t.gi.get_player_idx()];
						if (gamer != null && gamer.Privileges.AllowPurchaseContent) {
							Guide.ShowMarketplace(input_t.gi.get_player_idx());
							// After the marketplace guide opens, the menu goes straight to the
							// main screen without a fade.
							menu_t.gi.set_next_screen(menu_t.screen_id_t.main);
						} else {
							dark_rect.set_alpha(0.75f);
							cant_buy_spr.set_visible(true);
						}
					}

					// Back fades out first, and the screen change happens in the fade-out branch
					// once fading is complete.
					if (input_t.gi.is_pressed(input_id_t.menu_back)) {
						menu_t.gi.play_sfx(menu_t.sfx_id_t.back);
						game_t.gi.get_fade().start_fading_out();
					}
				}
			}
		}
	}
}
