/*
 * Draws the escalating combo effect around the player: a stream of tinted flame particles, a burst
 * of soot particles, one-shot floor, blast, face and dissipate sprites, and a pair of spiral
 * sprites on the behind and in-front layers. set_level is called when the combo level changes and
 * decides which pieces restart, while update must run every frame with the player position to
 * advance them. Level 1 switches the effect off and plays the dissipate sprite if a higher level
 * was active; higher levels pick a row of dark_flame_params. Flames keep updating with the last
 * chosen row after switching off, so they fade out instead of vanishing.
 */
using Microsoft.Xna.Framework;
using System;

namespace princess_xna
{
	public class combo_eff_t
	{
		/// <summary>
		/// Slots of play_once_sprs; num sizes the array and the update loop, so new sprites must go
		/// before it.
		/// </summary>
		private enum combo_spr_t
		{
			floor,
			small_pblast,
			large_pblast,
			fiery_face,
			dissipate,
			num
		};

		private const int flame_particle_num = 100;
		private const int soot_particle_num = 100;

		private const float soot_x_offs_min = 0f;
		private const float soot_x_offs_max = 30f;
		private const float soot_y_offs_max = 5f;
		private const float soot_y_up_start = 20f;
		private const float soot_y_up_step = 0.5f;
		private const float soot_x_vel_min = 0f;
		private const float soot_x_vel_max = 4f;
		private const float soot_y_vel_min = 1f;
		private const float soot_y_vel_max = 4f;
		/// <summary>
		/// Added to vel.Y on each update call, so a particle launched at -4 stops rising after 100
		/// calls.
		/// </summary>
		private const float soot_gravity = 0.04f;
		private const float soot_alpha_start = 0.1f;
		private const float soot_alpha_up_step = 0.05f;
		private const float soot_alpha_down_step = 0.02f;
		private const float soot_scale_start = 0.2f;
		private const float soot_scale_step = 0.001f;

		/// <summary>
		/// True while new flames may be spawned; cleared at level 1, after which running flames
		/// still finish fading.
		/// </summary>
		private bool active;
		/// <summary>
		/// Level from the previous set_level call, read only to decide whether level 1 should play
		/// the dissipate sprite.
		/// </summary>
		private int last_level;
		/// <summary>
		/// Row shared by every flame; null until the first level above 1, and not cleared at level
		/// 1.
		/// </summary>
		private dark_flame_param_t cur_flame_params;

		/// <summary>
		/// True while any soot particle still has alpha above zero, so update can skip the soot
		/// loop once all have faded.
		/// </summary>
		private bool soot_active;
		private sprite_t spiral_spr_0, spiral_spr_1;

		/// <summary>
		/// Indexed directly by combo level and read only for levels above 1; a level must not
		/// exceed 6, the last row. Each row's values follow the dark_flame_param_t constructor's
		/// argument order.
		/// </summary>
		private dark_flame_param_t[] dark_flame_params = new dark_flame_param_t[] { null,
			new dark_flame_param_t(0.4f, 1f, 80f, 10f, 10f, 70f, 0.5f, 2f, 1f, .5f, 0f, 0f, 0f, 0.7f, 0.1f, 0.1f, 0.8f, 0.8f, 0.8f, 0.5f ),
			new dark_flame_param_t ( 0.4f, 1.2f, 30f, 10f, 10f, 80f, 0.5f, 2f, 0.5f, 2f, 0.3f, 0f, 0.9f, 0.15f, 0f, 0.45f, 0.4f, 0.1f, 0.9f, 0.3f ), 
			new dark_flame_param_t ( 0.6f, 1.2f, 35f, 10f, 10f, 85f, 0.6f, 2.1f, 0.6f, 2.1f, 0.5f, 0f, 0.7f, 0.25f, 0f, 0.35f, 0.6f, 0.10f, 0.8f, 0.3f ), 
			new dark_flame_param_t ( 0.8f, 1.2f, 40f, 10f, 10f, 90f, 0.7f, 2.2f, 0.7f, 2.2f, 0.7f, 0f, 0.5f, 0.35f, 0f, 0.25f, 0.8f, 0.10f, 0.6f, 0.3f ), 
			new dark_flame_param_t ( 0.9f, 1.2f, 42f, 10f, 10f, 92f, 0.8f, 2.3f, 0.8f, 2.3f, 0.9f, 0f, 0.3f, 0.45f, 0f, 0.15f, 0.9f, 0.10f, 0.4f, 0.3f ), 
			new dark_flame_param_t ( 1.0f, 1.2f, 45f, 10f, 10f, 95f, 0.9f, 2.4f, 0.9f, 2.4f, 0.99f, 0f, 0.2f, 0.55f, 0f, 0.05f, 0.99f, 0.10f, 0.2f, 0.3f )
		};

		private flame_particle_t[] flame_particles = new flame_particle_t[flame_particle_num];
		private soot_particle_t[] soot_particles = new soot_particle_t[soot_particle_num];

		private sprite_t[] play_once_sprs = new sprite_t[(int)combo_spr_t.num];

		/// <summary>
		/// Builds every particle and sprite up front and hides them, so set_level and update only
		/// start, move and toggle them.
		/// </summary>
		public combo_eff_t()
		{
			// Starting at 1 means a first set_level(1) finds nothing to dissipate.
			last_level = 1;
			active = false;
			soot_active = false;
			cur_flame_params = null;

			for ( int i = 0; i < flame_particle_num; i++)
				flame_particles[i] = new flame_particle_t();

			for ( int i = 0; i < soot_particle_num; i++)
				soot_particles[i] = new soot_particle_t();

			play_once_sprs[(int)combo_spr_t.floor] = new sprite_t("particle/combo_floor.spr", renderer_t.layer_t.duke_particle_behind);
			play_once_sprs[(int)combo_spr_t.floor].set_visible(false);
			play_once_sprs[(int)combo_spr_t.small_pblast] = new sprite_t("particle/powerblast_small.spr", renderer_t.layer_t.duke_particle_behind);
			play_once_sprs[(int)combo_spr_t.small_pblast].set_visible(false);
			play_once_sprs[(int)combo_spr_t.large_pblast] = new sprite_t("particle/powerblast_large.spr", renderer_t.layer_t.duke_particle_behind);
			play_once_sprs[(int)combo_spr_t.large_pblast].set_visible(false);
			play_once_sprs[(int)combo_spr_t.fiery_face] = new sprite_t("particle/fiery_face.spr", renderer_t.layer_t.duke_particle_behind);
			play_once_sprs[(int)combo_spr_t.fiery_face].set_visible(false);
			play_once_sprs[(int)combo_spr_t.dissipate] = new sprite_t("particle/dissipate.spr", renderer_t.layer_t.duke_particle_behind);
			play_once_sprs[(int)combo_spr_t.dissipate].set_visible(false);

			// Same sprite file twice: sequence 0 is drawn behind the player and sequence 1 in
			// front.
			spiral_spr_0 = new sprite_t("particle/spiral.spr", renderer_t.layer_t.duke_particle_behind);
			spiral_spr_0.set_seq_by_idx(0);
			spiral_spr_0.set_visible(false);
			spiral_spr_1 = new sprite_t("particle/spiral.spr", renderer_t.layer_t.duke_particle_infront);
			spiral_spr_1.set_seq_by_idx(1);
			spiral_spr_1.set_visible(false);
		}

		public void dispose()
		{
			foreach (flame_particle_t fp in flame_particles)
				fp.dispose();
			foreach (soot_particle_t sp in soot_particles)
				sp.dispose();
			foreach (sprite_t spr in play_once_sprs)
				spr.dispose();

			spiral_spr_0.dispose();
			spiral_spr_1.dispose();
		}

		/// <summary>
		/// Every call with a level above 1 restarts flames, soot and the floor sprite, even if the
		/// level did not change.
		/// </summary>
		public void set_level(int level, Vector2 ppos)
		{
			if (level == 1)
			{
				active = false;
				spiral_spr_0.set_visible(false);
				spiral_spr_1.set_visible(false);
				play_once_sprs[(int)combo_spr_t.floor].set_visible(false);
				play_once_sprs[(int)combo_spr_t.small_pblast].set_visible(false);
				play_once_sprs[(int)combo_spr_t.large_pblast].set_visible(false);
				play_once_sprs[(int)combo_spr_t.fiery_face].set_visible(false);

				// Dissipate plays only on a drop from an active level, restarting from its first
				// frame.
				if (last_level != 1)
				{
					play_once_sprs[(int)combo_spr_t.dissipate].set_visible(true);
					play_once_sprs[(int)combo_spr_t.dissipate].set_seq_by_idx(0);
				}

				last_level = 1;

				return;
			}

			last_level = level;
			active = true;

			cur_flame_params = dark_flame_params[level];
			// Stopping every flame lets the new row take over at once; update then refills the
			// stream one particle per frame.
			foreach (flame_particle_t fp in flame_particles)
				fp.reset();

			soot_active = true;
			for (int i = 0; i < soot_particle_num; i++)
			{
				// Even i gets xi 0 and is mirrored left, odd i goes right; yi = i/2 runs 0 to 49,
				// so with yn 50 the pair at i = 98 and 99 spreads up to 0.98 of the full x offset
				// and starts 24.5 units further up than the first pair.
				soot_particles[i].start(i & 1, i / 2, 50, ppos);
				// Applies the first motion step and sets position, alpha and scale right away.
				soot_particles[i].update();
			}

			play_once_sprs[(int)combo_spr_t.floor].set_visible(true);
			play_once_sprs[(int)combo_spr_t.floor].set_seq_by_idx(0);
			play_once_sprs[(int)combo_spr_t.floor].set_scale(dark_flame_params[level].floor_spr_scale, dark_flame_params[level].floor_spr_scale);
			// Placed once here; update moves the other one-shot sprites after the player but
			// leaves this one.
			play_once_sprs[(int)combo_spr_t.floor].set_sl_pos(ppos);
			// Both spirals share one visibility test, which is why update checks only
			// spiral_spr_0.
			spiral_spr_0.set_visible(level >= (int)duke_t.combo_max - 1);
			spiral_spr_1.set_visible(level >= (int)duke_t.combo_max - 1);

			// Only levels 4, 5 and 6 add a burst sprite, each starting from its first frame.
			if (level == 4)
			{
				play_once_sprs[(int)combo_spr_t.small_pblast].set_visible(true);
				play_once_sprs[(int)combo_spr_t.small_pblast].set_seq_by_idx(0);

			}
			else if (level == 5)
			{
				play_once_sprs[(int)combo_spr_t.large_pblast].set_visible(true);
				play_once_sprs[(int)combo_spr_t.large_pblast].set_seq_by_idx(0);
			}
			else if (level == 6)
			{
				play_once_sprs[(int)combo_spr_t.fiery_face].set_visible(true);
				play_once_sprs[(int)combo_spr_t.fiery_face].set_seq_by_idx(0);
			}
		}

		public void update(Vector2 ppos)
		{
			combo_spr_t i = 0;
			for (; i < combo_spr_t.num; i++)
			{
				sprite_t spr = play_once_sprs[(int)i];
				if (spr.is_visible() == false)
					continue;

				spr.update();

				if (i != combo_spr_t.floor)
					spr.set_sl_pos(ppos);

				// One-shot sprites hide themselves when their sequence ends, which makes later
				// frames skip them.
				if (spr.is_seq_finished())
					spr.set_visible(false);
			}

			if (spiral_spr_0.is_visible())
			{
				spiral_spr_0.update();
				spiral_spr_1.update();
				spiral_spr_0.set_sl_pos(ppos);
				spiral_spr_1.set_sl_pos(ppos);
			}

			if (soot_active)
			{
				// Cleared and then ORed with each particle's result, so it stays true while at
				// least one soot particle has alpha left.
				soot_active = false;
				for (int j = 0; j < soot_particle_num; j++)
					soot_active |= soot_particles[j].update();
			}

			if (cur_flame_params == null) // NOTE: Not a missing ! :)
				return;

			// ca allows at most one new flame per frame. With alpha_fade_speed 1.2 a flame lives
			// 1/1.2 s, 50 frames, so about 50 of the 100 particles are in use at once.
			bool ca = active;

			foreach (flame_particle_t fp in flame_particles)
			{
				if (ca && fp.is_active() == false)
				{
					fp.start(cur_flame_params, ppos);
					ca = false;
				}

				// Idle particles return at once; running ones keep using cur_flame_params, so they
				// fade out after active is cleared.
				fp.update(cur_flame_params);
			}
		}

		/// <summary>
		/// Tuning row for one combo level: floor_spr_scale sizes the floor sprite and the rest
		/// drive flame_particle_t, with rates per second of flame age.
		/// </summary>
		private class dark_flame_param_t
		{
			public float floor_spr_scale;

			public float alpha_fade_speed;
			public float full_x_width;
			public float part_x_width;
			public float x_speed;
			public float y_speed;
			public float scale_x_start;
			public float scale_x_end;
			public float scale_y_start;
			public float scale_y_end;
			public float red_start;
			public float green_start;
			public float blue_start;
			public float red_middle;
			public float green_middle;
			public float blue_middle;
			public float red_end;
			public float green_end;
			public float blue_end;
			public float color_ch_time;

			/// <summary>
			/// Arguments are taken in the order the fields are declared.
			/// </summary>
			public dark_flame_param_t(float fss, float afs, float fxw, float pxw, float xs, float ys,
				float sxs, float sxe, float sys, float sye, float rs, float gs, float bs,
				float rm, float gm, float bm, float re, float ge, float be, float cct)
			{
				floor_spr_scale = fss;

				alpha_fade_speed = afs;
				full_x_width = fxw;
				part_x_width = pxw;
				x_speed = xs;
				y_speed = ys;
				scale_x_start = sxs;
				scale_x_end = sxe;
				scale_y_start = sys;
				scale_y_end = sye;
				red_start = rs;
				green_start = gs;
				blue_start = bs;
				red_middle = rm;
				green_middle = gm;
				blue_middle = bm;
				red_end = re;
				green_end = ge;
				blue_end = be;
				color_ch_time = cct;
			}
		}

		/// <summary>
		/// One flame: spawned near the player, it rises, sways on a sine wave whose width grows
		/// with age, shifts through three colours and fades out.
		/// </summary>
		private class flame_particle_t
		{
			private bool active;
			private sprite_t spr;
			/// <summary>
			/// Age in seconds, advanced by game_t.frame_dt each update.
			/// </summary>
			private float t;
			/// <summary>
			/// Horizontal drift per second of age, chosen within plus or minus half of
			/// full_x_width.
			/// </summary>
			private float x_fact;
			private float sin_offset;
			private Vector2 pos;

			public flame_particle_t()
			{
				spr = new sprite_t("particle/combo_flame.spr", renderer_t.layer_t.duke_particle_behind);
				spr.set_visible(false);
			}

			public void dispose()
			{
				spr.dispose();
			}

			public void reset()
			{
				active = false;
				spr.set_visible(false);
			}

			public bool is_active()
			{
				return active;
			}

			/// <summary>
			/// Spawns within 8 units of ppos in X and between -20 and +1 in Y; the position is
			/// captured once, so the flame does not follow the player.
			/// </summary>
			public void start(dark_flame_param_t dfparams, Vector2 ppos)
			{
				active = true;
				t = 0f;

				pos.X = ppos.X + math_hlp_t.rand_range_f(-8f, 8f);
				pos.Y = ppos.Y + math_hlp_t.rand_range_f(-20f, 1f);
				sin_offset = math_hlp_t.rand_range_f(0f, 6.28f); // NOTE: Two pie radians from 0 - 360 degrees == 0 - 2 * PI.
				x_fact = math_hlp_t.rand_range_f(-dfparams.full_x_width / 2, dfparams.full_x_width / 2);
			}

			public void update(dark_flame_param_t dfparams)
			{
				if (active == false)
					return;

				t += game_t.frame_dt;
				// With alpha_fade_speed 1 alpha reaches 0 at t = 1 s, 60 frames, when the particle
				// hides and goes idle.
				float alpha = 1f - t * dfparams.alpha_fade_speed;
				if (alpha <= 0f)
				{
					spr.set_visible(false);
					active = false;
					return;
				}

				float red;
				float green;
				float blue;

				// Colour runs start to middle over color_ch_time, then middle to end over a second
				// span of the same length measured by ts_1; with color_ch_time 0.3 the end colour
				// is reached at 0.6 s.
				if (t <= dfparams.color_ch_time)
				{
					red = math_hlp_t.linear_limit(0f, dfparams.color_ch_time, t, dfparams.red_start, dfparams.red_middle);
					green = math_hlp_t.linear_limit(0f, dfparams.color_ch_time, t, dfparams.green_start, dfparams.green_middle);
					blue = math_hlp_t.linear_limit(0f, dfparams.color_ch_time, t, dfparams.blue_start, dfparams.blue_middle);
				}
				else
				{
					float ts_1 = t - dfparams.color_ch_time;
					red = math_hlp_t.linear_limit(0f, dfparams.color_ch_time, ts_1, dfparams.red_middle, dfparams.red_end);
					green = math_hlp_t.linear_limit(0f, dfparams.color_ch_time, ts_1, dfparams.green_middle, dfparams.green_end);
					blue = math_hlp_t.linear_limit(0f, dfparams.color_ch_time, ts_1, dfparams.blue_middle, dfparams.blue_end);
				}

				spr.set_rgba(red, green, blue, alpha);

				// Phase advances x_speed/100 turns per second from a random start; x_speed 10
				// gives about 0.63 rad per second.
				float xr = sin_offset + t * 6.28f * dfparams.x_speed / 100f;
				// Drift x_fact*t plus a sine sway whose amplitude part_x_width*t grows with age; y
				// moves y_speed units per second.
				float x = pos.X + x_fact * t + (float)Math.Sin(xr) * dfparams.part_x_width * t;
				float y = pos.Y - t * dfparams.y_speed;

				spr.set_sl_pos(x, y);

				// Scale blends from start to end over the first second of age.
				float s_x = math_hlp_t.linear_limit(0f, 1f, t, dfparams.scale_x_start, dfparams.scale_x_end);
				float s_y = math_hlp_t.linear_limit(0f, 1f, t, dfparams.scale_y_start, dfparams.scale_y_end);

				spr.set_scale(s_x, s_y);
			}
		}

		/// <summary>
		/// One soot particle, stepped per update call rather than per second: velocity gains
		/// soot_gravity each call, alpha rises then falls, scale grows slightly.
		/// </summary>
		private class soot_particle_t
		{
			private sprite_t spr;
			private Vector2 pos, vel;
			private float alpha, alpha_step;
			private float scale, scale_step;

			public soot_particle_t()
			{
				spr = new sprite_t("particle/combo_soot.spr", renderer_t.layer_t.duke_particle_behind);
				spr.set_visible(false);
			}

			public void dispose()
			{
				spr.dispose();
			}

			/// <summary>
			/// xi 0 mirrors offset and x velocity to the left; yi/yn scales the random x offset,
			/// and yi also moves the start up 0.5 units per step.
			/// </summary>
			public void start(int xi, int yi, int yn, Vector2 ppos)
			{
				float tsp = (float)yi / (float)yn;
				float px = math_hlp_t.rand_range_f(soot_x_offs_min, soot_x_offs_max) * tsp;
				float py = math_hlp_t.rand_range_f(0f, soot_y_offs_max);
				vel.X = math_hlp_t.rand_range_f(soot_x_vel_min, soot_x_vel_max);
				// Negative, opposite to soot_gravity, so the particle first moves against gravity
				// before being pulled back.
				vel.Y = -math_hlp_t.rand_range_f(soot_y_vel_min, soot_y_vel_max);

				if (xi == 0)
				{
					px = -px;
					vel.X = -vel.X;
				}

				pos.X = ppos.X + px;
				pos.Y = ppos.Y - soot_y_up_start - yi * soot_y_up_step + py;

				alpha = soot_alpha_start;
				alpha_step = soot_alpha_up_step;
				scale = soot_scale_start;
				scale_step = soot_scale_step;
			}

			public bool update()
			{
				vel.Y += soot_gravity;
				pos += vel;
				spr.set_sl_pos(pos);
				// From 0.1, alpha passes 1 on the 19th call, is clamped, then falls 0.02 per call
				// for about 50 more, so a particle lasts roughly 69 updates; Max keeps it from
				// going negative.
				alpha = Math.Max(alpha + alpha_step, 0f);

				if (alpha > 1f)
				{
					alpha = 1f;
					alpha_step = -soot_alpha_down_step;
				}

				scale += scale_step;
				spr.set_alpha(alpha);
				spr.set_scale(scale, scale);

				// False once fully faded, which lets update clear soot_active.
				return alpha > 0f;
			}
		}
	};
}
