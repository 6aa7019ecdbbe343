/*
 * A monster that swims upward (toward negative Y) through the level, drifting left and right
 * between two X bounds, hiding and reappearing on a random timer, and escaping scripted-style near
 * the top of the level. update is a state machine keyed on the sprite's current sequence: normal
 * and hidden alternate through disappear and appear, hit knocks it sideways and starts a burst of
 * fast swimming, escape runs a four-phase path behind the background, and fly_up pulls it upward
 * after death. Hits only start in check_hit, and pos is pushed into the sprite after construction
 * and at the end of every update.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace princess_xna
{
    public class fish_t : monster_t
    {
        /// <summary>
        /// The values are cast to int and used as sequence ids after fish_seq_names is registered
        /// with the sprite, so both lists are kept in the same order.
        /// </summary>
        enum fish_seq_t : uint
        {
            normal, disappear, hidden, appear, hit, escape, fly_up
        }

        enum fish_helper_t
        {
            hit_sq,
            grab_point
        }

        private string[]        fish_seq_names = new string[] {
            "normal", "disappear", "hidden", "appear", "hit", "escape", "fly_up"
        };

        private string[]        fish_helper_names = new string[] {
            "hit_sq", "grab_point"
        };

        /// <summary>
        /// Left steering bound; the right steering bound is this plus 180, and special_escaped
        /// reports true past this plus 330, i.e. X &gt; 480.
        /// </summary>
        private const float  fish_x_border       = 150.0f;
        private const float  fish_x_acc          = 0.05f;
        private const float  fish_x_vel          = 1.0f;
        private const float  fish_y_acc          = 0.5f;
        private const float  fish_fast_swim_y_vel= -20.0f;
        private const float  fish_fast_swim_time = 0.9f;
        private const float  fish_hit_x_vel      = 2.0f;
        private const float  fish_normal_time_min= 3.0f;
        private const float  fish_normal_time_max= 6.0f;
        private const float  fish_hidden_time_min= 1.0f;
        private const float  fish_hidden_time_max= 4.0f;
		/// <summary>
		/// Upward cruise speed per level, indexed by game_t's level index, so it holds one entry
		/// per level; the chosen value is scaled by calc_y_vel_mul.
		/// </summary>
		private static float[] fish_swim_y_vel = new float[] { -1.2f, -0.5f, -0.8f, -1.2f };

        private sprite_t        spr;
        /// <summary>
        /// Countdown in seconds to the next normal-to-disappear or hidden-to-appear switch; it is
        /// redrawn from 3 to 6 seconds each time appear or disappear finishes, for both the visible
        /// and the hidden stretch.
        /// </summary>
        private float           normal_hidden_time;
        /// <summary>
        /// Drops by 0.04 per update once the fade line is crossed, so after roughly 25 updates it
        /// goes negative and the escape sequence begins.
        /// </summary>
        private float           escape_alpha;
        private int             escape_phase;
        private int             escape_cnt;

        /// <summary>
        /// Recomputed at the start of every update and returned by special_almost_escaped; it stays
        /// false until the first update.
        /// </summary>
        bool                    special_almost_escaped_flag;


        public fish_t() : base()
        {
            pos.X = 240.0f;
            // Y is negative upward, so the fish starts at Y = -544, just above the screen origin,
            // horizontally at 240.
            pos.Y = -240.0f - 304.0f;

            spr  = new sprite_t("fish/fish.spr", renderer_t.layer_t.monster_middle, true);
            spr.set_seq_ids(fish_seq_names);
            spr.set_helper_ids(fish_helper_names);
            spr.set_seq_by_id((int)fish_seq_t.normal);
            spr.set_sl_pos(pos);

            vel.X = 1.0f;
            vel.Y = 0.0f;
            fast_move_timer = 0.0f;
            normal_hidden_time = math_hlp_t.rand_range_f(fish_normal_time_min, fish_normal_time_max);
            escape_alpha = 1.0f;

            special_almost_escaped_flag = false;
        }

        public override void dispose()
        {
            spr.dispose();
        }

        public override void update()
        {
	        spr.update();
        	// Thresholds are offsets below the level top (-height); as the fish rises Y falls, so
        	// it crosses +1500 first, then +500, +400, +255 and +250. With height 10000 they
        	// trigger at Y < -8500, -9500, -9600, -9745 and -9750.
        	special_almost_escaped_flag = (pos.Y < -level_t.gi.get_height() + 1500);
            bool    light_almost_escaped_flag= (pos.Y < -level_t.gi.get_height() + 500);
            bool    fade_escape_flag         = (pos.Y < -level_t.gi.get_height() + 400);
            bool    escaped_flag             = (pos.Y < -level_t.gi.get_height() + 250);
            bool    clear_light_escaped_flag = (pos.Y < -level_t.gi.get_height() + 255);

	        if (is_alive() && spr.get_seq_id() != (uint)fish_seq_t.escape)
	        {
		        if (spr.get_seq_id() == (uint)fish_seq_t.normal || spr.get_seq_id() == (uint)fish_seq_t.hidden)
		        {
                    // The random show/hide timer runs only until the +1500 line; past that,
                    // position alone decides visibility.
                    if (!special_almost_escaped_flag)
			        {
                        normal_hidden_time -= game_t.frame_dt;
        		        if (normal_hidden_time <= 0.0f)
	        		    {
				            if (spr.get_seq_id() == (uint)fish_seq_t.normal)
					        {
						        spr.set_seq_by_id((int)fish_seq_t.disappear);
				    	    }
				            else
					        {
						        spr.set_seq_by_id((int)fish_seq_t.appear);
					        }
    			        }
	        	    }
		            // Between the +1500 and +500 lines the fish is forced back into view if it was
		            // hidden.
		            if (special_almost_escaped_flag && !light_almost_escaped_flag && spr.get_seq_id() == (uint)fish_seq_t.hidden)
		            {
			            spr.set_seq_by_id((int)fish_seq_t.appear);
		            }
		            // Above the +500 line a visible fish is forced to hide again before it
		            // escapes.
		            if (light_almost_escaped_flag && spr.get_seq_id() == (uint)fish_seq_t.normal)
		            {
			            spr.set_seq_by_id((int)fish_seq_t.disappear);
		            }
		        }
		        else if (spr.get_seq_id() == (uint)fish_seq_t.appear || spr.get_seq_id() == (uint)fish_seq_t.disappear)
		        {
			        // A finished transition settles into the matching steady state, so disappear
			        // leads to hidden and appear to normal, with a fresh timer.
			        if (spr.is_seq_finished())
			        {
				        normal_hidden_time = math_hlp_t.rand_range_f(fish_normal_time_min, fish_normal_time_max);

				        if (spr.get_seq_id() == (uint)fish_seq_t.appear)
				        {
						    spr.set_seq_by_id((int)fish_seq_t.normal);
				        }
				        else
				        {
					        spr.set_seq_by_id((int)fish_seq_t.hidden);
				        }
			        }
		        }

		        // Outside the band from 150 to 330 vel.X is pushed back toward the middle at 0.05
		        // per update, capped at ±1; inside the band it keeps its speed and drifts across.
		        // At x = 140 with vel.X = -1, it takes 40 updates to reach +1. The hit sequence is
		        // excluded so the sideways knock is not steered away.
		        if (spr.get_seq_id() != (uint)fish_seq_t.hit)
		        {
        		    if (pos.X < fish_x_border)
		        	{
				        vel.X = Math.Min(vel.X + fish_x_acc, fish_x_vel);
		        	}
			        else if (pos.X > fish_x_border + 180.0f)
			        {
				        vel.X = Math.Max(vel.X - fish_x_acc, -fish_x_vel);
    			    }
		        }

    		    // After a hit the fish converges toward -20 per update for 0.9 seconds, unless it
    		    // is already past the +500 line.
    		    if (fast_move_timer > 0.0f && !light_almost_escaped_flag)
	        	{
			        fast_move_timer -= game_t.frame_dt;
			        vel.Y = math_hlp_t.converge(vel.Y, fish_fast_swim_y_vel, fish_y_acc);
        		}
		        else
		        {
			        vel.Y = math_hlp_t.converge(vel.Y, fish_swim_y_vel[game_t.gi.get_level_idx()] * calc_y_vel_mul(), fish_y_acc);
		        }
		        pos += vel;

		        // Once faded out, alpha is restored to 1 because the sprite is now drawn on the
		        // behind-background layer.
		        if (fade_escape_flag)
		        {
					escape_alpha -= 0.04f;
					if (escape_alpha >= 0.0f)
					{
						spr.set_alpha(escape_alpha);
					}
					else
					{
						spr.set_alpha(1.0f);
						spr.set_seq_by_id((int)fish_seq_t.escape);
						spr.set_flip_h(false);
						spr.set_layer(renderer_t.layer_t.monster_behind_bg);
						escape_phase = 0;
					}
				}
	        }
            else if (is_alive() && spr.get_seq_id() == (uint)fish_seq_t.escape)
            {
                // Phase 0 rises at 3 per update until the +250 line. Phase 1 slows by 0.1 per
                // update, about 30 updates, and ends when vel.Y reaches 0. Phase 2 holds still for
                // 30 updates.
                if (escape_phase == 0)
                {
                    vel.X = 0.0f;
                    vel.Y = -3.0f;

                    if (escaped_flag)
                    {
                        escape_phase++;
                    }
                }
                else if (escape_phase == 1)
                {
                    vel.Y = math_hlp_t.converge(vel.Y, 0.0f, 0.1f);
                    if (vel.Y > -0.01f)
                    {
                        escape_phase++;
                        escape_cnt = 0;
                    }
                }
                else if (escape_phase == 2)
                {
                    vel.Y = 0.0f;
                    escape_cnt++;
                    if (escape_cnt == 30)
                    {
                        escape_phase++;
                    }
                }
                else if (escape_phase == 3)
                {
                    // Phase 3 speeds right toward 6 per update while settling vertically: above
                    // the +255 line it sinks at up to 3 per update, below it vertical speed decays
                    // to 0. The phase has no end here; special_escaped reports escape once X
                    // passes 480.
                    if (clear_light_escaped_flag)
                    {
                        vel.Y = math_hlp_t.converge(vel.Y, 3.0f, 0.1f);
                    }
                    else
                    {
                        vel.Y = math_hlp_t.converge(vel.Y, 0.0f, 0.1f);
                    }
                    vel.X = math_hlp_t.converge(vel.X, 6.0f, 0.1f);
                }

                pos += vel;
            }
            else if (spr.get_seq_id() != (uint)fish_seq_t.fly_up)
            {
                // Reached only by a dead fish whose sequence is not fly_up, because a living fish
                // always matches one of the two earlier branches; its velocity loses 10% per
                // update.
                vel *= 0.9f;
                pos += vel;
            }
            else
            {
                // Dead and flying up: vertical speed grows upward by 5 per update, reaching -50
                // after 10 updates, until -1000.
                vel.Y = math_hlp_t.converge(vel.Y, -1000.0f, 5.0f);
                pos += vel;
            }

            // When the hit sequence ends, a living fish hides and its sideways speed is clamped
            // back from 2 to at most 1. A dead one returns to normal with no horizontal motion.
            if (spr.get_seq_id() == (uint)fish_seq_t.hit && spr.is_seq_finished())
            {
                if (is_alive())
                {
                    spr.set_seq_by_id((int)fish_seq_t.disappear);
                    vel.X = math_hlp_t.limit_f(vel.X, -fish_x_vel, fish_x_vel);
                }
                else
                {
                    spr.set_seq_by_id((int)fish_seq_t.normal);
                    vel.X = 0.0f;
                }
            }

            spr.set_sl_pos(pos);
        }

        protected override bool special_almost_escaped()
        {
            return special_almost_escaped_flag;
        }

        protected override bool special_escaped()
        {
            return pos.X > fish_x_border + 330.0f;
        }

        public override bool check_hit(Vector2 ppos)
        {
            // Only the normal sequence can be hit, so a fish that is hidden, changing state,
            // already hit or escaping ignores hits and cannot be hit twice in a row.
            if (spr.get_seq_id() != (uint)fish_seq_t.normal)
            {
                return false;
            }

            bool    res = check_hit_sq(ppos, spr, (int)fish_helper_t.hit_sq);
            if (res)
            {
                do_hit();
                fast_move_timer = fish_fast_swim_time;
                spr.set_seq_by_id((int)fish_seq_t.hit);
                // The sprite flips when the hit came from the left. The knock is +2 in that case
                // and -2 otherwise, pushing the fish away from the point of the hit.
                bool    flip = (ppos.X < pos.X);
                spr.set_flip_h(flip);
                vel.X = fish_hit_x_vel;
                if (!flip)
                {
                    vel.X = -vel.X;
                }
            }

            return res;
        }

        /// <summary>
        /// The ppos argument is ignored; the grab point comes from the sprite's helper position.
        /// </summary>
        public override Vector2 get_ograb_pos(Vector2 ppos)
        {
            return spr.get_sl_helper_pos((int)fish_helper_t.grab_point);
        }

        /// <summary>
        /// Sets the inherited fly_up flag and sequence; the movement itself happens in update's
        /// final branch once the fish is not alive.
        /// </summary>
        public override void start_fly_up()
        {
            fly_up = true;
            spr.set_seq_by_id((int)fish_seq_t.fly_up);
        }
    }
}
