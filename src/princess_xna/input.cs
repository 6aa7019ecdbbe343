/*
 * Maps keyboard keys and one chosen gamepad onto a fixed table of logical inputs. Each entry pairs
 * a key, a pad button and an optional thumbstick direction. init_player_idx() must pick a pad
 * before poll() does anything. poll() then runs once per frame: it samples the devices, sets each
 * entry to 0 or 1, and keeps the previous value. is_on() and is_pressed() read that result. Held
 * menu directions generate repeated presses.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace princess_xna
{
	public class input_t
	{
		/// <summary>
		/// Set by the constructor to the most recently created instance.
		/// </summary>
		public static input_t gi;
		
		
		const			bool auto_repeat_true = true;
		const			bool auto_repeat_false = false;
		
		
		/// <summary>
		/// One logical input. val is 1.0 while held and 0.0 otherwise, and prev_val holds the value
		/// from the previous poll; auto-repeat rewrites prev_val to fake a new press.
		/// </summary>
		class state_t
		{
			public Keys		key;
			public Buttons 	button0;
			/// <summary>
			/// Holds a thumbstick direction or (Buttons)(-1) for none; poll only compares it
			/// against the four left-thumbstick directions.
			/// </summary>
			public Buttons 	button1;
			
			public float	prev_val;
			public float	val;
			
			public bool		auto_repeat;
			public float	auto_repeat_time;
			
			public state_t (Keys ikey, Buttons ibutton0, Buttons ibutton1, bool iauto_repeat)
			{
				key = ikey;
				button0 = ibutton0;
				button1 = ibutton1;
				prev_val = val = 0.0f;
				auto_repeat = iauto_repeat;
				auto_repeat_time = 0.0f;
			}
		};
		
		PlayerIndex		player_idx;
		bool			connected;
		state_t[] 		states;
		
		public input_t()
		{
			gi = this;
			
			// (PlayerIndex)(-1) means that no player has been chosen yet.
			player_idx = (PlayerIndex)(-1);
			connected = false;
			
			states = new state_t[(int)input_id_t.num];
			// Menu navigation and page entries auto-repeat, while select, back and pause do not.
			states[(int)input_id_t.menu_left] = new state_t (Keys.Left,  Buttons.DPadLeft,  Buttons.LeftThumbstickLeft,  auto_repeat_true);
			states[(int)input_id_t.menu_right] = new state_t (Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight, auto_repeat_true);
			states[(int)input_id_t.menu_up] = new state_t (Keys.Up,     Buttons.DPadUp,    Buttons.LeftThumbstickUp,    auto_repeat_true);
			states[(int)input_id_t.menu_down] = new state_t (Keys.Down,   Buttons.DPadDown,  Buttons.LeftThumbstickDown,  auto_repeat_true);
			states[(int)input_id_t.menu_page_left] = new state_t (Keys.Z,      Buttons.LeftShoulder, 	   (Buttons)(-1),				auto_repeat_true);
			states[(int)input_id_t.menu_page_right] = new state_t (Keys.X,      Buttons.RightShoulder, 	   (Buttons)(-1),				auto_repeat_true);
			states[(int)input_id_t.menu_select] = new state_t (Keys.Space,  Buttons.A,                 (Buttons)(-1),				auto_repeat_false);
			states[(int)input_id_t.menu_back] = new state_t (Keys.Escape, Buttons.B,                 (Buttons)(-1),				auto_repeat_false);
			states[(int)input_id_t.level_pause]     = new state_t (Keys.P,      Buttons.Start,             (Buttons)(-1),			    auto_repeat_false);
			
			// Gameplay entries share keys and buttons with the menu entries but never auto-repeat,
			// so a held direction stays pressed only once.
			states[(int)input_id_t.duke_left] = new state_t (Keys.Left, Buttons.DPadLeft,  Buttons.LeftThumbstickLeft,  auto_repeat_false);
			states[(int)input_id_t.duke_right] = new state_t (Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight, auto_repeat_false);
			states[(int)input_id_t.duke_down] = new state_t (Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown, auto_repeat_false);
			states[(int)input_id_t.duke_look_up] = new state_t (Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp, auto_repeat_false);
			states[(int)input_id_t.duke_jump]     = new state_t (Keys.Space, Buttons.A,             (Buttons)(-1),			    auto_repeat_false);
		}
		
		
		public void reset_player_idx()
		{
			player_idx = (PlayerIndex)(-1);
		}
		
		public bool init_player_idx()
		{
			// Only pads One to Three are scanned, and the first pad with Start or A down wins.
			for (PlayerIndex p=PlayerIndex.One; p<=PlayerIndex.Three; ++p)
			{
				if (GamePad.GetState (p).IsButtonDown (Buttons.Start) || GamePad.GetState (p).IsButtonDown (Buttons.A)) {
					player_idx = p;
					break;
				}
			}
			
			// Space overrides any pad found above and selects PlayerIndex.One.
			if (Keyboard.GetState().IsKeyDown (Keys.Space))
			{
				player_idx = PlayerIndex.One;
			}
			
			// The index is not cleared first, so an index set by an earlier call still makes this
			// return true.
			return player_idx != (PlayerIndex)(-1);
		}
		
		
		public PlayerIndex get_player_idx()
		{
			return player_idx;
		}
			
		public bool is_connected() 
		{
			return connected;
		}
		
		public void poll()
		{
			if (player_idx == (PlayerIndex)(-1)) return;
					
			KeyboardState keyboard = Keyboard.GetState();
			GamePadState gamepad = GamePad.GetState (player_idx);
			connected = gamepad.IsConnected;
			
			Vector2 left_stick = gamepad.ThumbSticks.Left;
			// Axis dead zone: any component under 0.25 counts as centred.
			if (Math.Abs (left_stick.X) < 0.25f) left_stick.X = 0;
			if (Math.Abs (left_stick.Y) < 0.25f) left_stick.Y = 0;
			
			// Only the dominant axis is kept, and a tie favours X; for example (0.6, 0.7) becomes
			// (0, 0.7), which reads as up.
			if (Math.Abs (left_stick.X) >= Math.Abs (left_stick.Y)) {
				left_stick.Y = 0;
			} else {
				left_stick.X = 0;
			}
			
			for (uint s=0; s<(uint)input_id_t.num; ++s)
			{
				state_t state = states[s];
				
				state.prev_val = state.val;
				state.val = 0;
				
				if (keyboard.IsKeyDown (state.key) || gamepad.IsButtonDown (state.button0) ||
				    state.button1 == Buttons.LeftThumbstickLeft  && left_stick.X < 0 ||
				    state.button1 == Buttons.LeftThumbstickRight && left_stick.X > 0 ||
				    state.button1 == Buttons.LeftThumbstickUp    && left_stick.Y > 0 ||
				    state.button1 == Buttons.LeftThumbstickDown  && left_stick.Y < 0)
				{
					state.val = 1.0f;
				}
				
				// process auto-repeat
				
				if (state.auto_repeat && state.val == 1.0f)
				{
					// Example: holding a direction sets a 0.35 s delay on the first poll. When the
					// delay runs out, prev_val is zeroed so is_pressed fires again, and then it
					// fires every 0.04 s.
					if (state.prev_val == 0.0f)
					{
						state.auto_repeat_time = 0.35f;
					}
					else
					{
						state.auto_repeat_time -= game_t.frame_dt;
						if (state.auto_repeat_time <= 0.0f)
						{
							state.prev_val = 0.0f;
							state.auto_repeat_time = 0.04f;
						}
					}
				}
			}
		}

		
		public bool is_on(input_id_t id) 
		{
			return get_value (id) == 1.0f;
		}
		
		public bool is_pressed(input_id_t id) 
		{
			// True only on the poll where the input went from 0 to 1, or on an auto-repeat tick.
			return is_on (id) && states[(int)id].prev_val == 0.0f;
		}
		
		public float get_value(input_id_t id) 
		{
			return states[(int)id].val;
		}
	};
}
