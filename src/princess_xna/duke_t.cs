#region File Description
//-----------------------------------------------------------------
// This file is part of D.U.K.E.
//
// C# source for the game's player character entity, which means all
// the character's data and logic, which has to do with input control
// and interaction with level platforms, as well as its animations and
// specal effects.
//-----------------------------------------------------------------
#endregion

using System;
using Microsoft.Xna.Framework;

//
// Class with data and code that define the player entity (the character
// Duke).
//
// The Duke is the main character, and works in the standard manner for
// 2D platform games. He can perform several types of jumps (single,
// double, and wall), sticks to walls, ...
//
// Each time Duke happens to jump on a platform, it is marked, and
// Duke's combo increases when jumping further to others.
//

namespace princess_xna
{
	//-------------------------------------------------------------
	// Class with data & code for player's entity (the character
	// Duke).
	//-------------------------------------------------------------
	public class duke_t
	{
		/// <summary>
		/// Upper bound of the combo multiplier. combo starts at 1 and rises by one for every ten
		/// fresh platforms, so going from 1 to 6 takes 5 × 10 = 50 fresh landings without a reset.
		/// </summary>
		public const uint combo_max = 6;

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		static public duke_t gi = null;

		/// <summary>
		/// Tells update() how to drive the camera. duke follows Duke, up aims higher while he looks
		/// up, and none stops update() from setting a target; the win sequences set none.
		/// </summary>
		private enum camera_target_t
		{
			none = 0,
			duke,
			up
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		private enum duke_seq_t
		{
			/// <summary>
			/// Sequence ids are cast to int and passed to spr. The constructor hands duke_seq_names
			/// to spr.set_seq_ids, so keep this order in step with that array.
			/// </summary>
			idle = 0,
			idle_look,
			running,
			turning,
			jumping,
			twist_jumping,
			backflip,
			somersault,
			wall_stick,
			wall_jump,
			falling_start,
			falling,
			landing,
			ograb_fly,
			ograb_hold,
			lamenting,
			look_up
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		enum duke_helper_t
		{
			/// <summary>
			/// Helper id that update_control polls on spr to time the wall-jump launch; it sits at
			/// the same index as its name in duke_helper_names.
			/// </summary>
			wall_jump_frame = 0
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		string[] duke_seq_names =
		{
			"idle",
			"idle_look",
			"running",
			"turning",
			"jumping",
			"twist_jumping",
			"backflip",
			"somersault",
			"wall_stick",
			"wall_jump",
			"falling_start",
			"falling",
			"landing",
			"ograb_fly",
			"ograb_hold",
			"lamenting",
			"look_up"
		};

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		string[] duke_helper_names =
		{
			"wall_jump_frame"
		};

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		string[] duke_hit_sfx_names =
		{
			"sfx/game/monster_hit_octo",
			"sfx/game/monster_hit_skull",
			"sfx/game/monster_hit_fish",
			"sfx/game/monster_hit_ghost",
			"sfx/game/monster_hit_robot",
			"sfx/game/monster_hit_kong"
		};

		/// <summary>
		/// Played with index combo - 2 when the combo rises, so combo 2..6 maps to entries 0..4;
		/// also picked at random while the combo is at its maximum.
		/// </summary>
		string[] duke_combo_laugh_sfx_names =
		{
			"sfx/game/laugh_1",
			"sfx/game/laugh_2",
			"sfx/game/laugh_3",
			"sfx/game/laugh_4",
			"sfx/game/laugh_5",
		};

		/// <summary>
		/// Played only by the random laugh timer while combo equals combo_max.
		/// </summary>
		string[] duke_random_laugh_sfx_names =
		{
			"sfx/game/laugh_ext_1",
			"sfx/game/laugh_ext_2",
			"sfx/game/laugh_ext_3"
		};

		/// <summary>
		/// Sizes of the laugh sound arrays; the constructor indexes the name arrays up to these
		/// counts, so each must not exceed its name array's length.
		/// </summary>
		const uint combo_laugh_sfx_num = 5;
		const uint random_laugh_sfx_num = 3;

		/// <summary>
		/// Per-frame horizontal acceleration. The ground value also serves as ground deceleration,
		/// while in the air the smaller x_air_slowdown brakes when no direction is held.
		/// </summary>
		const float x_ground_acc_base = 0.3f;
		const float x_air_acc_base = 0.5f;
		const float x_air_slowdown = 0.15f;

		/// <summary>
		/// Combo scaling: acceleration is multiplied by 1 + 0.1 × (combo - 1), so at combo 6 the
		/// ground value becomes 0.3 × 1.5 = 0.45.
		/// </summary>
		const float x_acc_inc = 0.1f;

		/// <summary>
		/// Horizontal speed cap, scaled by 1 + 0.05 × (combo - 1); at combo 6 it is 4 × 1.25 = 5.0
		/// per frame, both on the ground and in the air.
		/// </summary>
		const float x_ground_vel_max_base = 4.0f;
		const float x_air_vel_max_base = x_ground_vel_max_base;
		const float x_vel_max_inc = 0.05f;

		/// <summary>
		/// Launch speed, scaled like the speed cap, so combo 6 gives 12.5. jump_height sets rising
		/// gravity to v² / (2h), which keeps the apex near 100 units whatever the combo.
		/// double_jump_delay is the minimum time in seconds after a ground jump before a double
		/// jump.
		/// </summary>
		const float jump_vel_base = 10.0f;
		const float jump_vel_inc = 0.05f;
		const float jump_height = 100.0f;
		const float double_jump_delay = 0.2f;

		/// <summary>
		/// Terminal fall speed per frame, also used as the instant speed when down is pressed in
		/// the air.
		/// </summary>
		const float fall_vel_max = 10.0f;

		/// <summary>
		/// Width of the collision box; the constructor stores half of it in coll.base_w_half.
		/// </summary>
		const float coll_width = 10.0f;

		/// <summary>
		/// Height handed to level_t.try_catch at the top of a jump.
		/// </summary>
		const float coll_catch_height = 20.0f;

		/// <summary>
		/// Seconds Duke clings to a side wall before being pushed off.
		/// </summary>
		const float stick_to_wall_time = 0.5f;
		const float wall_jump_no_vel_x_time = 0.2f;
		const float monster_hit_no_vel_x_time = 0.5f;

		/// <summary>
		/// Left clamp for pos.X; the right clamp is the literal 467 used next to it.
		/// </summary>
		const float x_border = 13.0f;

		/// <summary>
		/// Range for the random number of finished idle loops before idle_look plays.
		/// </summary>
		const int idle_rep_min = 30;
		const int idle_rep_max = 60;

		// Number of frames of the fall back that precedes the flight to
		// the monster.
		const int ograb_bback_time = 20;

		// Timer for when to switch to the 'ograb_hold' sequence.
		const int ograb_fly_time = 200;

		// Timer for when the monster starts flying up, holding duke.
		const int ograb_hold_time = 250;

		// Timer for when the game switches to the movie.
		const int ograb_end_time = 280;

		// Velocity that Duke will follow up to the monster during its ograb.
		const float ograb_forward_vel = 15.0f;

		// Number of frames of the fall back that precedes the wing-
		// spread.
		const int wing_spread_bback_time = 10;

		// These are the constants for triggereing the flap SFX, the swoosh
		// SFX, the flight, and the time to start movie (in frames).
		const int wing_spread_flap_time = 50;
		const int wing_spread_swoosh_time = 130;
		/// <summary>
		/// In update_wing_spread these times are tested in one else-if chain after the fall-back
		/// tests, so a frame that matches the flap or swoosh time does no flying movement.
		/// </summary>
		const int wing_spread_fly_time = 140;
		const int wing_spread_end_time = 200;

		// Duke's acceleration on y, when flying away with the wing-spread.
		const float wing_spread_y_acc = -50.0f;

		// Limit velocity on y, when flying away with the wing-spread.
		const float wing_spread_y_vel = -500.0f;

		/// <summary>
		/// Main character sprite; during the wing-spread win it is hidden and wing_spread_spr is
		/// shown in its place.
		/// </summary>
		sprite_t spr;
		sprite_t wing_spread_spr;

		/// <summary>
		/// Hit flash drawn at the monster's x; update hides it once its sequence finishes.
		/// </summary>
		sprite_t hit_spr;

		/// <summary>
		/// One particle sprite per jump kind, indexed by jump_effect_t; num gives the array size
		/// and marks "no effect" in update_control.
		/// </summary>
		sprite_t[] jump_sprs;
		enum jump_effect_t
		{
			single = 0,
			jdouble,
			wall,
			num
		}

		/// <summary>
		/// Position and per-frame velocity in level units; update converts pos.Y to a camera
		/// target.
		/// </summary>
		Vector2 pos;
		Vector2 vel;
		camera_target_t camera_target;

		/// <summary>
		/// Collision state shared with level_t: snap, move and try_catch update on_ground and plat
		/// in it, and this class reads them and clears on_ground to drop through platforms.
		/// </summary>
		level_t.coll_t coll;

		/// <summary>
		/// Last platform that paid landing score, so landing on the same platform again pays
		/// nothing. It is seeded with the spawn platform.
		/// </summary>
		level_t.plat_t prev_score_plat;

		/// <summary>
		/// Idle loops left before idle_look plays.
		/// </summary>
		int idle_rep;

		/// <summary>
		/// Facing Duke should take. true is the facing selected by left input. The animation code
		/// copies it to spr only when the current sequence allows it.
		/// </summary>
		bool new_flip_h;

		/// <summary>
		/// Seconds spent airborne. A jump within 0.15 s of leaving the ground still counts as a
		/// ground jump. After a jump the timer is set to 999, so a second press goes to the double
		/// jump.
		/// </summary>
		float falling_jump_timer;

		/// <summary>
		/// Countdown before Duke turns around in mid-air.
		/// </summary>
		float air_turn_delay;

		/// <summary>
		/// Seconds since the last single jump, compared with double_jump_delay.
		/// </summary>
		float jump_time;
		bool double_jumped;
		/// <summary>
		/// Set by pressing down in the air; makes the spin sequences cut straight to falling.
		/// </summary>
		bool forced_falling;

		/// <summary>
		/// Allows at most one wall stick per airborne stretch; cleared on landing.
		/// </summary>
		bool sticked_to_wall_once;
		/// <summary>
		/// Wall sticking is encoded only by this timer being positive.
		/// </summary>
		float sticked_to_wall_timer;
		/// <summary>
		/// A wall jump has been requested and waits for the animation's wall_jump_frame helper.
		/// </summary>
		bool wall_jumping;

		/// <summary>
		/// In the air, true when the held direction is opposite to the facing. It chooses
		/// somersault over twist_jumping for the double jump.
		/// </summary>
		bool back_input;

		/// <summary>
		/// combo is the multiplier (1..combo_max). combo_plat_cnt counts fresh platforms toward the
		/// next multiplier level. combo_cnt is the length of the current chain. just_combo_up is
		/// true only on the landing that raised combo.
		/// </summary>
		int score;
		int combo;
		int combo_plat_cnt;
		int combo_cnt;
		int highest_combo_cnt;
		bool just_combo_up;
		combo_number_t combo_num;
		combo_lost_t combo_lost;
		combo_eff_t combo_eff;

		/// <summary>
		/// Trophy flags; get_trophies ORs them into the caller's flags.
		/// </summary>
		bool trophy_got_it_dropped_it;
		bool trophy_stone_cold_climbing;
		bool trophy_oh_no_you_dont;

		/// <summary>
		/// Frame counter for the win sequences; 0 until the first win frame.
		/// </summary>
		int finish_time;
		Vector2 ograb_hold_pos;

		// SFX...
		sfx_t jump_sfx;
		sfx_t double_jump_sfx;
		sfx_t land_sfx;
		sfx_t wall_grab_sfx;
		sfx_t run_sfx;
		sfx_t hit_sfx;
		sfx_t combo_lost_sfx;
		sfx_t swoosh_sfx;
		sfx_t wing_flap_sfx;
		sfx_t[] combo_laugh_sfxs = new sfx_t[combo_laugh_sfx_num];
		sfx_t[] random_laugh_sfxs = new sfx_t[random_laugh_sfx_num];
		/// <summary>
		/// Seconds until the next random laugh while combo is at its maximum.
		/// </summary>
		float random_laugh_timer;

		/// <summary>
		/// Full-width overlay whose alpha pulses while the monster is about to escape.
		/// </summary>
		color_rect_t warning_rect;
		float warning_alpha;
		float warning_alpha_dir;

		//---------------------------------------------------------
		// C'tor.
		//---------------------------------------------------------
		public duke_t()
		{
			// Registers the global instance; dispose sets it back to null.
			gi = this;

			pos.X = 400.0f;
			pos.Y = -120.0f;

			vel.X = 0.0f;
			vel.Y = 0.0f;

			coll = new level_t.coll_t();
			coll.base_w_half = coll_width / 2.0f;

			// Snaps the start point onto the level. The platform found there becomes
			// prev_score_plat, so the spawn platform never pays landing score.
			level_t.gi.snap(coll, ref pos);

			prev_score_plat = coll.plat;

			camera_target = camera_target_t.duke;

			wing_spread_spr = new sprite_t("duke/duke_wing_spread.spr",
			renderer_t.layer_t.duke_close);
			wing_spread_spr.set_visible(false);

			spr = new sprite_t("duke/duke.spr", renderer_t.layer_t.duke);
			// true is the facing that left input selects.
			spr.set_flip_h(true);

			spr.set_seq_ids(duke_seq_names);
			spr.set_helper_ids(duke_helper_names);

			spr.set_seq_by_id((int)duke_seq_t.idle);
			spr.set_sl_pos(pos);

			hit_spr = new sprite_t("particle/hit.spr", renderer_t.layer_t.duke_close);
			hit_spr.set_visible(false);

			jump_sprs = new sprite_t[(int)jump_effect_t.num];
			jump_sprs[(int)jump_effect_t.single] = new sprite_t("particle/single_jump.spr",
				renderer_t.layer_t.duke_particle_infront);
			jump_sprs[(int)jump_effect_t.jdouble] = new sprite_t("particle/double_jump.spr",
				renderer_t.layer_t.duke_particle_infront);
			jump_sprs[(int)jump_effect_t.wall] = new sprite_t("particle/wall_jump.spr",
				renderer_t.layer_t.duke_particle_infront);

			for (int i = 0; i < (int)jump_effect_t.num; i++)
			{
				jump_sprs[i].set_visible(false);
			}

			combo_num = new combo_number_t();
			combo_lost = new combo_lost_t();
			combo_eff = new combo_eff_t();

			// Random idle loop count between idle_rep_min and idle_rep_max.
			idle_rep = math_hlp_t.rand_range_i(idle_rep_min, idle_rep_max);

			falling_jump_timer = 0.0f;
			double_jumped = false;
			jump_time = 0.0f;
			forced_falling = false;
			sticked_to_wall_timer = 0.0f;
			air_turn_delay = 0.0f;

			score = 0;
			combo_plat_cnt = 0;
			combo_cnt = 0;
			highest_combo_cnt = 0;
			combo = 1;
			just_combo_up = false;

			trophy_got_it_dropped_it = false;

			// The climbing trophy starts earned except on level index 0. A combo reset, or
			// untouched platforms at the win, clears it.
			if (game_t.gi.get_level_idx() == 0)
			{
				trophy_stone_cold_climbing = false;
			}
			else
			{
				trophy_stone_cold_climbing = true;
			}

			trophy_oh_no_you_dont = false;

			finish_time = 0;

			jump_sfx = new sfx_t("sfx/game/duke_jump", false);
			double_jump_sfx = new sfx_t("sfx/game/duke_double_jump", false);
			land_sfx = new sfx_t("sfx/game/duke_land", false);
			run_sfx = new sfx_t("sfx/game/duke_run", true);
			wall_grab_sfx = new sfx_t("sfx/game/duke_wall_grab", false);

			for (int i = 0; i < combo_laugh_sfx_num; i++)
			{
				combo_laugh_sfxs[i] = new sfx_t(duke_combo_laugh_sfx_names[i], false);
			}

			for (int i = 0; i < random_laugh_sfx_num; i++)
			{
				random_laugh_sfxs[i] = new sfx_t(duke_random_laugh_sfx_names[i], false);
			}

			world_desc_t wd = game_t.gi.get_cur_world_desc();
			// The hit sound is chosen by casting the current world's monster_id to an index into
			// duke_hit_sfx_names.
			hit_sfx = new sfx_t(duke_hit_sfx_names[(int)(wd.monster_id)], false);

			combo_lost_sfx = new sfx_t("sfx/game/combo_lost", false);
			swoosh_sfx = new sfx_t("sfx/movie/wing_effect_2", false);
			wing_flap_sfx = new sfx_t("sfx/movie/wing_effect_1", false);

			random_laugh_timer = 0.0f;

			// c1 and c2 are the same red and differ only in alpha (255 against 0). The overlay
			// starts with alpha 0 and only update_warning raises it.
			var c1 = new Microsoft.Xna.Framework.Graphics.Color(255, 0, 0, 255);
			var c2 = new Microsoft.Xna.Framework.Graphics.Color(255, 0, 0, 0);
			int h = 200;
			warning_rect = new color_rect_t(8, h, c1, c1, c2, c2, 0, 0, game_t.scr_width, h,
				renderer_t.layer_t.warning);
			warning_rect.set_alpha(0.0f);
			warning_alpha = 0.0f;
			// +1 makes the first warning steps raise the alpha.
			warning_alpha_dir = 1.0f;
		}

		//---------------------------------------------------------
		// D'tor.
		//---------------------------------------------------------
		public void dispose()
		{
			// Releases the sounds, sprites, overlay and combo widgets made in the constructor,
			// then clears the global instance.
			warning_rect.dispose();
			jump_sfx.dispose();
			double_jump_sfx.dispose();
			land_sfx.dispose();
			run_sfx.dispose();
			wall_grab_sfx.dispose();

			foreach (sfx_t sfx in combo_laugh_sfxs)
			{
				sfx.dispose();
			}

			foreach (sfx_t sfx in random_laugh_sfxs)
			{
				sfx.dispose();
			}

			hit_sfx.dispose();
			combo_lost_sfx.dispose();
			swoosh_sfx.dispose();
			wing_flap_sfx.dispose();

			spr.dispose();
			wing_spread_spr.dispose();
			hit_spr.dispose();
			foreach (sprite_t jump_spr in jump_sprs)
			{
				jump_spr.dispose();
			}

			combo_lost.dispose();
			combo_num.dispose();
			combo_eff.dispose();
			gi = null;
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		public Vector2 get_pos()
		{
			return pos;
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		bool sticked_to_wall()
		{
			// Positive timer means stuck; update_control counts it down to zero.
			return sticked_to_wall_timer > 0.0f;
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		public int get_score()
		{
			return score;
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		public int get_highest_combo_cnt()
		{
			return highest_combo_cnt;
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		public int get_combo()
		{
			return combo;
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		void reset_random_laugh_timer()
		{
			// Next random laugh after 5 to 15 seconds.
			random_laugh_timer = math_hlp_t.rand_range_f(5.0f, 15.0f);
		}

		//---------------------------------------------------------
		// Update the entity itself, as well as seuqences and
		// respective sprites present in its composition.
		//---------------------------------------------------------
		public void update()
		{
			// Sprites and combo widgets advance every frame in any play state. Only the movement
			// logic depends on the play state.
			spr.update();

			combo_num.update();
			combo_lost.update();
			combo_eff.update(pos);

			if (hit_spr.is_visible())
			{
				hit_spr.update();
				if (hit_spr.is_seq_finished())
				{
					hit_spr.set_visible(false);
				}
			}

			// Jump particles are updated even while hidden. Each one hides itself when its
			// sequence ends.
			for (int i = 0; i < (int)jump_effect_t.num; i++)
			{
				sprite_t jump_spr = jump_sprs[i];

				jump_spr.update();
				if (jump_spr.is_seq_finished())
				{
					jump_spr.set_visible(false);
				}
			}

			if (level_t.gi.get_play_state() == play_state_t.playing)
			{
				// Once the monster has escaped, input is ignored but physics still run, so Duke
				// finishes his fall. On landing, lamenting starts once, and the level fails when
				// it finishes.
				if (monster_t.gi.escaped())
				{
					update_control(false);
					if (coll.on_ground && (spr.get_seq_id() !=
						(int)duke_seq_t.lamenting))
					{
						spr.set_seq_by_id((int)duke_seq_t.lamenting);
						combo_eff.set_level(1, pos);
					}
					if ((spr.get_seq_id() == (int)duke_seq_t.lamenting)
						&& spr.is_seq_finished())
					{
						level_t.gi.set_play_state(play_state_t.fail);
					}
				}
				else
				{
					update_control(true);
				}
			}
			else if (level_t.gi.get_play_state() == play_state_t.win)
			{
				// At the win, combo 1..3 plays the grab sequence; higher combos, including
				// eclipse, use the wing spread.
				if (get_ko_type() == ko_type_t.suplex)
				{
					update_ograb();
				}
				else
				{
					update_wing_spread();
				}
			}

			if (camera_target == camera_target_t.duke
			|| camera_target == camera_target_t.up)
			{
				// Camera target y is pos.Y × 2 - 504; for example pos.Y = 300 gives 96. Looking up
				// subtracts another 720, giving -624.
				float scrl_target_y = pos.Y * 2.0f - 504.0f; // Digit-bits to screen-bits.

				float spd;
				float range;
				float y_max;
				if (camera_target == camera_target_t.duke)
				{
					spd = 0.25f;
					range = 2.0f;
					y_max = 80.0f;
				}
				else
				{
					scrl_target_y -= 720.0f;
					spd = 0.25f;
					range = 6.0f;
					y_max = 30.0f;
				}

				camera_t.gi.set_target_pos(pos.X,  scrl_target_y);
				camera_t.gi.set_target_step(spd, range, y_max);
			}
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		void update_control(bool use_input)
		{
			// All inputs stay false when use_input is false, so Duke coasts and falls under the
			// same physics.
			bool input_left = false;
			bool input_right = false;

			bool input_jump = false;
			bool input_down = false;

			bool input_look_up = false;

			if (use_input)
			{
				input_left = input_t.gi.is_on(input_id_t.duke_left);
				input_right = input_t.gi.is_on(input_id_t.duke_right);

				input_down = input_t.gi.is_pressed(input_id_t.duke_down);

				// Looking up is only possible while standing on the ground with no direction held.
				// While looking up, jump presses are ignored.
				if (!input_left && !input_right && coll.on_ground)
				{
					input_look_up = input_t.gi.is_on(input_id_t.duke_look_up);
				}
				if (!input_look_up)
				{
					input_jump = input_t.gi.is_pressed(input_id_t.duke_jump);
				}
			}

			if (use_input)
			{
				update_warning();
			}

			if (input_look_up)
			{
				camera_target = camera_target_t.up;
			}
			else
			{
				camera_target = camera_target_t.duke;
			}

			new_flip_h = spr.get_flip_h();

			float x_acc = coll.on_ground ? x_ground_acc_base : x_air_acc_base;
			// Example: in the air at combo 3, x_acc = 0.5 × (1 + 0.1 × 2) = 0.6 per frame.
			x_acc *= 1.0f + x_acc_inc * (combo - 1);

			float x_dec = coll.on_ground ? x_ground_acc_base : x_air_slowdown;

			if (input_left)
			{
				vel.X -= x_acc;
			}
			else if (input_right)
			{
				vel.X += x_acc;
			}

			// Facing changes only on the ground; in the air the input is only recorded as
			// back_input for the double-jump animation.
			if (coll.on_ground)
			{
				if (input_left)
				{
					new_flip_h = true;
				}
				else if (input_right)
				{
					new_flip_h = false;
				}
			}
			else
			{
				back_input = (input_left && !new_flip_h) || (input_right && new_flip_h);
			}

			// With no direction held, speed shrinks toward zero without overshooting: 0.2 minus
			// 0.3 gives 0, not -0.1.
			if (!input_left && !input_right)
			{
				if (vel.X > 0.0f)
				{
					vel.X = Math.Max(vel.X - x_dec, 0.0f);
				}
				else if (vel.X < 0.0f)
				{
					vel.X = Math.Min(vel.X + x_dec, 0.0f);
				}
			}

			float x_vel_max = coll.on_ground ? x_ground_vel_max_base :
				x_air_vel_max_base;
			x_vel_max *= 1.0f + x_vel_max_inc * (combo - 1);
			float jump_vel = jump_vel_base * (1.0f + jump_vel_inc * (combo - 1));

			// The clamp runs after acceleration, so holding a direction never exceeds x_vel_max.
			vel.X = math_hlp_t.limit_f(vel.X, -x_vel_max, x_vel_max);

			if (coll.on_ground)
			{
				falling_jump_timer = 0.0f;
			}
			else
			{
				falling_jump_timer += game_t.frame_dt;
			}

			jump_time += game_t.frame_dt;

			// A jump is allowed on the ground or while the double jump is unused. Wall sticking
			// takes priority over both the single and the double jump.
			if (input_jump)
			{
				if (coll.on_ground || !double_jumped)
				{
					forced_falling = false;
					jump_effect_t jump_effect = jump_effect_t.num;

					if (!sticked_to_wall())
					{
						// Ground jump, or coyote jump up to 0.15 s after leaving the ground.
						// Setting the timer to 999 sends the next press into the double-jump
						// branch.
						if (coll.on_ground || (falling_jump_timer <= 0.15f))
						{
							vel.Y = -jump_vel;
							jump_time = 0.0f;

							jump_effect = jump_effect_t.single;

							jump_sfx.restart();

							falling_jump_timer = 999.0f;
						}
						else
						{
							// A double jump needs 0.2 s since the last single jump and launches at
							// 1.1 × jump_vel. After walking off a ledge, jump_time is already
							// large, so one is allowed at once.
							if (jump_time >= double_jump_delay)
							{
								vel.Y = -jump_vel * 1.1f;
								double_jumped = true;

								jump_effect = jump_effect_t.jdouble;

								double_jump_sfx.restart();
							}
						}
					}
					else
					{
						// Wall jumps only set the flag; the launch velocity is applied when the
						// animation reaches its helper frame.
						wall_jumping = true;

						jump_effect = jump_effect_t.wall;

						jump_sfx.restart();
					}

					if (jump_effect != jump_effect_t.num)
					{
						sprite_t jp_spr = jump_sprs[(int)jump_effect];

						jp_spr.set_sl_pos(pos);
						jp_spr.set_seq_by_idx(0);
						jp_spr.set_visible(true);

						// On a wall the particle is flipped when pos.X > 240, the same test that
						// picks the push-off direction.
						if (sticked_to_wall())
						{
							jp_spr.set_flip_h(pos.X > 240.0f);
						}
					}
				}
			}

			if (wall_jumping)
			{
				if (spr.is_helper_active((int)duke_helper_t.wall_jump_frame))
				{
					// Launches away from the wall at full horizontal cap: positive x, negated when
					// pos.X > 240. Clearing the timer ends the stick.
					vel.Y = -jump_vel;
					vel.X = x_vel_max;

					if (pos.X > 240.0f)
					{
						vel.X = -vel.X;
					}

					sticked_to_wall_timer = 0.0f;
					wall_jumping = false;
				}
			}

			bool running = false;

			// Landing restores the double jump and the one-per-air wall stick.
			if (coll.on_ground)
			{
				double_jumped = false;
				sticked_to_wall_once = false;
				sticked_to_wall_timer = 0.0f;

				if (Math.Abs(vel.X) > 0.01f)
				{
					running = true;
				}
			}

			if (running)
			{
				run_sfx.play();
			}
			else
			{
				run_sfx.stop();
			}

			bool move_free = false;
			// Down in the air slams to terminal speed. On a platform without the bottom flag, it
			// drops through: on_ground is cleared and move_free skips collision for this frame.
			if (input_down)
			{
				if (!coll.on_ground)
				{
					vel.Y = fall_vel_max;
					forced_falling = true;
				}
				else if ((coll.plat.flags & (ushort)plat_flag_t.bottom) == 0)
				{
					coll.on_ground = false;
					vel.Y = 0.0f;
					move_free = true;
				}
			}

			// Vertical speed before gravity, used below to detect the frame where rising turns
			// into falling.
			float old_vel_y = vel.Y;
			if (!coll.on_ground)
			{
				float y_gra;

				if (vel.Y < 0)
				{
					// Rising gravity from v² / (2h); at base jump_vel it is 10 × 10 / 2 / 100 =
					// 0.5. Falling always uses 0.5.
					y_gra = jump_vel * jump_vel / 2.0f / jump_height;
				}
				else
				{
					y_gra = 0.5f;
				}

				vel.Y = Math.Min(vel.Y + y_gra, fall_vel_max);
			}

			if (sticked_to_wall())
			{
				// When the timer runs out, Duke is pushed off at half the cap away from the wall.
				// vel.Y is zeroed on every stuck frame, so he does not slide.
				sticked_to_wall_timer -= game_t.frame_dt;
				if (sticked_to_wall_timer <= 0.0f)
				{
					vel.X = x_vel_max / 2.0f;
					if (pos.X > 240.0f)
					{
						vel.X = -vel.X;
					}
					sticked_to_wall_timer = 0.0f;
				}
				vel.Y = 0.0f;
			}

			bool prev_on_ground = coll.on_ground;

			if (move_free)
			{
				pos.X += vel.X;
				pos.Y += vel.Y;
			}
			else
			{
				// try_catch runs only on the frame vertical speed turns positive, that is, at the
				// top of a jump.
				if (!coll.on_ground && (old_vel_y <= 0.0f) && (vel.Y > 0.001f))
				{
					level_t.gi.try_catch(coll, coll_catch_height, ref pos, ref vel);
				}

				level_t.gi.move(coll, ref pos, ref vel);
			}

			// Outside the side limits, pos.X is clamped. An airborne hit with |vel.X| > 0.5 starts
			// the single allowed wall stick and restores the double jump. Speed into the wall is
			// then capped at 0.5.
			if ((pos.X < x_border) || (pos.X > 467.0f))
			{
				pos.X = math_hlp_t.limit_f(pos.X, x_border, 467.0f);
				if (!coll.on_ground && !sticked_to_wall_once
				 && !sticked_to_wall() && (Math.Abs(vel.X) > 0.5f))
				{
					sticked_to_wall_timer = stick_to_wall_time;
					sticked_to_wall_once = true;
					double_jumped = false;
					wall_jumping = false;
					wall_grab_sfx.restart();
				}
				if (vel.X > 0.0f)
				{
					vel.X = Math.Min(vel.X, 0.5f);
				}
				else if (vel.X < 0.0f)
				{
					vel.X = Math.Max(vel.X, -0.5f);
				}
			}

			// Landing with no direction held stops the slide at once.
			if (!prev_on_ground && coll.on_ground && !input_left && !input_right)
			{
				vel.X = 0.0f;
			}

			if (!prev_on_ground && coll.on_ground)
			{
				land_sfx.restart();

				// Combo update...

				if (((coll.plat.flags & (ushort)plat_flag_t.bottom) == 0)
					&& (coll.plat != prev_score_plat))
				{
					score += combo_cnt + 1;
					prev_score_plat = coll.plat;
				}

				int combo_update = 0;

				// Combo update: decrease
				if (((coll.plat.flags & (ushort)plat_flag_t.bottom) != 0) || coll.plat.touched)
				{
					combo_update = -1;
				}
				// Combo update: increase
				else if (!coll.plat.touched)
				{
					combo_update = 1;
				}

				// Combo update: decrease
				if (combo_update < 0)
				{
					// Breaking a chain longer than 1 pays (combo_cnt + 1) × combo; for example a
					// chain of 7 at combo 2 pays 16. The got-it-dropped-it trophy is earned when
					// the landing that breaks the chain comes straight after the one that reached
					// combo_max.
					if (combo_cnt > 1)
					{
						combo_lost.activate(combo_cnt);
						score += ((combo_cnt + 1) * combo);
					}
					if (combo > 1)
					{
						combo_lost_sfx.restart();
					}
					if (combo == combo_max && just_combo_up)
					{
						trophy_got_it_dropped_it = true;
					}
					just_combo_up = false;
					combo_plat_cnt = 0;
					combo_cnt = 0;
					combo = 1;
					combo_eff.set_level(combo, pos);
					// All platforms are unmarked, so the whole level can be scored again.
					level_t.gi.reset_all_touched();
					trophy_stone_cold_climbing = false;
				}
				// Combo update: increase
				else if (combo_update > 0)
				{
					// Every 10 fresh platforms raise combo by one up to combo_max. sfx_idx maps
					// combo 2..6 to laugh 0..4.
					combo_plat_cnt++;
					just_combo_up = false;
					if (combo_plat_cnt >= 10)
					{
						combo_plat_cnt = 0;
						if (combo < combo_max)
						{
							combo++;
							just_combo_up = true;
							combo_eff.set_level(combo, pos);

							// Increase combo also plays the respective sfx.
							int sfx_idx = combo - 2;
							combo_laugh_sfxs[sfx_idx].restart();
							reset_random_laugh_timer();
						}
					}
					combo_cnt++;
					highest_combo_cnt = Math.Max(highest_combo_cnt, combo_cnt);
					// Marks the platform so landing on it again breaks the chain until the next
					// reset.
					level_t.gi.set_touched(coll.plat);
					combo_num.set_pos_number(pos, combo_cnt);
				}
			}

			// Hits count only while double-jumped. Duke is knocked away from the monster at full
			// cap. Score is (combo_cnt + 1) × combo × hit count; for example chain 4, combo 2, hit
			// count 3 gives 30.
			if (double_jumped && monster_t.gi.check_hit(pos))
			{
				hit_sfx.restart();

				if(pos.X > monster_t.gi.get_pos().X)
				{
					vel.X = x_vel_max;
				}
				else
				{
					vel.X = -x_vel_max;
				}

				score += ((combo_cnt + 1) * combo * monster_t.gi.get_hit_cnt());

				hit_spr.set_sl_pos(monster_t.gi.get_pos().X, pos.Y);
				hit_spr.set_seq_by_idx(0);
				hit_spr.set_flip_h(pos.X < monster_t.gi.get_pos().X);
				hit_spr.set_visible(true);
			}

			// Monster dead: trophies are settled and progress is updated before the play state
			// turns to win.
			if (!monster_t.gi.is_alive())
			{
				if (monster_t.gi.almost_escaped())
				{
					trophy_oh_no_you_dont = true;
				}
				if (!level_t.gi.get_all_touched())
				{
					trophy_stone_cold_climbing = false;
				}
				gprogress_t.gi.update_progress();
				level_t.gi.set_play_state(play_state_t.win);
			}

			spr.set_sl_pos(pos);

			// Animation state machine keyed on the current sequence. Within a branch, later checks
			// overwrite earlier ones because each sets the sequence directly.
			if (spr.get_seq_id() == (int)duke_seq_t.idle)
			{
				if (spr.is_seq_finished())
				{
					// Counts finished idle loops; at zero idle_look plays, and anim_check_idle
					// picks a new count when idle returns.
					idle_rep -= 1;
					if (idle_rep == 0)
					{
						spr.set_seq_by_id((int)duke_seq_t.idle_look);
					}
				}
				anim_check_turning();
				if (spr.get_seq_id() != (int)duke_seq_t.turning)
				{
					anim_check_running();
				}
				anim_check_jumping_falling();
				if (input_look_up)
				{
					spr.set_seq_by_id((int)duke_seq_t.look_up);
				}
			}
			// Here, duke is looking up.
			else if (spr.get_seq_id() == (int)duke_seq_t.look_up)
			{
				if (!input_look_up)
				{
					anim_check_idle();
				}
				anim_check_turning();
				if (spr.get_seq_id() != (int)duke_seq_t.turning)
				{
					anim_check_running();
				}
				anim_check_jumping_falling();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.idle_look)
			{
				if (spr.is_seq_finished())
				{
					anim_check_idle();
				}
				anim_check_turning();
				if (spr.get_seq_id() != (int)duke_seq_t.turning)
				{
					anim_check_running();
				}
				anim_check_jumping_falling();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.running)
			{
				anim_check_idle();
				anim_check_turning();
				anim_check_jumping_falling();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.turning)
			{
				if (spr.is_seq_finished())
				{
					// The turn animation ends by flipping the sprite, and new_flip_h is synced to
					// it.
					spr.set_flip_h(!spr.get_flip_h());
					new_flip_h = spr.get_flip_h();
					anim_check_idle();
					anim_check_running();
				}
				anim_check_jumping_falling();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.jumping)
			{
				// Falling speed of 5 or more goes straight to falling; any non-negative speed
				// starts the falling_start transition.
				if (vel.Y >= 5.0f)
				{
					spr.set_seq_by_id((int)duke_seq_t.falling);
				}
				else if (vel.Y >= 0.0f)
				{
					spr.set_seq_by_id((int)duke_seq_t.falling_start);
				}
				anim_check_air_turning();
				anim_check_double_jump();
				anim_check_wall_stick();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.backflip)
			{
				if (coll.on_ground)
				{
					spr.set_seq_by_id((int)duke_seq_t.landing);
				}
				else if (spr.is_seq_finished() || forced_falling)
				{
					spr.set_seq_by_id((int)duke_seq_t.falling);
				}
				anim_check_double_jump();
				anim_check_wall_stick();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.twist_jumping)
			{
				if (coll.on_ground)
				{
					spr.set_seq_by_id((int)duke_seq_t.landing);
				}
				else if (spr.is_seq_finished() || forced_falling)
				{
					spr.set_seq_by_id((int)duke_seq_t.falling);
				}
				anim_check_wall_stick();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.somersault)
			{
				if (coll.on_ground)
				{
					spr.set_seq_by_id((int)duke_seq_t.landing);
				}
				else if (spr.is_seq_finished() || forced_falling)
				{
					spr.set_seq_by_id((int)duke_seq_t.falling);
				}
				anim_check_wall_stick();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.wall_stick)
			{
				// A pending wall jump overrides the stick; a timed-out stick becomes a fall.
				if (wall_jumping)
				{
					spr.set_seq_by_id((int)duke_seq_t.wall_jump);
				}
				else if (!sticked_to_wall())
				{
					spr.set_seq_by_id((int)duke_seq_t.falling);
				}
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.wall_jump)
			{
				if (spr.is_seq_finished())
				{
					// The wall-jump animation ends facing away from the wall and continues as a
					// normal jump.
					new_flip_h = !new_flip_h;
					spr.set_flip_h(new_flip_h);
					spr.set_seq_by_id((int)duke_seq_t.jumping);
				}
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.falling_start)
			{
				if (coll.on_ground)
				{
					spr.set_seq_by_id((int)duke_seq_t.landing);
				}
				else if (spr.is_seq_finished())
				{
					spr.set_seq_by_id((int)duke_seq_t.falling);
				}
				anim_check_air_turning();
				anim_check_double_jump();
				anim_check_wall_stick();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.falling)
			{
				if (coll.on_ground)
				{
					spr.set_seq_by_id((int)duke_seq_t.landing);
				}
				anim_check_air_turning();
				anim_check_double_jump();
				anim_check_wall_stick();
			}
			else if (spr.get_seq_id() == (int)duke_seq_t.landing)
			{
				// Landing applies the facing chosen by input during the landing.
				spr.set_flip_h(new_flip_h);
				if (spr.is_seq_finished())
				{
					anim_check_idle();
				}
				anim_check_running();
				anim_check_jumping_falling();
			}

			// At max combo a laugh plays when the timer runs out; the first random pick chooses
			// between the combo laughs and the extra laughs.
			if (combo == combo_max)
			{
				random_laugh_timer -= game_t.frame_dt;
				if (random_laugh_timer <= 0.0f)
				{
					reset_random_laugh_timer();
					int rnd = math_hlp_t.rand_range_i(0, 2);
					if (rnd == 0)
					{
						int sfx_idx = math_hlp_t.rand_range_i(0, 4);
						combo_laugh_sfxs[sfx_idx].restart();
					}
					else
					{
						int sfx_idx = math_hlp_t.rand_range_i(0, 3);
						random_laugh_sfxs[sfx_idx].restart();
					}
				}
			}
		}

		//---------------------------------------------------------
		//
		// Animation selection functions.
		//
		//---------------------------------------------------------
		void anim_check_idle()
		{
			// Idle only when standing with exactly zero horizontal speed; it also rerolls the idle
			// loop count.
			if (coll.on_ground && (vel.X == 0.0f))
			{
				spr.set_seq_by_id((int)duke_seq_t.idle);
				idle_rep = math_hlp_t.rand_range_i(idle_rep_min, idle_rep_max);
				spr.set_flip_h(new_flip_h);
			}
		}
		void anim_check_turning()
		{
			// Starts the turn animation when moving on the ground and the desired facing differs
			// from the sprite.
			if (coll.on_ground && (vel.X != 0.0f) && (spr.get_flip_h() != new_flip_h))
			{
				spr.set_seq_by_id((int)duke_seq_t.turning);
			}
		}
		/// <summary>
		/// In the air, a facing change is applied 0.05 s after it is requested. If the desired
		/// facing flips back within that time, the sprite still flips once the delay ends.
		/// </summary>
		void anim_check_air_turning()
		{
			if (coll.on_ground)
			{
				air_turn_delay = 0.0f;
			}
			else if (air_turn_delay <= 0.0f)
			{
				if (spr.get_flip_h() != new_flip_h)
				{
					air_turn_delay = 0.05f;
				}
			}
			else
			{
				air_turn_delay -= game_t.frame_dt;
				if (air_turn_delay <= 0.0f)
				{
					spr.set_flip_h(!spr.get_flip_h());
					new_flip_h = spr.get_flip_h();
				}
			}
		}
		void anim_check_running()
		{
			if (coll.on_ground && vel.X != 0.0f)
			{
				spr.set_seq_by_id((int)duke_seq_t.running);
				spr.set_flip_h(new_flip_h);
			}
		}
		/// <summary>
		/// Rising straight out of a turn plays the backflip; otherwise rising plays jumping and
		/// falling plays falling_start.
		/// </summary>
		void anim_check_jumping_falling()
		{
			if (!coll.on_ground)
			{
				if (vel.Y < 0.0f)
				{
					if (spr.get_seq_id() == (int)duke_seq_t.turning)
					{
						spr.set_seq_by_id((int)duke_seq_t.backflip);
					}
					else
					{
						spr.set_seq_by_id((int)duke_seq_t.jumping);
					}
				}
				else
				{
					spr.set_seq_by_id((int)duke_seq_t.falling_start);
				}
			}
		}
		/// <summary>
		/// The double-jump animation is twist_jumping, or somersault when the held direction points
		/// behind Duke.
		/// </summary>
		void anim_check_double_jump()
		{
			if (double_jumped && (vel.Y < 0.0f))
			{
				if (!back_input)
				{
					spr.set_seq_by_id((int)duke_seq_t.twist_jumping);
				}
				else
				{
					spr.set_seq_by_id((int)duke_seq_t.somersault);
				}
			}
		}
		/// <summary>
		/// While stuck, Duke faces based on which side of 240 he is on.
		/// </summary>
		void anim_check_wall_stick()
		{
			if (sticked_to_wall())
			{
				spr.set_seq_by_id((int)duke_seq_t.wall_stick);
				new_flip_h = (pos.X < 240.0f);
				spr.set_flip_h(new_flip_h);
			}
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		void update_warning()
		{
			// Only pulses while the monster is almost escaped. Otherwise the alpha stays where it
			// was.
			if (!monster_t.gi.almost_escaped())
			{
				return;
			}

			// The alpha bounces between 0 and 0.5 in 0.03 steps. An overshoot reverses the
			// direction and undoes the step; for example 0.48 goes to 0.51, then back to 0.48, and
			// then down.
			warning_alpha += 0.03f * warning_alpha_dir;

			if (warning_alpha < 0.0f || warning_alpha > 0.5f)
			{
				warning_alpha_dir = -warning_alpha_dir;
				warning_alpha += 0.03f * warning_alpha_dir;
			}

			warning_rect.set_alpha(warning_alpha);
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		void update_ograb()
		{
			// Frames since the win; the sequence runs entirely on this counter.
			finish_time++;

			// On the first win frame the sprite moves to the close layer.
			if (finish_time == 1)
			{
				spr.set_layer(renderer_t.layer_t.duke_close);
			}

			// Until frame 20 Duke falls back under half gravity (0.25 per frame) with side
			// clamping.
			if (finish_time < ograb_bback_time)
			{
				float grav = 0.5f;
				grav /= 2.0f;
				vel.Y = Math.Min(vel.Y + grav, fall_vel_max);
				pos += vel;
				if ((pos.X < x_border) || (pos.X > 467.0f))
				{
					pos.X = math_hlp_t.limit_f(pos.X, x_border, 467.0f);
				}
			}
			else if (finish_time < ograb_fly_time)
			{
				ograb_hold_pos = monster_t.gi.get_ograb_pos(pos);

				// On the first flight frame, the sprite is rotated toward the grab point. When
				// flipped, π is added so the flipped art still points at it.
				if (finish_time == ograb_bback_time)
				{
					spr.set_seq_by_id((int)duke_seq_t.ograb_fly);
					spr.set_flip_h(pos.X > monster_t.gi.get_pos().X);

					Vector2 dir = ograb_hold_pos - pos;
					float rot = (float)Math.Atan2(dir.Y, dir.X);
					if (spr.get_flip_h())
					{
						dir.X = -dir.X;
						rot += (float)Math.PI;
					}

					spr.set_rot(rot);
				}

				// Flies at up to 15 units per frame. Once within 15, finish_time jumps to 199, so
				// the next frame reaches ograb_fly_time and the hold starts.
				vel = ograb_hold_pos - pos;
				float vel_len = vel.Length();

				if (vel_len > ograb_forward_vel)
				{
					vel *= (ograb_forward_vel / vel_len);
				}
				else
				{
					finish_time = ograb_fly_time - 1;
				}
				pos += vel;
			}
			else
			{
				if (finish_time == ograb_fly_time)
				{
					spr.set_rot(0.0f);
					spr.set_seq_by_id((int)duke_seq_t.ograb_hold);
				}
				// At frame 250 the monster rises and the camera stops following; at frame 280 the
				// win movie starts. Meanwhile Duke stays pinned to the monster's grab point.
				if (finish_time == ograb_hold_time)
				{
					monster_t.gi.start_fly_up();
					camera_target = camera_target_t.none;
					swoosh_sfx.restart();
				}

				pos = monster_t.gi.get_ograb_pos(pos);
				if (finish_time == ograb_end_time)
				{
					movie_t.gi.set_place(movie_t.place_t.win);
					game_t.gi.set_next_state(game_state_t.movie);
				}
			}
			spr.set_sl_pos(pos);
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		void update_wing_spread()
		{
			finish_time++;

			wing_spread_spr.update();

			if (finish_time == 1)
			{
				spr.set_layer(renderer_t.layer_t.duke_close);
			}

			// Until frame 10 Duke falls back under half gravity; on frame 10 the normal sprite is
			// swapped for the wing-spread sprite and vertical speed stops.
			if (finish_time < wing_spread_bback_time)
			{
				float grav = 0.5f;
				grav /= 2.0f;
				vel.Y = Math.Min(vel.Y + grav, fall_vel_max);
				pos += vel;
				if ((pos.X < x_border) || (pos.X > 467.0f))
				{
					pos.X = math_hlp_t.limit_f(pos.X, x_border, 467.0f);
				}
			}
			else if (finish_time == wing_spread_bback_time)
			{
				camera_target = camera_target_t.none;
				spr.set_visible(false);
				wing_spread_spr.set_visible(true);
				vel.Y = 0.0f;
			}
			else if (finish_time == wing_spread_flap_time)
			{
				wing_flap_sfx.restart();
			}
			else if (finish_time == wing_spread_swoosh_time)
			{
				swoosh_sfx.restart();
			}
			else if (finish_time >= wing_spread_fly_time)
			{
				// From frame 140, upward speed grows by 50 per frame up to 500. At frame 200 the
				// win movie starts.
				vel.Y = Math.Max(vel.Y + wing_spread_y_acc, wing_spread_y_vel);
				pos.Y += vel.Y;
			}

			if (finish_time == wing_spread_end_time)
			{
				movie_t.gi.set_place(movie_t.place_t.win);
				game_t.gi.set_next_state(game_state_t.movie);
			}
			spr.set_sl_pos(pos);
			wing_spread_spr.set_sl_pos(pos);
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		public ko_type_t get_ko_type()
		{
			// combo 1..3 gives suplex, 4..5 gives wing, and combo_max gives eclipse.
			if (combo <= 3)
			{
				return ko_type_t.suplex;
			}
			else if (combo < combo_max)
			{
				return ko_type_t.wing;
			}
			else
			{
				return ko_type_t.eclipse;
			}
		}

		//---------------------------------------------------------
		//
		//---------------------------------------------------------
		public void get_trophies(ref bool otrophy_got_it_dropped_it,
			ref bool otrophy_stone_cold_climbing,
			ref bool otrophy_oh_no_you_dont)
		{
			// Flags are ORed into the caller's values, so a trophy already set by the caller is
			// never cleared here.
			otrophy_got_it_dropped_it |= trophy_got_it_dropped_it;
			otrophy_stone_cold_climbing |= trophy_stone_cold_climbing;
			otrophy_oh_no_you_dont |= trophy_oh_no_you_dont;
		}
	}
}
