/*
 * Logical input actions for menus, pausing and the duke character; num counts them and must stay
 * last.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace princess_xna
{
	public enum input_id_t
	{
		menu_left,
		menu_right,
		menu_up,
		menu_down,
		menu_page_left,
		menu_page_right,
		menu_select,
		menu_back,

		level_pause,

		duke_left,
		duke_right,
		duke_down,
		duke_look_up,
		duke_jump,

		num
	};
}
