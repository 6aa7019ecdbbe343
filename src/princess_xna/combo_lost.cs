/*
 * Shows a popup with a lost combo count. activate loads the count into four digit sprites and
 * starts the animation, and update advances it one frame per call. update writes one shared
 * position, rotation and scale to the background and to every digit. The popup drops in, bounces,
 * pauses, wobbles, pauses again and shrinks away, then hides all sprites and stays idle until the
 * next activate.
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
    public class combo_lost_t
    {
        /// <summary>
        /// update moves to the next stage with anim_state++, so the stages must stay listed in
        /// playing order; none is both the idle state and the state set once scale ends.
        /// </summary>
        enum anim_t
        {
            none,
            down,
            up,
            delay_1,
            shake,
            delay_2,
            scale
        }

        public combo_lost_t()
        {
            anim_state = anim_t.none;
            bg = new sprite_t("combo/combo_lost_bg.spr", renderer_t.layer_t.hud_bg, false);
            bg.set_visible(false);
            for (int i = 0; i < digit_num; i++)
            {
                digits[i] = new sprite_t("combo/combo_lost_digits.spr", renderer_t.layer_t.hud_middle, false);
                digits[i].set_visible(false);
            }
        }

        public void dispose()
        {
            bg.dispose();
            foreach (sprite_t digit in digits)
                digit.dispose();
        }

        public void activate(int combo_cnt)
        {
            anim_state = anim_t.down;
            pos_y = -64.0f;
            scale = 1.0f;
            rot = 0.0f;
            rot_step = 0.02f;
            bg.set_visible(true);

            // The first three digit sprites take hundreds, tens and ones: for 127, div 100 gives 1
            // leaving 27, div 10 gives 2 leaving 7, and div 1 gives 7.
            int div = 100;
            for (int i = 0; i < digit_num - 1; i++)
            {
                sprite_t d = digits[i];
                int val = combo_cnt / div;
                combo_cnt -= val * div;
                div /= 10;
                d.set_frame_idx(val);
                d.set_visible(true);
            }
            {
                sprite_t d = digits[digit_num - 1];
                d.set_frame_idx(10);
                d.set_visible(true);
            }

            // Running one update now places the sprites before the first drawn frame, with pos_y
            // already at -39.
            update();
        }

        public void update()
        {
            if (anim_state == anim_t.none)
                return;

            if (anim_state == anim_t.down)
            {
                // From -64 the popup moves 25 per frame through -39, -14, 11, 36 and 61,
                // overshooting 60 and handing over to up.
                pos_y += 25.0f;
                if (pos_y >= 60.0f)
                    anim_state++;
            }
            else if (anim_state == anim_t.up)
            {
                // One step of 12 brings 61 back to 49, which ends the bounce; delay_cnt is zeroed
                // because delay_1 counts up from it.
                pos_y -= 12.0f;
                if (pos_y <= 60.0f)
                {
                    delay_cnt = 0;
                    anim_state++;
                }
            }
            else if (anim_state == anim_t.delay_1)
            {
                delay_cnt++;
                if (delay_cnt == 20)
                {
                    delay_cnt = 0;
                    anim_state++;
                }
            }
            else if (anim_state == anim_t.shake)
            {
                // Rotation moves 0.02 per frame and reverses each time it passes plus or minus
                // 0.04, bumping delay_cnt. After the second reversal the stage ends as soon as rot
                // climbs back to zero or above, and rot is then snapped to exactly 0.
                rot += rot_step;
                if (rot > rot_limit || rot < -rot_limit)
                {
                    delay_cnt++;
                    rot_step = -rot_step;
                }
                if (delay_cnt == 2 && rot >= 0.0f)
                {
                    rot = 0.0f;
                    anim_state++;
                }
            }
            else if (anim_state == anim_t.delay_2)
            {
                // delay_cnt enters this stage at 2 from shake, so the pause lasts 18 frames.
                delay_cnt++;
                if (delay_cnt == 20)
                    anim_state++;
            }
            else if (anim_state == anim_t.scale)
            {
                // Scale drops 0.1 per frame, so it takes about ten frames to go from 1 to zero;
                // then every sprite is hidden and the return skips positioning them.
                scale -= 0.1f;
                if (scale <= 0.0f)
                {
                    anim_state = anim_t.none;
                    bg.set_visible(false);
                    for (int i = 0; i < digit_num; i++)
                    {
                        digits[i].set_visible(false);
                    }
                    return;
                }
            }

            bg.set_sl_pos(240.0f, pos_y);
            bg.set_rot(rot);
            bg.set_scale(scale, scale);

            // The digits sit on a line through the popup centre tilted by rot, the first at radius
            // 24*scale and each next one 24*scale further out, so they turn and shrink with the
            // background.
            float r = digit_x_off * scale;
            float s = (float)Math.Sin(rot);
            float c = (float)Math.Cos(rot);
            for (int i = 0; i < digit_num; i++)
            {
                sprite_t d = digits[i];
                d.set_sl_pos(240.0f + r * c, pos_y + r * s);
                d.set_rot(rot);
                d.set_scale(scale, scale);

                r += digit_x_step * scale;
            }
        }

        private anim_t anim_state;
        private int delay_cnt;

        private float pos_y;
        private float scale;
        private float rot;
        private float rot_step;

        private const int digit_num = 4;
        private const float digit_x_off = 24.0f;
        private const float digit_x_step = 24.0f;

        private const float rot_limit = 0.04f;

        private sprite_t bg;
        private sprite_t[] digits = new sprite_t[digit_num];
    }
}
