/*
 * Static helpers for clamping, linear remapping, stepping a value toward a target, random ranges
 * and mapping small-screen coordinates to screen positions, all sharing one Random instance.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace princess_xna
{
    static class math_hlp_t
    {
        static private Random random = new Random();

        /// <summary>
        /// A value equal to a bound returns that bound, and vmin is tested first.
        /// </summary>
        public static int limit_i(int val, int vmin, int vmax)
        {
            if (val <= vmin)
            {
                return vmin;
            }
            else if (val >= vmax)
            {
                return vmax;
            }

            return val;
        }

        public static float limit_f(float val, float vmin, float vmax)
        {
            if (val <= vmin)
            {
                return vmin;
            }
            else if (val >= vmax)
            {
                return vmax;
            }

            return val;
        }

        /// <summary>
        /// Clamps the magnitude into [vmin, vmax] while keeping the sign. For example, val = -0.2
        /// with bounds 0.5 and 2 gives -0.5. Zero counts as positive, so it returns vmin.
        /// </summary>
        public static float signed_limit(float val, float vmin, float vmax)
        {
            if (val >= 0.0f)
            {
                if (val <= vmin)
                {
                    return vmin;
                }
                else if (val >= vmax)
                {
                    return vmax;
                }

                return val;
            }
            else
            {
                if (val >= -vmin)
                {
                    return -vmin;
                }
                else if (val <= -vmax)
                {
                    return -vmax;
                }

                return val;
            }
        }

        /// <summary>
        /// Unclamped remap; (0, 10, 5, 100, 200) gives 150. If src_start equals src_end, the float
        /// division yields infinity or NaN.
        /// </summary>
        public static float linear(float src_start, float src_end, float src_value, float dst_start, float dst_end)
        {
            return dst_start + ((src_value - src_start) / (src_end - src_start) * (dst_end - dst_start));
        }

        public static float linear_limit(float src_start, float src_end, float src_value, float dst_start, float dst_end)
        {
            if (src_value <= src_start)
            {
                return dst_start;
            }
            else if (src_value >= src_end)
            {
                return dst_end;
            }

            return linear(src_start, src_end, src_value, dst_start, dst_end);
        }

        /// <summary>
        /// Moves by at most abs_step and never past the target; converge(2.9, 3, 0.5) returns 3,
        /// not 3.4.
        /// </summary>
        public static float converge(float val, float target_value, float abs_step)
        {
            if (val < target_value)
            {
                return Math.Min(val + abs_step, target_value);
            }
            else if (val > target_value)
            {
                return Math.Max(val - abs_step, target_value);
            }

            return val;
        }

        /// <summary>
        /// NextDouble is below 1, so rmax is excluded: (0, 4) gives 0 to 3.
        /// </summary>
        public static int rand_range_i(int rmin, int rmax)
        {
            return rmin + (int)(random.NextDouble() * (rmax - rmin));
        }

        public static float rand_range_f(float rmin, float rmax)
        {
            return rmin + (float)(random.NextDouble() * (rmax - rmin));
        }

        /// <summary>
        /// Doubles both coordinates and adds the border; (10, 20) becomes (20 + brd_width, 40 +
        /// brd_height).
        /// </summary>
        public static Vector2 to_sm_pos(float x, float y)
        {
            return new Vector2(x * 2.0f + game_t.brd_width, y * 2.0f + game_t.brd_height);
        }
    }
}
