/*
 * Platform bit flags, and a level's playing, failed or won outcome.
 */
namespace princess_xna
{
	public enum plat_flag_t
	{
		none = 0x0,
		bottom = 0x1
	};

	public enum play_state_t
	{
		playing,
		fail,
		win
	};
}
