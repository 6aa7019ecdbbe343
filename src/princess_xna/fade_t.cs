/*
 * Keeps a fade value that each update call moves by 1/30 in the direction set by the start and
 * stop calls, passing the sum through math_hlp_t.limit_f with bounds 0 and 1.
 */
using System;

namespace princess_xna
{
    /// <summary>
    /// Fade value from 0 (faded out) to 1 (faded in), moving in its direction
    /// </summary>
    public class fade_t
    {
        /// <summary>
        /// At 1/30 per call, a full fade across takes 30 update calls.
        /// </summary>
        private const float step = 1.0f / 30.0f;

        private float value;
        private int dir;

        public void start_fading_in() { dir = 1; }
        public void start_fading_out() { dir = -1; }
        public void stop_fading() { dir = 0; }

        public void set_faded_in() { value = 1.0f; }
        public void set_faded_out() { value = 0.0f; }

        public void update()
        {
            value = math_hlp_t.limit_f(value + dir * step, 0.0f, 1.0f);
        }

        public float get_value() { return value; }

        public bool is_fading() { return dir != 0; }
        public bool is_fading_in() { return dir > 0; }
        public bool is_fading_out() { return dir < 0; }

        /// <summary>
        /// These checks also require the direction, so after stop_fading a value of 1 no longer
        /// counts as faded in.
        /// </summary>
        public bool is_faded_in() { return dir > 0 && value >= 1.0f; }
        public bool is_faded_out() { return dir < 0 && value <= 0.0f; }
    }
}
