/*
 * Declares world identifiers, whose trailing num evaluates to six, and pins world_level_t.num at
 * four.
 */
using Microsoft.Xna.Framework;

namespace princess_xna
{
	public enum world_id_t
	{
		tower,
		cave,
		waterfall,
		tree,
		temple,
		new_york,
		num
	};

	public enum world_level_t
	{
		 num = 4
	};

}
