/*
 * Eases a camera position toward a target point: each update moves it by spd times the remaining
 * gap, passes the vertical step through limit_f between -y_max and y_max, and snaps once within
 * range; reset starts it on a target taken from duke_t.gi.
 */
using System;
using Microsoft.Xna.Framework;

namespace princess_xna
{
	public class camera_t
	{
		public static camera_t gi;
		
		Vector2		pos;
		Vector2		target_pos;
		float		spd;
		float		range;
		float		y_max;
		
		public camera_t()
		{
			gi = this;
		}
		
		public Vector2		get_pos()
		{
			return pos;
		}
		
		public void			set_target_pos (float x, float y)
		{
			target_pos.X = x;
			target_pos.Y = y;
		}
		
		public void			set_target_step (float ispd, float irange, float iy_max)
		{
			spd = ispd;
			range = irange;
			y_max = iy_max;
		}
		
		public void			reset()
		{
			// the target of duke_t's camera rule, before his first update sets it
			target_pos = new Vector2(duke_t.gi.get_pos().X, duke_t.gi.get_pos().Y * 2.0f - 504.0f);
			pos = target_pos;
		}
		
		public void			update()
		{
			Vector2 dist = target_pos - pos;
			if (dist.Length() <= range)
			{
				pos = target_pos;
				return;
			}
			pos.X += dist.X * spd;
			// With dist.Y 300, spd 0.1 and y_max 20, the step of 30 is limited to 20.
			pos.Y += math_hlp_t.limit_f (dist.Y * spd, -y_max, y_max);
		}
	};
}
