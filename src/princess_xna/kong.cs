/*
 * Drives one boss monster that rises by alternating two speed phases, each lasting a fixed time,
 * while easing back toward a fixed middle column. A successful check_hit starts a fast, unhittable
 * dash and plays the hit animation. Once the monster is no longer alive it either coasts to a stop
 * or, after start_fly_up, speeds away upward. A second sprite shows speech lines at random
 * intervals and follows a helper point on the main sprite, shifted when that sprite is flipped.
 */
using Microsoft.Xna.Framework;

namespace princess_xna
{
    public class kong_t : monster_t
    {
        //////
        // consts and data
        //
        private const float kong_middle_x = 240.0f;

        private enum kong_seq_t
        {
            move = 0,
            hit = 1,
            fly_up = 2,
        }

        enum kong_helper_t
        {
            hit_sq = 0,
            grab_point = 1,
            princess_speech = 2,
        }

        private const float kong_x_acc = 0.05f;
        private const float kong_x_vel = 0.5f;

        private const float kong_y_acc = 0.1f;
        /// <summary>
        /// Each table has four entries indexed by get_level_idx, so a level index outside 0 to 3
        /// throws.
        /// </summary>
        private static float[] kong_normal_y_vel = { -1.4f, -0.6f, -1.5f, -1.9f };
        private static float[] kong_semifast_y_vel = { -2.2f, -0.7f, -1.4f, -1.8f };

        private const float kong_normal_move_time = 3.0f;
        private const float kong_semifast_move_time = 3.0f;
        private const float kong_fast_y_vel = -6.0f;
        private const float kong_fast_move_time = 2.0f;

        private const float kong_hit_x_vel = 2.0f;

        //////
        // dynamic data
        //
        sprite_t spr;
        sprite_t speech_spr;
        float normal_move_timer;
        float semifast_move_timer;
        float speech_delay;

        /// <summary>
        /// Listed in the same order as kong_seq_t, so each enum value is the position of its name.
        /// </summary>
        string[] kong_seq_names = { 
            "move",
            "hit",
            "fly_up",
        };

         /// <summary>
         /// Listed in the same order as kong_helper_t, so helper lookups can cast the enum to an
         /// index.
         /// </summary>
         string[] kong_helper_names = { 
            "hit_sq",
            "grab_point",
            "princess_speech",
        };           

        public kong_t()
        {
            pos.X = kong_middle_x;
            pos.Y = -544.0f;

            spr = new sprite_t("kong/kong.spr", renderer_t.layer_t.monster, true);
            spr.set_seq_ids(kong_seq_names);
            spr.set_helper_ids(kong_helper_names);
            spr.set_seq_by_id((int)kong_seq_t.move);
            spr.set_sl_pos(pos);

            speech_spr = new sprite_t("kong/princess_speech.spr", renderer_t.layer_t.infront_of_monster, true);
            speech_delay = 0.0f;

            vel.X = 0.0f;
            vel.Y = 0.0f;            
            fast_move_timer = 0.0f;
            // Rising starts in the normal phase; the semifast timer is armed only when this one
            // runs out.
            normal_move_timer = kong_normal_move_time;
            semifast_move_timer = 0.0f;

        }

        public override void dispose()
        {
            spr.dispose();
            speech_spr.dispose();
        }       

        public override void update()
        {
            spr.update();

            // While the delay runs, the bubble is hidden. When it expires, a new line is picked.
            // Speech_delay starts at zero, so the first frames play whatever sequence the speech
            // sprite starts with.
            if (speech_delay > 0.0f)
            {
                speech_delay -= game_t.frame_dt;
                if (speech_delay <= 0.0f)
                {
                    int speech_seq_idx;
                    // Flipped sprites use the upper bank of sequences (offset by 8). The loop
                    // redraws until the index differs from the current one, so the same line never
                    // shows twice in a row.
                    do
                    {
                        speech_seq_idx = math_hlp_t.rand_range_i(0, 8);
                        if (spr.get_flip_h())
                            speech_seq_idx += 8;
                    } while (speech_seq_idx == speech_spr.get_seq_idx());

                    speech_spr.set_seq_by_idx(speech_seq_idx);
                    speech_spr.set_visible(true);
                }
            }
            else
            {
                speech_spr.update();
                if (speech_spr.is_seq_finished())
                {
                    speech_spr.set_visible(false);
                    speech_delay = math_hlp_t.rand_range_f(2.0f, 4.0f);
                }
            }

            if (is_alive())
            {
                float dest_y_vel = 0.0f;
                // Only one timer is active at a time. Normal hands over to semifast, semifast back
                // to normal, and the fast dash armed by check_hit returns to normal. If every
                // timer is zero, dest_y_vel stays 0.
                if (normal_move_timer > 0.0f)
                {
                    normal_move_timer -= game_t.frame_dt;
                    dest_y_vel = kong_normal_y_vel[game_t.gi.get_level_idx()] * calc_y_vel_mul();
                    if (normal_move_timer <= 0.0f)
                        semifast_move_timer = kong_semifast_move_time;                   
                }
                else if (semifast_move_timer > 0.0f)
                {
                    semifast_move_timer -= game_t.frame_dt;
                    dest_y_vel = kong_semifast_y_vel[game_t.gi.get_level_idx()] * calc_y_vel_mul();
                    if (semifast_move_timer <= 0.0f)
                        normal_move_timer = kong_normal_move_time;
                }
                else if (fast_move_timer > 0.0f)
                {
                    fast_move_timer -= game_t.frame_dt;
                    dest_y_vel = kong_fast_y_vel;
                    if (fast_move_timer <= 0.0f)
                        normal_move_timer = kong_normal_move_time;
                }
                
                    
                vel.Y = math_hlp_t.converge(vel.Y, dest_y_vel, kong_y_acc);
                float dest_x_vel;
                // Dead zone example: at X 230 the target is +0.5, at X 250 it is -0.5, and
                // anywhere from 235 to 245 it is 0.
                if (pos.X < kong_middle_x - 5.0f)
                    dest_x_vel = kong_x_vel;
                else if (pos.X > kong_middle_x + 5.0f)
                    dest_x_vel = -kong_x_vel;
                else
                    dest_x_vel = 0.0f;
                vel.X = math_hlp_t.converge(vel.X, dest_x_vel, kong_x_acc);

                pos += vel;
            }
            else
            {
                if (spr.get_seq_id() != (int)kong_seq_t.fly_up)
                {
                    // Coasting after death: each frame keeps 90 percent of the speed, so 2.0
                    // becomes 1.8, then 1.62.
                    vel *= 0.9f;
                    pos += vel;
                }
                else
                {
                    vel.Y = math_hlp_t.converge(vel.Y, -300.0f, 1.0f);
                    pos += vel;
                }
            }            

            // Each frame of the hit animation hides speech and resets its delay to 1 to 3 seconds,
            // so speech resumes only after the animation ends. Vel.X is zeroed when the animation
            // finishes, ending the sideways knock.
            if (spr.get_seq_id() == (int)kong_seq_t.hit)
            {
                if (spr.is_seq_finished())
                {
                    spr.set_seq_by_id((int)kong_seq_t.move);
                    vel.X = 0.0f;
                }
                speech_spr.set_visible(false);
                speech_delay = math_hlp_t.rand_range_f(1.0f, 3.0f);
            }

            spr.set_sl_pos(pos);

            Vector2 speech_pos = spr.get_sl_helper_pos((int)kong_helper_t.princess_speech);
            // The helper point is used as is when unflipped and moved 70 units left when the
            // sprite is mirrored.
            if (spr.get_flip_h())
                speech_pos.X -= 70.0f;
            speech_spr.set_sl_pos(speech_pos);
        }

        public override bool check_hit(Vector2 ppos)
        {
            // The monster cannot be hit again during the fast dash.
            if (fast_move_timer > 0.0f)
                return false;

            bool hit = check_hit_sq(ppos, spr, (int)kong_helper_t.hit_sq);
            if (hit)
            {
                do_hit();
                fast_move_timer = kong_fast_move_time;
                spr.set_seq_by_id((int)kong_seq_t.hit);
                // Zeroing both phase timers makes the next update take the fast branch.
                normal_move_timer = 0.0f;
                semifast_move_timer = 0.0f;

                // The knock pushes away from the hitter. A hitter on the left gives +2, a hitter
                // on the right gives -2.
                bool to_left = ppos.X < pos.X;
                spr.set_flip_h(to_left);
                vel.X = kong_hit_x_vel;
                if (!to_left)
                    vel.X = -vel.X;
            }        
    
            return hit;
        }

        public override Vector2 get_ograb_pos(Vector2 ppos)
        {
            // Ppos is ignored; the grab point is always the sprite's grab_point helper.
            return spr.get_sl_helper_pos((int)kong_helper_t.grab_point);
        }

        public override void start_fly_up()
        {
            fly_up = true;
            // The fly_up sequence id is what update checks to pick the upward exit over coasting.
            spr.set_seq_by_id((int)kong_seq_t.fly_up);
        }
    }
}
