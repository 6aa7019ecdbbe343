/*
 * Shows a combo count of up to three digits as floating sprites. set_pos_number picks a small or
 * big digit set, lays the digits out centred on a point and resets a reveal delay. update is then
 * called each frame to reveal the digits left to right, drift them upward and hide each one when
 * its flame sequence ends. Each digit slot owns a flame sprite plus one small and one big digit
 * sprite, all created hidden in the constructor and released by dispose. active stays true only
 * while a revealed flame is still playing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace princess_xna
{
    public class combo_number_t
    {
        private const int      digit_num = 3;

        private enum size_t
        { 
            small = 0,
            big = 1,
            num = 2
        }

        /// <summary>
        /// Number of digits actually shown once leading zeros are dropped; it is 0 when the number
        /// is 0.
        /// </summary>
        private int         digit_cnt;
        /// <summary>
        /// Indexed [size, slot]; only the row chosen by size is positioned and shown for the
        /// current number.
        /// </summary>
        private sprite_t[,] digits = new sprite_t[ ( int )size_t.num, digit_num ];
        private sprite_t[]  flame = new sprite_t[ digit_num ];

        private bool        active;

        /// <summary>
        /// Digit row picked by set_pos_number, stored as an int cast of size_t.
        /// </summary>
        private int         size;
        private float       pos_y;

        /// <summary>
        /// Number of slots revealed so far; update advances it by one every 3 frames until it
        /// reaches digit_cnt.
        /// </summary>
        private int         delay_idx;
        private int         delay_cnt;


        public combo_number_t()
        {
            for( int i = 0; i < digit_num; i++ )
                {
                flame[i] = new sprite_t( "combo/combo_num_big_flame.spr", renderer_t.layer_t.combo_num_flame, false );
                flame[i].set_visible( false );

                digits[( int )size_t.small, i] = new sprite_t( "combo/combo_small_num.spr", renderer_t.layer_t.combo_num, false );
                digits[( int )size_t.small, i].set_visible( false );
                digits[( int )size_t.big, i] = new sprite_t( "combo/combo_big_num.spr", renderer_t.layer_t.combo_num, false );
                digits[( int )size_t.big, i].set_visible( false );
                }

            active = false;
            }  // combo_number_t constructor


        public void dispose()
        {
            for( int i = 0; i < digit_num; i++ )
                {
                flame[i].dispose();
                digits[( int )size_t.small, i].dispose();
                digits[( int )size_t.big, i].dispose();
                }

            }  // dispose


        public void set_pos_number( Vector2 pos, int number )
        {
            active = true;

            // Only values above 999 are capped, so the number fits in three digits; there is no
            // lower clamp.
            if( number > 999 )
                number = 999;

            // Multiples of ten below 50 also get big digits; e.g. 25 is small, while 30 and 75 are
            // big.
            switch( number )
                {
                case 10:
                case 20:
                case 30:
                case 40:
                    size = ( int )size_t.big;
                    break;
                default:
                    if( number < 50 )
                        size = ( int )size_t.small;
                    else
                        size = ( int )size_t.big;
                    break;
            }


            float tex_scale, pitch;
            if( size == ( int )size_t.big )
            {
                tex_scale = 1.0f;
                pitch = 22;
            }
            else
            {
                tex_scale = 0.5f;
                pitch = 8;
            }


            int digit_pos = 100;
            bool leading_0 = true;

            // Hide every sprite first, so digits left over from a longer previous number do not
            // stay on screen.
            for( int i = 0; i < digit_num; i++ )
                {
                digits[( int )size_t.small, i].set_visible( false );
                digits[( int )size_t.big, i].set_visible( false );
                flame[i].set_visible( false );
                }


            digit_cnt = 0;
            for( int i = 0; i < digit_num; i++ )
                {
                // Example: 75 gives 0 in the hundreds, which is skipped as a leading zero. Then 7
                // and 5 fill slots 0 and 1, and digit_cnt ends at 2.
                int digit = number / digit_pos;
                if( digit != 0  ||  !leading_0 )
                    {
                    leading_0 = false;
                    // The flame sequence follows the decimal place i, not the slot, so a units
                    // digit always plays the same flame sequence.
                    flame[digit_cnt].set_seq_by_idx( i );
                    flame[digit_cnt].set_scale( tex_scale, tex_scale );
                    digits[size, digit_cnt].set_seq_by_idx( digit );
                    digit_cnt++;
                    }
              
                number -= digit_pos * digit;
                digit_pos /= 10;
                }


            delay_cnt = 0;
            // Starting at 1 makes the first digit appear on the next update with no delay.
            delay_idx = 1;

            // Centres the row on pos.X; for 75 in big digits, the two slots land at X - 11 and X +
            // 11.
            float pos_x = pos.X - pitch * ( digit_cnt - 1 ) * 0.5f;
            pos_y = pos.Y;

            for( int i = 0; i < digit_cnt; i++ )
                {
                flame[i].set_sl_pos( pos_x, pos_y );
                digits[size, i].set_sl_pos( pos_x, pos_y );
                pos_x += pitch;
                }
            }  // set_pos_number


        public void update()
        {
            if( !active ) return;


            if( delay_idx  <  digit_cnt )
            {
                delay_cnt++;
                if( delay_cnt == 3 )
                {
                    delay_cnt = 0;
                    delay_idx++;
                }
            }


            // Cleared here and set again below by any revealed flame still playing, so the number
            // goes idle once all of them finish.
            active = false;
            // Only y is rewritten per frame, so the digits rise half a unit per update while
            // keeping their x.
            pos_y -= 0.5f;

            for( int i = 0; i < delay_idx; i++ )
            {
                flame[i].update();
                digits[size, i].update();

                flame[i].set_sl_pos_y( pos_y );
                digits[size, i].set_sl_pos_y( pos_y );


                if( !flame[i].is_seq_finished() )
                    {
                    active = true;

                    flame[i].set_visible( true );
                    digits[size, i].set_visible( true );
                    }
                else
                    {
                    flame[i].set_visible( false );
                    digits[size, i].set_visible( false );
                    }
                }
            }  // update
        }  // combo_number_t
}  // princess_xna
