/*
 * Drives the robot monster. Each update moves it between three horizontal stops while it climbs at
 * a speed set by the level, then places the body, the four jet sprites and the head from its
 * position. A successful check_hit costs a life, plays the head's hit sequence and starts a short
 * fast climb, and no further hits count until that climb ends. Once dead, the robot coasts to a
 * stop; start_fly_up switches the head into a sequence that accelerates it upward while the body
 * and jets stay behind.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    public class robot_t : monster_t
    {
        public robot_t()
        {
            pos.X = 240.0f;
            x_state = 1;
            x_dir = -1;
            x_state_time = 3.0f;

            pos.Y = -1088.0f;

            body_spr = new sprite_t("robot/robot_body.spr", renderer_t.layer_t.monster_middle, true);
            body_spr.set_helper_ids(robot_body_helper_names);

            head_spr = new sprite_t("robot/robot_head.spr", renderer_t.layer_t.monster_front, true);
            head_spr.set_seq_ids(robot_head_seq_names);
            head_spr.set_helper_ids(robot_head_helper_names);
            head_spr.set_seq_by_id((int)robot_head_seq_t.move);

            for (int i = 0; i < robot_jet_num; i++)
                jet_sprs[i] = new sprite_t("robot/robot_jet.spr", renderer_t.layer_t.monster_back, true);

            vel.X = 0.0f;
            vel.Y = 0.0f;
            fast_move_timer = 0.0f;
            // Calling update here places every sprite before the first frame.
            update();
        }
        public override void dispose()
        {
            body_spr.dispose();
            head_spr.dispose();
            foreach (sprite_t jet_spr in jet_sprs)
                jet_spr.dispose();
        }

        public override void update()
        {
            // update sprites
            head_spr.update();
            foreach (sprite_t jet_spr in jet_sprs)
                jet_spr.update();

            if (is_alive())
            {
                // x_state indexes the stops at X 0, 240 and 480. Starting from 1 with x_dir -1 and
                // 3 seconds per stop, the visits run 1, 0, 0, 1, 2, 2, 1, because stepping past an
                // end reverses x_dir and steps straight back onto the same stop.
                float x_state_pos = robot_x_state_pos[x_state];
                if (Math.Abs(x_state_pos - pos.X) < 5.0f)
                {
                    // Within 5 units of the stop, X speed eases toward zero while the dwell timer
                    // runs down.
                    vel.X = math_hlp_t.converge(vel.X, 0.0f, acc_x);
                    x_state_time -= game_t.frame_dt;
                    if (x_state_time < 0.0f)
                    {
                        x_state += x_dir;
                        if (x_state < 0 || x_state > 2)
                        {
                            x_dir = -x_dir;
                            x_state += x_dir;
                        }
                        x_state_time = 3.0f;
                    }
                }
                else if (pos.X < x_state_pos)
                    vel.X = math_hlp_t.converge(vel.X, vel_x, acc_x);
                else
                    vel.X = math_hlp_t.converge(vel.X, -vel_x, acc_x);

                float max_y_vel;
                if (fast_move_timer > 0.0f)
                {
                    fast_move_timer -= game_t.frame_dt;
                    max_y_vel = fast_y_vel;
                }
                else
                    max_y_vel = robot_normal_y_vel[game_t.gi.get_level_idx()] * calc_y_vel_mul();
                vel.Y = math_hlp_t.converge(vel.Y, max_y_vel, acc_y);

                pos += vel;
            }
            else if (head_spr.get_seq_id() != (int)robot_head_seq_t.fly_up)
            {
                // A dead robot that is not flying up keeps drifting while its velocity shrinks by
                // 10% per frame.
                vel *= 0.9f;
                pos += vel;
            }
            else
            {
                // flying up
                vel.Y = math_hlp_t.converge(vel.Y, -500.0f, 2.0f);
                pos += vel;
            }

            // When the hit sequence finishes, the head goes back to move and X speed starts again
            // from zero.
            if (head_spr.get_seq_id() == (int)robot_head_seq_t.hit && head_spr.is_seq_finished())
            {
                head_spr.set_seq_by_id((int)robot_head_seq_t.move);
                vel.X = 0.0f;
            }

            // update renders
            if (!fly_up)
            {
                // After start_fly_up the body and jets are no longer moved, so they stay at their
                // last place while the head follows pos upward.
                body_spr.set_sl_pos(pos);
                jet_sprs[0].set_sl_pos(body_spr.get_sl_helper_pos((int)robot_body_helper_t.jet_0));
                jet_sprs[1].set_sl_pos(body_spr.get_sl_helper_pos((int)robot_body_helper_t.jet_1));
                jet_sprs[2].set_sl_pos(body_spr.get_sl_helper_pos((int)robot_body_helper_t.jet_2));
                jet_sprs[3].set_sl_pos(body_spr.get_sl_helper_pos((int)robot_body_helper_t.jet_3));
            }
            // The head is placed at half the body's relative head_pos offset, measured from pos.
            Vector2 head_tpos = body_spr.get_helper_rel_pos((int)robot_body_helper_t.head_pos);
            head_tpos *= 0.5f;
            head_tpos += pos;
            head_spr.set_sl_pos(head_tpos);
        }

        public override bool check_hit(Vector2 ppos)
        {
            // Hits are ignored during the 2-second fast climb that follows a hit, so repeated
            // contact in that time costs no further lives.
            if (fast_move_timer > 0.0f)
                return false;
            bool hit = check_hit_sq(ppos, head_spr, (int)robot_head_helper_t.hit_sq);
            if (hit)
            {
                do_hit();

                fast_move_timer = fast_move_time;
                head_spr.set_seq_by_id((int)robot_head_seq_t.hit);
                // The head flips horizontally when the hit comes from its left.
                head_spr.set_flip_h(ppos.X < pos.X);
            }
            return hit;
        }

        public override Vector2 get_ograb_pos(Vector2 ppos)
        {
            // The grab point always comes from the head helper, whatever ppos is.
            return head_spr.get_sl_helper_pos((int)robot_head_helper_t.grab_point);
        }

        public override void start_fly_up()
        {
            fly_up = true;
            head_spr.set_seq_by_id((int)robot_head_seq_t.fly_up);
        }

        enum robot_head_helper_t
        {
            hit_sq,
            grab_point
        }

        enum robot_head_seq_t
        {
            move,
            hit,
            fly_up
        }

        enum robot_body_helper_t
        {
            head_pos,
            jet_0,
            jet_1,
            jet_2,
            jet_3
        }

        private sprite_t body_spr;
        private sprite_t head_spr;

        private const int robot_jet_num = 4;
        private sprite_t[] jet_sprs = new sprite_t[robot_jet_num];

        private const float vel_x = 1.0f;
        private const float acc_x = 0.05f;

        private int x_state;
        private int x_dir;
        private float x_state_time;

        private static float[] robot_x_state_pos = new float[] { 0.0f, 240.0f, 480.0f };

        private const float acc_y = 0.2f;
        private static float[] robot_normal_y_vel = new float[] { -1.5f, -0.4f, -1.1f, -1.8f };
        private const float fast_y_vel = -10.0f;
        private const float fast_move_time = 2.0f;

        /// <summary>
        /// Each name list follows the order of the enum whose members are cast to int for lookups.
        /// </summary>
        private string[] robot_body_helper_names = new string[] { "head_pos", "jet_0", "jet_1", "jet_2", "jet_3" };
        private string[] robot_head_seq_names = new string[] { "move", "hit", "fly_up" };
        private string[] robot_head_helper_names = new string[] { "hit_sq", "grab_point" };
    }

}
