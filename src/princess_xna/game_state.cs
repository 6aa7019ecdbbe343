/*
 * Top-level states game_t switches between; none means no state built yet.
 */
using Microsoft.Xna.Framework;

namespace princess_xna
{
	public enum game_state_t
	{
		none,
		menu,
		movie,
		level,
		fail,
		summary
	};


}
