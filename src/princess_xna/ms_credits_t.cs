/*
 * Credits menu screen: loops the credits movie, and on select, back, or the 11 second timer
 * enabled by set_timed_finish, fades out and switches to the main menu. Exit checks run only while
 * no fade-out is in progress.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace princess_xna
{
	public class ms_credits_t : menu_screen_t
	{
		static movie_desc_t md_credits = new movie_desc_t("movie/credits", 0f, null);
		static bool timed_finish = false;

		float finish_timer;

		int exit_wait_cnt;
		bool exit;

		public static void set_timed_finish()
		{
			timed_finish = true;
		}

		public ms_credits_t()
		{
			sound_t.gi.stop_music();

			movie_t.gi.init();
			movie_t.gi.start(md_credits);
			movie_t.gi.set_looped();

			fade_t fd = game_t.gi.get_fade();
			fd.set_faded_in();
			fd.stop_fading();

			set_bg_visible(false);

			// 660 frames at frame_dt; counted down only when timed_finish is set.
			finish_timer = 11f;
			exit = false;
			exit_wait_cnt = 0;
		}

		public override void dispose()
		{
			timed_finish = false;

			base.dispose();
		}

		public override void update()
		{
			exit_wait_cnt++;

			fade_t fd = game_t.gi.get_fade();

			if (fd.is_fading_out() == false)
			{
				if (timed_finish)
				{
					finish_timer -= game_t.frame_dt;
					// exit latches, so a press in the first 30 frames still acts once
					// exit_wait_cnt passes 30.
					exit |= finish_timer <= 0f;
				}

				exit |= input_t.gi.is_pressed(input_id_t.menu_select);
				exit |= input_t.gi.is_pressed(input_id_t.menu_back);

				if (exit && exit_wait_cnt > 30)
				{
					menu_t.gi.play_sfx(menu_t.sfx_id_t.back);
					fd.start_fading_out();
				}
			}
			else if (fd.is_faded_out())
			{
				movie_t.gi.stop();
				menu_t.gi.set_next_screen(menu_t.screen_id_t.main);
				set_bg_visible(true);
			}
		}
	};
}
