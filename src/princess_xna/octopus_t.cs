/*
 * Octopus enemy that rises up the level with a level-dependent speed. While alive it eases its
 * vertical velocity toward a target; for one second after each hit it dashes upward at high speed
 * and cannot be hit again. When dead it either drifts to a halt or, once start_fly_up runs,
 * accelerates sharply upward. Its animation and its hit and grab areas come from the sprite's
 * named sequences and helpers.
 */
namespace princess_xna {
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;


	public class octopus_t : monster_t {
		/// <summary>
		/// Enum values index the matching name arrays below, so the order of both must agree.
		/// </summary>
		private enum octopus_helper_t {
			hit_sq = 0,
			grab_point
		}

		private string[] octopus_helper_names = {
			"hit_sq",
			"grab_point"
		};

		private enum octopus_seq_t {
			move = 0,
			hit,
			fly_up
		}

		private string[] octopus_seq_names = {
			"move",
			"hit",
			"fly_up"
		};

		private const float y_acc = 0.5f;
		/// <summary>
		/// Indexed by game_t.gi.get_level_idx(), so there is one entry for each of the four levels,
		/// 0 to 3.
		/// </summary>
		private static float[] normal_vel_y = { -0.8f, -0.7f, -1.4f, -1.5f };

		private const float fast_vel_y = -20.0f;
		private const float fast_move_time = 1.0f;

		private const float hit_x_vel = 2.0f;

		private sprite_t spr;

		public octopus_t() {
			this.pos.X = 200.0f;
			this.pos.Y = -544.0f;

			spr = new sprite_t("octopus/octopus.spr",
				renderer_t.layer_t.monster, sprite_t.y_check_true);
			// Sequence ids must be registered before set_seq_by_id, which looks them up in that
			// table.
			spr.set_seq_ids(octopus_seq_names);
			spr.set_helper_ids(octopus_helper_names);
			spr.set_seq_by_id((int)octopus_seq_t.move);
			spr.set_sl_pos(pos);

			vel.X = 0.0f;
			vel.Y = 0.0f;
			fast_move_timer = 0.0f;
		}

		public override void dispose() {
			spr.dispose();
		}

		public override void update() {
			spr.update();

			if (is_alive()) {
				float new_vel_y;
				// During the dash after a hit, the target is the fixed -20 instead of the
				// per-level speed.
				if (fast_move_timer > 0.0f) {
					fast_move_timer -= game_t.frame_dt;
					new_vel_y = fast_vel_y;
				} else {
					new_vel_y = normal_vel_y[game_t.gi.get_level_idx()] *
						calc_y_vel_mul();
				}
				// The velocity eases toward the target, with y_acc passed as the rate, instead of
				// jumping to it.
				vel.Y = math_hlp_t.converge(vel.Y, new_vel_y, y_acc);
			
				pos += vel;
			} else {
				if (spr.get_seq_id() != (int)octopus_seq_t.fly_up) {
					// When dead and not flying up, velocity shrinks by 10% per frame, so 2.0
					// becomes 1.8, then 1.62.
					vel *= 0.9f;
					pos += vel;
				} else {
					vel.Y = math_hlp_t.converge(vel.Y, -1000.0f, 5.0f);
					pos += vel;
				}
			}

			// When the hit animation ends, the octopus returns to move and drops the sideways
			// push.
			if (spr.get_seq_id() == (int)octopus_seq_t.hit &&
					spr.is_seq_finished()) {
				spr.set_seq_by_id((int)octopus_seq_t.move);
				vel.X = 0.0f;
			}

			spr.set_sl_pos(pos);
		}

		public override bool check_hit(Vector2 ppos) {
			// Cannot be hit while the post-hit dash timer runs.
			if (fast_move_timer > 0.0f) {
				return false;
			}

			bool hit = check_hit_sq(ppos, spr, (int)octopus_helper_t.hit_sq);
			if (hit) {
				do_hit();
				fast_move_timer = fast_move_time;
				spr.set_seq_by_id((int)octopus_seq_t.hit);
				// The sprite is flipped when the player is to the left, and vel.X becomes +2, away
				// from the player. When the player is right or level, it becomes -2.
				bool flip_h = (ppos.X < this.pos.X);
				spr.set_flip_h(flip_h);
				vel.X = hit_x_vel;
				if (!flip_h) vel.X = -vel.X;
			}
			return hit;
		}

		public override Vector2 get_ograb_pos(Vector2 ppos) {
			return spr.get_sl_helper_pos((int)octopus_helper_t.grab_point);
		}

		public override void start_fly_up() {
			fly_up = true;
			spr.set_seq_by_id((int)octopus_seq_t.fly_up);
		}
	}
}
