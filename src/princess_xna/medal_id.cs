/*
 * Medal states from locked through gold; num counts them and must stay last.
 */
namespace princess_xna
{
	public enum medal_id_t
	{
		locked,
		unlocked,
		black,
		bronze,
		silver,
		gold,
		num
	};
}
