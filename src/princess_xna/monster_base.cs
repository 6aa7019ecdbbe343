/*
 * Provides the common base for monsters and keeps the single current monster in gi, which create
 * replaces according to an id. Subclasses supply movement, hit testing and grab points, and call
 * do_hit to count a hit and send the remaining lives to the HUD. Life is tracked by hit_cnt
 * counting up toward lives_max, so kill simply sets it to the limit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    public abstract class monster_t
    {
        public const int lives_max = 3;
        public static monster_t gi = null;

        protected monster_t()
        {
            hit_cnt = 0;
            fly_up = false;
        }

        public enum id_t
        {
            octopus,
            skull,
            fish,
            ghost,
            robot,
            kong,
            num
        }

        public static void create(id_t id)
        {
            switch (id)
            {
                case id_t.octopus: gi = new octopus_t(); break;
                case id_t.skull: gi = new skull_t(); break;
                case id_t.fish: gi = new fish_t(); break;
                case id_t.ghost: gi = new ghost_t(); break;
                case id_t.robot: gi = new robot_t(); break;
                case id_t.kong: gi = new kong_t(); break;
                // id_t.num or any unknown id leaves no current monster.
                default: gi = null; break;
            }
        }

        public Vector2 get_pos() { return pos; }
        public void kill() { hit_cnt = lives_max; }
        public bool is_alive() { return hit_cnt < lives_max; }
        public int get_hit_cnt() { return hit_cnt; }

        public abstract void dispose();
        public abstract void update();
        public abstract bool check_hit(Vector2 ppos);
        public abstract Vector2 get_ograb_pos(Vector2 ppos);
        public abstract void start_fly_up();

        protected Vector2 pos;
        protected Vector2 vel;
        protected float fast_move_timer;
        protected int hit_cnt;

        private float catch_up_dist_min = 500.0f;
        private float catch_up_dist_max = 2500.0f;
        private float catch_up_mul_max = 3.0f;

        protected bool fly_up;

        protected float calc_y_vel_mul()
        {
            // The distance is the monster's Y minus the player's Y, passed with the 500 to 2500
            // range and the multipliers 1 to 3, so subclasses can scale their vertical speed by
            // how far apart the two are.
            float dist = pos.Y - duke_t.gi.get_pos().Y;
            return math_hlp_t.linear_limit(catch_up_dist_min, catch_up_dist_max, dist, 1.0f, catch_up_mul_max);
        }

        public bool almost_escaped()
        {
            // With a level height of 5000, almost_escaped becomes true below Y -4000 and escaped
            // below -5000; subclasses can add their own conditions through the virtual hooks.
            return (pos.Y < -level_t.gi.get_height() + 1000 || special_almost_escaped());
        }
        protected virtual bool special_almost_escaped() { return false; }

        public bool escaped()
        {
            return (pos.Y < -level_t.gi.get_height() || special_escaped());
        }
        protected virtual bool special_escaped() { return false; }

        protected bool check_hit_sq(Vector2 ppos, sprite_t hit_spr, int helper_id)
        {
            Vector2 sq_l, sq_h;
            hit_spr.get_sl_helper_rect(helper_id, out sq_l, out sq_h);

            // The bounds are inclusive, so a point lying on the rectangle's edge counts as a hit.
            return (ppos.X >= sq_l.X && ppos.X <= sq_h.X && ppos.Y >= sq_l.Y && ppos.Y <= sq_h.Y);
        }

        protected void do_hit()
        {
            hit_cnt++;
            // The HUD receives the lives left, so the first hit shows 2.
            hud_t.gi.set_monster_lives(lives_max - hit_cnt);
        }

    }
}
