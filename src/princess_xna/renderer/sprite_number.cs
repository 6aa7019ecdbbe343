/*
 * Shows an integer as a row of digit sprites from one of two sprite sheets, with a comma glyph
 * after every third digit counted from the right. set_number writes a frame index into each slot
 * from right to left, then set_visibility hides leading slots. For big glyphs the row is laid out
 * again, because their width depends on the frame. set_pos records end_x so callers can place
 * things after the number.
 */
using Microsoft.Xna.Framework;

namespace princess_xna
{
    public class sprite_number_t
    {
	    ///
	    /// consts
	    /// 
        public const int sd_x_step = 20;
        /// <summary>
        /// Advance in pixels for big glyphs, indexed by frame: 0-9 are the digits, 10 the dash, 11
        /// the comma and 12 the slash, as set_special_digit maps them.
        /// </summary>
        public static int[] bd_x_steps = { 42, 26, 40, 42, 46, 42, 40, 38, 40, 40, 26, 18, 40 };
        public const int sd_comma_x_step_back = 10;
        const int digits_max = 8;

        ///
        /// types
        /// 
        static string[] digit_names = new string[]{
            "digits.spr",
            "big_digits.spr",
        };

	    public enum size_t
	    {
		    small = 0,
		    big = 1,
		    num = 2
	    };
	
	    public enum disp_t
	    {
		    normal = 0,
		    dash_if_zero = 1,
		    leading_zeros = 2
	    };

        ///
        /// data
        /// 

	    ///
	    /// dynamic data
	    /// 
	    size_t size;
	    disp_t disp_mode;
	    int number;
	    bool visible;
 
	    sprite_t[] digits;
	
	    Vector2 pos;
	    float end_x;
	
	    ///
	    /// methods
	    /// 

	    public sprite_number_t(size_t isize, uint digits_num,
		    disp_t idisp_mode, renderer_t.layer_t layer)
        {
		    size = isize;
		    digits = new sprite_t[digits_num];
		    disp_mode = idisp_mode;
		    visible = true;
		
		    for (int i = 0; i < digits_num; i++)
			    digits[i] = new sprite_t(digit_names[(int)size], layer, false);
		
		    pos.X = 0.0f;
		    pos.Y = 0.0f;
		    number = 1; // to make it so it updates
		    set_number(0);
	    }

	    public void dispose()
	    {	
		    foreach (sprite_t sd in digits)
			    sd.dispose();
	    }

	    public void set_pos(Vector2 ipos)
	    {
		    set_pos(ipos.X, ipos.Y);
	    }

        public void set_pos(float pos_x, float pos_y)
	    {
		    pos.X = pos_x;
            pos.Y = pos_y;
            int j = 0;
            foreach (sprite_t sd in digits)
            {
			    sd.set_pos(pos_x, pos_y);
			    // Small glyphs advance a fixed 20, and only the gap after the fourth slot is cut
			    // by 10, so the fifth slot starts 70 past the first.
			    if (size == size_t.small)
			    {
                    pos_x += sd_x_step;
				    j++;
				    if (j == 4)
                        pos_x -= sd_comma_x_step_back;
			    }
			    else
			    {
				    pos_x += bd_x_steps[sd.get_frame_idx()];
			    }
		    }
		    // Hidden leading slots still advance x, so end_x spans every slot.
		    end_x = pos_x;
	    }

	    public float get_end_x()
	    {
		    return end_x;
	    }

	    public void set_number(int inumber)
	    {
            if (number == inumber)
                return;
            number = inumber;

		    int j = 0;
		    // With 5 slots, 1234 fills slots 4, 3 and 2 with 4, 3 and 2, puts a comma in slot 1
		    // and 1 in slot 0, read as 1,234.
		    for (int i = digits.Length - 1; i >= 0; )
		    {
			    int digit = inumber % 10;
                inumber /= 10;
			    digits[i].set_frame_idx(digit);
			    i--;
			    if (i < 0)
				    break;
			    j++;
			    if (j == 3)
			    {
				    set_special_digit(i, ',');
				    i--;
				    j = 0;
			    }
		    }
		    // The flags are tested bitwise, so normal (0) matches neither.
		    if ((number == 0) && ((disp_mode & disp_t.dash_if_zero) != 0))
			    set_special_digit(digits.Length - 1, '-');
		    // Big glyph widths depend on the new frames.
		    if (size == size_t.big)
			    set_pos(pos.X, pos.Y);
		    set_visibility();
	    }

	    public void set_special(char chr)
	    {
		    set_special_digit(0, chr);
	    }

	    private void set_special_digit(int digit_idx, char chr)
	    {
		    // Any other character maps to frame 0, the zero glyph.
		    int digit_id = 0;
		    if (chr == '-')
			    digit_id = 10;
		    else if (chr == ',')
			    digit_id = 11;
		    else if (chr == '/')
			    digit_id = 12;
		    digits[digit_idx].set_frame_idx(digit_id);
	    }

	    public void set_visible(bool ivisible)
	    {
		    visible = ivisible;
		    set_visibility();
	    }

	    void set_visibility()
	    {
		    bool active_digit = false;
		    // Without leading_zeros, slots showing 0 or a comma stay hidden until the first other
		    // frame. The last slot is always shown, so zero still reads as 0.
		    if ((disp_mode & disp_t.leading_zeros) != 0)
			    active_digit = true;
		    for (int i = 0; i < digits.Length; i++)
		    {
			    sprite_t digit = digits[i];
			    if (!visible)
			    {
				    digit.set_visible(false);
			    }
			    else
			    {
				    if (!active_digit)
				    {
					    if (digit.get_frame_idx() == 0 || digit.get_frame_idx() == 11)
					    {
						    if (i < digits.Length - 1)
						    {
							    digit.set_visible(false);
							    continue;
						    }
					    }
					    else
					    {
						    active_digit = true;
					    }
				    }
				    digit.set_visible(true);
			    }
		    }
	    }
    }
}
