/*
 * Lists ko_type_t kinds; the trailing num member evaluates to three, the count of preceding
 * entries.
 */
namespace princess_xna
{
	public enum ko_type_t
	{
		suplex,
		wing,
		eclipse,
		num
	};
}
