/*
 * Drives a floating monster that drifts across the screen, rises each update, and periodically
 * fades out and back in. The constructor sets the start position, sprite and first fade wait.
 * update() runs once per frame: it advances the fade timers, steers horizontally, converges
 * vertical speed on a target, and moves the sprite to pos. check_hit() starts a short fast rise
 * and the hit animation, and update() returns to the move animation when that animation ends.
 * After start_fly_up(), update() pulls the ghost sharply upward.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace princess_xna
{
	public class ghost_t : monster_t
	{
		sprite_t spr=null;
		/// <summary>
		/// Listed in the same order as ghost_seq_t, so set_seq_ids pairs each name with the
		/// matching enum value; reordering one without the other swaps animations.
		/// </summary>
		string[] ghost_seq_names =
		{
			"move",
			"hit",
			"fly_up",
		};
		enum ghost_seq_t
		{
			move = 0,
			hit,
			fly_up,
		};
		/// <summary>
		/// Order must match ghost_helper_t, whose values are passed as helper ids to check_hit_sq
		/// and get_sl_helper_pos.
		/// </summary>
		string[] ghost_helper_names =
		{
			"hit_sq",
			"grab_point",
		};
		enum ghost_helper_t
		{
			hit_sq = 0,
			grab_point,
		};
		
		const float		ghost_x_acc = 0.01f;
		const float		ghost_x_vel = 1.0f;
		
		const float		ghost_y_acc = 0.5f;
		/// <summary>
		/// Indexed by game_t.gi.get_level_idx(), so the level index must be 0 to 3; each value is
		/// added to pos once per update, after scaling and convergence.
		/// </summary>
		static float[]	ghost_normal_y_vel =
		{
			-1.6f,
			-0.3f,
			-1.4f,
			-2.1f,
		};
		const float		ghost_fast_y_vel = -20.0f;
		const float		ghost_fast_move_time = 0.5f;
		const float		ghost_hit_x_vel = 2.0f;
		
		/// <summary>
		/// Fade state: alpha_wait_time counts down the fully visible phase, alpha_time counts down
		/// the faded phase, alpha_fade is the applied alpha, and alpha_fade_step is added to it on
		/// every update.
		/// </summary>
		float alpha_wait_time = 0.0f;
		float alpha_time = 0.0f;
		float alpha_fade = 1.0f;
		float alpha_fade_step = 0.0f;
		
		const float ghost_alpha_wait_min = 3.0f;
		const float ghost_alpha_wait_max = 5.0f;
		const float ghost_alpha_time_min = 2.0f;
		const float ghost_alpha_time_max = 4.0f;
		const float ghost_alpha_fade_time = 1.0f;
		const float ghost_alpha_lowest = 0.25f;
		
		public ghost_t()
		{
			pos.X = 200.0f;
			pos.Y = -544.0f;
			spr = new sprite_t ("ghost/ghost.spr", renderer_t.layer_t.monster, true);
			spr.set_seq_ids (ghost_seq_names);
			spr.set_helper_ids (ghost_helper_names);
			spr.set_seq_by_id ((int)ghost_seq_t.move);
			spr.set_sl_pos (pos);
			vel.X = -ghost_x_vel;
			vel.Y = 0.0f;
			
			fast_move_timer = 0.0f;
			alpha_wait_time = math_hlp_t.rand_range_f (ghost_alpha_wait_min, ghost_alpha_wait_max);
			alpha_time = 0.0f;
			alpha_fade = 1.0f;
			alpha_fade_step = 0.0f;
		}
		
		public override void dispose()
		{
			spr.dispose();
		}
		
		public override void update()
		{
			spr.update();
			
			if (is_alive())
			{
				// show implies no_fade because 1000 is less than 1200, so near the top of the
				// level fading never starts and the ghost is kept visible.
				bool no_fade = pos.Y < -level_t.gi.get_height () + 1200;
				bool show = pos.Y < -level_t.gi.get_height () + 1000;
				
				// The step is plus or minus frame_dt divided by a fade time of 1.0, so going from
				// 1.0 down to the 0.25 floor takes 0.75 s, and going back up takes the same.
				alpha_fade = math_hlp_t.limit_f (alpha_fade + alpha_fade_step, ghost_alpha_lowest, 1.0f);
				
				if (!no_fade)
				{
					if (alpha_wait_time > 0.0f)
					{
						alpha_wait_time -= game_t.frame_dt;
						// The wait runs out: pick how long to stay faded and start fading out.
						if (alpha_wait_time <= 0.0f)
						{
							alpha_time = math_hlp_t.rand_range_f (ghost_alpha_time_min, ghost_alpha_time_max);
							alpha_fade_step = -game_t.frame_dt / ghost_alpha_fade_time;
						}
					}
				}
				
				// While show holds, alpha_time stays at or below zero, so each update re-arms the
				// wait and keeps the step positive, holding the ghost opaque.
				if (show || alpha_wait_time <= 0.0f)
				{
					// fade in
					alpha_time -= game_t.frame_dt;
					if (alpha_time <= 0.0f)
					{
						alpha_wait_time = math_hlp_t.rand_range_f (ghost_alpha_wait_min, ghost_alpha_wait_max);
						alpha_fade_step = game_t.frame_dt / ghost_alpha_fade_time;
					}
				}
				
				spr.set_alpha (alpha_fade);
				
				if (spr.get_seq_id () != (int)ghost_seq_t.hit)
				{
					// Between x 120 and 360 the speed is left as is; outside that band it turns
					// back toward the middle by 0.01 per update, capped at ±1.
					if (pos.X < 120.0f)
					{
						vel.X = Math.Min (vel.X + ghost_x_acc, ghost_x_vel);
					}
					else if (pos.X > 360.0f)
					{
						vel.X = Math.Max (vel.X - ghost_x_acc, -ghost_x_vel);
					}
					spr.set_flip_h (vel.X < 0.0f);
				}

				float target_vel_y;
				if (fast_move_timer > 0.0f)
				{
					fast_move_timer -= game_t.frame_dt;
					target_vel_y = ghost_fast_y_vel;
				}
				else
				{
					// Without a recent hit, the rise speed depends on the level and is scaled by
					// calc_y_vel_mul.
					target_vel_y = ghost_normal_y_vel[game_t.gi.get_level_idx ()] * calc_y_vel_mul ();
				}
				// Moves vel.Y toward the target by at most 0.5 per update, so a switch from -20
				// back to about -1.6 eases over roughly 37 updates.
				vel.Y = math_hlp_t.converge (vel.Y, target_vel_y, ghost_y_acc);
				pos += vel;
			}
			else if (spr.get_seq_id () != (int)ghost_seq_t.fly_up)
			{
				// A dead ghost that is not flying up drifts, keeping 90% of its speed on each
				// update.
				vel *= 0.9f;
				pos += vel;
			}
			else
			{
				vel.Y = math_hlp_t.converge (vel.Y, -1000.0f, 5.0f);
				pos += vel;
			}
			
			if (spr.get_seq_id () == (int)ghost_seq_t.hit)
			{
				if (spr.is_seq_finished ())
				{
					spr.set_seq_by_id ((int)ghost_seq_t.move);
					// check_hit sets a speed of 2, which is above the normal cap of 1; clamping
					// here stops the wander logic from keeping that speed.
					vel.X = math_hlp_t.limit_f (vel.X, -ghost_x_vel, ghost_x_vel);
				}
			}
			
			spr.set_sl_pos (pos);
		}
		
		//---------------------------------------------------------------------
		
		public override bool check_hit(Vector2 ppos)
		{
			// The exact comparison works because limit_f caps alpha at 1.0, so any partly faded
			// ghost cannot be hit.
			if (fast_move_timer > 0.0f || alpha_fade != 1.0f)
				return false;

			bool hit = check_hit_sq (ppos, spr, (int)ghost_helper_t.hit_sq);
			if (hit)
			{
				do_hit();
				fast_move_timer = ghost_fast_move_time;
				spr.set_seq_by_id ((int)ghost_seq_t.hit);
				// The push is away from the hitter: a hitter on the left gives vel.X of +2.
				bool pleft = ppos.X < pos.X;
				spr.set_flip_h(pleft);
				vel.X = ghost_hit_x_vel;
				if (!pleft) vel.X = -vel.X;
			}
			return hit;
		}
		
		public override Vector2 get_ograb_pos(Vector2 ppos)
		{
			// ppos is not used; the grab point comes only from the sprite helper.
			return spr.get_sl_helper_pos ((int)ghost_helper_t.grab_point);
		}
		
		public override void start_fly_up()
		{
			fly_up = true;
			spr.set_seq_by_id ((int)ghost_seq_t.fly_up);
		}
		
		//---------------------------------------------------------------------
	};
}
