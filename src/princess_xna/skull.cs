/*
 * Drives a crawling monster that rises each update and, when triggered, leaps sideways across the
 * play area to the opposite wall. The constructor starts it crawling, stationary, near the left
 * edge. update() runs once per frame. In crawl it converges vertical speed on a target and counts
 * down jump timers, and those timers call jump(). It plays the jump and then land animations,
 * moving only horizontally. A hit is accepted only while crawling, and it triggers a fast rise and
 * the hit animation. After start_fly_up(), a dead skull is pulled upward.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace princess_xna
{
	public class skull_t : monster_t
	{
		sprite_t spr=null;
		string[] skull_seq_names =
		{
			"crawl",
			"hit",
			"jump",
			"land",
		};
		enum skull_seq_t
		{
			crawl = 0,
			hit,
			jump,
			land,
		};
		string[] skull_helper_names =
		{
			"hit_sq",
			"grab_point",
		};
		enum skull_helper_t
		{
			hit_sq = 0,
			grab_point,
		};
		
		const float		skull_y_acc = 0.5f;
		/// <summary>
		/// Indexed by game_t.gi.get_level_idx(), so the level index must be 0 to 3.
		/// </summary>
		static float[]	skull_normal_vel_y =
		{
			-1.8f,
			-0.5f,
			-0.9f,
			-1.6f,
		};
		const float		skull_fast_vel_y = -20.0f;
		const float		skull_fast_move_time = 1.0f;
		
		const float		skull_close_jump_time_min = 1.0f;
		const float		skull_close_jump_time_max = 2.0f;
		const float		skull_random_jump_time_min = 2.0f;
		const float		skull_random_jump_time_max = 6.0f;
		
		/// <summary>
		/// close_jump_timer counts down only while the skull is near duke_t.gi, and
		/// random_jump_timer counts down only while it is far away vertically; both start at their
		/// minimums.
		/// </summary>
		float close_jump_timer;
		float random_jump_timer;
		/// <summary>
		/// The facing to take on landing, which is the opposite of the facing when the jump
		/// started.
		/// </summary>
		bool land_flip_h;
		
		public skull_t()
		{
			pos.X = 0.0f;
			pos.Y = -544.0f;
			spr = new sprite_t ("skull/skull.spr", renderer_t.layer_t.monster, true);
			spr.set_seq_ids (skull_seq_names);
			spr.set_helper_ids (skull_helper_names);
			spr.set_seq_by_id ((int)skull_seq_t.crawl);
			spr.set_sl_pos (pos);
			spr.set_flip_h (true);
			vel.X = 0.0f;
			vel.Y = 0.0f;
			fast_move_timer = 0.0f;
			
			close_jump_timer = skull_close_jump_time_min;
			random_jump_timer = skull_random_jump_time_min;
		}
		
		public override void dispose()
		{
			spr.dispose();
		}
		
		void jump()
		{
			random_jump_timer = math_hlp_t.rand_range_f (skull_random_jump_time_min, skull_random_jump_time_max);
			close_jump_timer = math_hlp_t.rand_range_f (skull_close_jump_time_min, skull_close_jump_time_max);
			spr.set_seq_by_id ((int)skull_seq_t.jump);
			// A jump always heads for the opposite wall from the current facing.
			land_flip_h = !spr.get_flip_h();			
		}
		
		public override void update()
		{
			spr.update();
			
			if (is_alive())
			{
				if (spr.get_seq_id () != (int)skull_seq_t.hit)
				{
					if (spr.get_seq_id () == (int)skull_seq_t.jump || spr.get_seq_id () == (int)skull_seq_t.land)
					{
						if (spr.get_seq_id () == (int)skull_seq_t.jump)
						{
							// Horizontal travel starts only after the jump animation has finished,
							// and it continues on every update until a wall is reached.
							if (spr.is_seq_finished ())
							{
								vel.X = 53.444443f;
								if (land_flip_h) vel.X = -vel.X;
								// Example: starting at x 0 with a step of +53.44, after four
								// updates x is 213.8. The next step would cross 240, so the skull
								// flips, gets an extra 160.3, and moves to 427.6. The update after
								// that passes 480, so x is clamped and the land animation starts.
								if (spr.get_flip_h() != land_flip_h)
								{
									if (pos.X < 240.0f && pos.X + vel.X >= 240.0f ||
									    pos.X > 240.0f && pos.X + vel.X <= 240.0f)
									{
										spr.set_flip_h (land_flip_h);
										pos.X += vel.X * 3.0f;
									}
								}
								pos.X += vel.X;
								if (pos.X < 0.0f || pos.X > 480.0f)
								{
									if (pos.X < 0.0f) pos.X = 0.0f;
									else pos.X = 480.0f;
									vel.X = 0;
									spr.set_seq_by_id ((int)skull_seq_t.land);
								}
							}
						}
						else if (spr.get_seq_id () == (int)skull_seq_t.land)
						{
							if (spr.is_seq_finished ())
							{
								spr.set_seq_by_id ((int)skull_seq_t.crawl);
							}
						}
					}
					else
					{
						
						// Crawl state: this branch is the only place where vertical motion and the
						// jump timers are updated.
						float target_vel_y;
						if (fast_move_timer > 0.0f)
						{
							fast_move_timer -= game_t.frame_dt;
							target_vel_y = skull_fast_vel_y;
						}
						else
						{
							target_vel_y = skull_normal_vel_y[game_t.gi.get_level_idx()] * calc_y_vel_mul ();
							
							// Within 400 vertically and 220 horizontally, the close timer runs. A
							// skull that is vertically near but horizontally far runs neither
							// timer.
							float dy = Math.Abs (duke_t.gi.get_pos().Y - pos.Y);
							if (dy < 400.0f)
							{
								float dx = Math.Abs (duke_t.gi.get_pos().X - pos.X);
								if (dx < 220.0f)
								{
									close_jump_timer -= game_t.frame_dt;
									if (close_jump_timer < 0.0f) jump();
								}
							}
							else
							{
								random_jump_timer -= game_t.frame_dt;
								if (random_jump_timer < 0.0f) jump();
							}
						}
						// Only Y moves while crawling; vel.X stays 0 from the constructor or from
						// a hit.
						vel.Y = math_hlp_t.converge (vel.Y, target_vel_y, skull_y_acc);					
						pos.Y += vel.Y;
					}
				}
			}
			else if (fly_up)
			{
				// A dead skull moves only after start_fly_up; otherwise it stays where it died.
				vel.Y = math_hlp_t.converge (vel.Y, -1000.0f, 5.0f);
				pos += vel;
			}

			if (spr.get_seq_id () == (int)skull_seq_t.hit)
			{
				if (spr.is_seq_finished ())
				{
					spr.set_seq_by_id ((int)skull_seq_t.crawl);
					vel.X = 0.0f;
				}
			}
			
			spr.set_sl_pos (pos);
		}
		
		//---------------------------------------------------------------------
		
		public override bool check_hit(Vector2 ppos)
		{
			// Hits are ignored during the fast rise and during the jump, land and hit animations.
			if (fast_move_timer > 0.0f || spr.get_seq_id () != (int)skull_seq_t.crawl) return false;
			
			bool hit = check_hit_sq (ppos, spr, (int)skull_helper_t.hit_sq);
			if (hit)
			{
				do_hit();
				fast_move_timer = skull_fast_move_time;
				spr.set_seq_by_id ((int)skull_seq_t.hit);
			}
			return hit;
		}
		
		public override Vector2 get_ograb_pos(Vector2 ppos)
		{
			return spr.get_sl_helper_pos ((int)skull_helper_t.grab_point);
		}
		
		public override void start_fly_up()
		{
			// Only the flag is set, and the current animation keeps playing.
			fly_up = true;
		}
	};
}
