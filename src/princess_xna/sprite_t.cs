/*
 * Animated sprite built from a shared table of sprite definitions that load_data reads once from a
 * binary file. Each definition holds a frame size, an origin, textures, named sequences of grid
 * frames, and helper shapes whose values can vary by sequence and frame. An instance keeps its own
 * sequence and fractional frame time, which update advances by frame time and wraps or clamps.
 * Callers map their own enum ids to sequence and helper indices, then query helper positions and
 * rectangles, which mirror on horizontal flip.
 */
namespace princess_xna {
	using System.Collections.Generic;
	using System.IO;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

	public class sprite_t : shape_t {
		public const bool y_check_true = true;
		public const bool y_check_false = false;

		public const bool clear_origin = true;

		#region sprite_data_t
		/// <summary>
		/// tex_x and tex_y are grid cell coordinates inside texture tex_idx, not pixels.
		/// </summary>
		public class frame_data_t {
			public byte tex_idx;
			public byte tex_x;
			public byte tex_y;
		}

		public enum seq_flag_t {
			none = 0,
			looped = 1,
		}

		public class seq_data_t {
			public string name;
			public uint flags;
			public float frame_rate;
			public frame_data_t[] frames;
		}

		public enum helper_shape_t {
			tag = 0,
			pos,
			circle,
			square
		}

		public class helper_param_t {
			public bool active;
			public Vector2 pos;
			public Vector2 size;
		}

		public enum helper_level_t {
			sprite = 0,
			seq,
			frame
		}

		/// <summary>
		/// Indexed as [sequence][frame]. For sprite level both sizes are 1, for seq level each
		/// inner array has one entry, and for frame level there is one entry per frame.
		/// </summary>
		public class helper_data_t {
			public string name;
			public helper_shape_t shape;
			public helper_level_t level;
			public helper_param_t[][] hparams;
		}

		/// <summary>
		/// One instance per sprite name is shared by every sprite_t of that name, including the
		/// id-to-index tables.
		/// </summary>
		public class data_t {
			public int frame_width;
			public int frame_height;
			public Vector2 origin;
			public string[] tex_names;
			public Texture2D[] texs;
			public seq_data_t[] seqs;
			public int[] seq_id_to_idx;

			public helper_data_t[] helpers;
			public int[] helper_id_to_idx;

			/// <summary>
			/// Reads sizes and origin, then the texture names, then each sequence with its frames
			/// as three bytes, then the helpers. Each helper holds a count of parameter lists, each
			/// with its own count of entries. With zero helpers, helpers stays null.
			/// </summary>
			public void read(BinaryReader reader) {
				frame_width = reader.ReadInt32();
				frame_height = reader.ReadInt32();
				origin = Vector2.Zero;
				origin.X = reader.ReadSingle();
				origin.Y = reader.ReadSingle();

				int num_texs = reader.ReadInt32();
				tex_names = new string[num_texs];
				texs = new Texture2D[num_texs];
				for (int i = 0; i < num_texs; i++) {
					tex_names[i] = reader.ReadString();
				}

				int num_seqs = reader.ReadInt32();
				seqs = new seq_data_t[num_seqs];
				for (int i = 0; i < num_seqs; i++) {
					seq_data_t seq = seqs[i] = new seq_data_t();
					seq.name = reader.ReadString();
					seq.flags = reader.ReadUInt32();
					seq.frame_rate = reader.ReadSingle();
					int num_frames = reader.ReadInt32();
					seq.frames = new frame_data_t[num_frames];
					for (int j = 0; j < num_frames; j++) {
						frame_data_t frame = seq.frames[j] = new frame_data_t();
						frame.tex_idx = reader.ReadByte();
						frame.tex_x = reader.ReadByte();
						frame.tex_y = reader.ReadByte();
					}
				}

				int num_helpers = reader.ReadInt32();
				if (num_helpers > 0) {
					helpers = new helper_data_t[num_helpers];
					for (int i = 0; i < num_helpers; i++) {
						helper_data_t hp = helpers[i] = new helper_data_t();
						hp.name = reader.ReadString();
						hp.shape = (helper_shape_t)reader.ReadInt32();
						hp.level = (helper_level_t)reader.ReadInt32();
						int num_seqs_or_zero = reader.ReadInt32();
						hp.hparams = new helper_param_t[num_seqs_or_zero][];
						for (int j = 0; j < num_seqs_or_zero; j++) {
							int num_frames_or_zero = reader.ReadInt32();
							hp.hparams[j] = new helper_param_t[num_frames_or_zero];
							for (int k = 0; k < num_frames_or_zero; k++) {
								helper_param_t hparm = hp.hparams[j][k] = new helper_param_t();
								hparm.active = reader.ReadBoolean();
								hparm.pos = Vector2.Zero;
								hparm.pos.X = reader.ReadSingle();
								hparm.pos.Y = reader.ReadSingle();
								hparm.size = Vector2.Zero;
								hparm.size.X = reader.ReadSingle();
								hparm.size.Y = reader.ReadSingle();
							}
						}
					}
				}
			}

			/// <summary>
			/// Fills texs from filesys_t.load_tex, so a cached group texture or an asset from the
			/// current content manager is used.
			/// </summary>
			public void load_texs() {
				for (int i = 0; i < texs.Length; i++) {
					texs[i] = filesys_t.gi.load_tex(tex_names[i]);
				}
			}
		}
		#endregion

		private static Dictionary<string, data_t> sprite_data;

		private data_t data;
		private bool y_check;

		private int seq_id;
		private int seq_idx;
		private seq_data_t seq;
		/// <summary>
		/// Measured in frames: its integer part is the current frame index.
		/// </summary>
		private float seq_time;
		private bool seq_finished;

		public enum effect_t {
			none = 0,
			flash_then_tint,
		}
		private effect_t effect;
		private uint effect_phase;
		private uint effect_cnt;
		private Color effect_color;

		/// <summary>
		/// The file holds name-then-data records back to back, and an empty name marks the end. A
		/// repeated name replaces the earlier entry.
		/// </summary>
		public static void load_data() {
			sprite_data = new Dictionary<string, data_t>();
			BinaryReader reader = filesys_t.gi.open("content/sprites.dat");
			while (true) {
				string name = reader.ReadString();
				if (name.Length == 0) break;
				data_t sprite = new data_t();
				sprite.read(reader);
				sprite_data[name] = sprite;
			}
			filesys_t.gi.close(reader);
		}

		/// <summary>
		/// load_data must have run first. Textures are fetched again on every construction, using
		/// whatever content manager filesys_t has current at that moment.
		/// </summary>
		public sprite_t(string file_name, renderer_t.layer_t layer, bool iy_check = false)
			: base(layer) {
			load_texs(file_name);
			data = sprite_data[file_name];
			y_check = iy_check;

			// seq_id stays -1 until set_seq_by_id is called; until then the first sequence plays.
			seq_id = -1;
			seq_idx = 0;
			seq = data.seqs[0];
			seq_time = 0.0f;
			seq_finished = false;

			effect = effect_t.none;
			effect_color = Color.TransparentBlack;
		}

		public override void dispose() {
			base.dispose();
		}
		
		public static void load_texs(string file_name) {
			data_t sprite = sprite_data[file_name];
			sprite.load_texs();
		}

		public float get_frame_width() {
			return data.frame_width;
		}
		
		public float get_frame_height() {
			return data.frame_height;
		}
		
		private Vector2 get_origin() {
			return data.origin;
		}

		public int get_seq_id() {
			return seq_id;
		}

		public int get_seq_idx() {
			return seq_idx;
		}

		public bool is_seq_finished() {
			return seq_finished;
		}

		public void set_frame_idx(int frame_idx) {
			seq_time = frame_idx;
		}

		public uint get_frame_idx() {
			return (uint)seq_time;
		}

		/// <summary>
		/// Runs once per sprite definition, since later calls return early. Ids beyond the names
		/// given stay -1, and the names array may not be longer than the sequence count.
		/// </summary>
		public void set_seq_ids(string[] seq_names) {
			if (data.seq_id_to_idx != null) return;
			int n = data.seqs.Length;
			data.seq_id_to_idx = new int[n];
			for (int i = 0; i < n; i++) {
				data.seq_id_to_idx[i] = -1;
			}

			for (int id = 0; id < seq_names.Length; id++) {
				int idx;

				for (idx = 0; idx < n; idx++) {
					if (seq_names[id] == data.seqs[idx].name) break;
				}

				// A name that matches no sequence leaves idx equal to n, one past the last index.
				data.seq_id_to_idx[id] = idx;
			}
		}

		/// <summary>
		/// Looks up the shared id table, so set_seq_ids must have been called for this sprite
		/// definition first.
		/// </summary>
		public void set_seq_by_id(int iseq_id) {
			seq_id = iseq_id;
			seq_idx = data.seq_id_to_idx[seq_id];
			set_seq_by_idx(seq_idx);
		}
		
		public void set_seq_by_idx(int iseq_idx) {
			seq_idx = iseq_idx;
			seq = data.seqs[seq_idx];
			seq_time = 0.0f;
			seq_finished = false;
		}

		public void set_random_seq() {
			int idx = seq_idx;
			while (idx == seq_idx) {
				idx = math_hlp_t.rand_range_i(0, data.seqs.Length);
			}
			set_seq_by_idx(idx);
		}
		
		public void set_seq_random_frame_idx() {
			seq_time = math_hlp_t.rand_range_f(
				0, seq.frames.Length - 1 / 60.0f);
		}

		/// <summary>
		/// Unlike set_seq_ids, this rebuilds the shared table on every call. It follows the same
		/// rules for unmatched names and sizes.
		/// </summary>
		public void set_helper_ids(string[] helper_names) {
			int n = data.helpers.Length;
			data.helper_id_to_idx = new int[n];
			for (int i = 0; i < n; i++) {
				data.helper_id_to_idx[i] = -1;
			}

			for (int id = 0; id < helper_names.Length; id++) {
				int idx;

				for (idx = 0; idx < n; idx++) {
					if (helper_names[id] == data.helpers[idx].name) break;
				}

				data.helper_id_to_idx[id] = idx;
			}
		}

		public bool is_helper_active(int helper_id) {
			helper_param_t param = get_helper_param(helper_id);
			return param.active;
		}

		public Vector2 get_sl_helper_pos(int helper_id) {
			Vector2 hpos = get_helper_rel_pos(helper_id);
			hpos += pos;
			from_sl_pos(ref hpos);
			return hpos;
		}

		public Vector2 get_sm_helper_pos(int helper_id) {
			Vector2 hpos = get_helper_rel_pos(helper_id);
			hpos += pos;
			from_sm_pos(ref hpos);
			return hpos;
		}

		/// <summary>
		/// Gives the helper offset from the sprite position, with X negated when flipped.
		/// </summary>
		public Vector2 get_helper_rel_pos(int helper_id) {
			helper_param_t param = get_helper_param(helper_id);
			Vector2 ppos = param.pos;
			if (flip_h) ppos.X = -ppos.X;
			return ppos;
		}
		
		/// <summary>
		/// Flipping mirrors the rectangle about the sprite position. For pos.X 100, offset 10 and
		/// width 20, the range is 110 to 130 unflipped and 70 to 90 flipped.
		/// </summary>
		public void get_sl_helper_rect(int helper_id, out Vector2 start, out Vector2 end) {
			helper_param_t param = get_helper_param(helper_id);

			start = new Vector2(); end = new Vector2();
			if (!get_flip_h()) {
				start.X = pos.X + param.pos.X;
				end.X = start.X + param.size.X;
			} else {
				end.X = pos.X - param.pos.X;
				start.X = end.X - param.size.X;
			}
			start.Y = pos.Y + param.pos.Y;
			end.Y = start.Y + param.size.Y;

			from_sl_pos(ref start);
			from_sl_pos(ref end);
		}

		/// <summary>
		/// Chooses the parameter entry by helper level: [0][0] for sprite, [seq_idx][0] for seq,
		/// and [seq_idx][current frame] for frame.
		/// </summary>
		private helper_param_t get_helper_param(int helper_id) {
			int idx = data.helper_id_to_idx[helper_id];
			helper_data_t hp = data.helpers[idx];

			int seq_or_zero = 0;
			if (hp.level != helper_level_t.sprite) {
				seq_or_zero = seq_idx;
			}

			int frame_or_zero = 0;
			if (hp.level == helper_level_t.frame) {
				frame_or_zero = (int)this.seq_time;
			}

			return hp.hparams[seq_or_zero][frame_or_zero];
		}

		public void start_effect(effect_t ieffect) {
			effect = ieffect;
			effect_phase = 0;
			effect_cnt = 0;
		}

		public void reset_effect() {
			effect = effect_t.none;
			effect_color = Color.TransparentBlack;
		}
		
		/// <summary>
		/// For example, a frame rate of 10 with a frame_dt of 1/60 adds 1/6 frame per call, so a
		/// 4-frame sequence ends after 24 calls.
		/// </summary>
		public void update() {
			seq_finished = false;
			seq_time += seq.frame_rate * game_t.frame_dt;
			if (seq_time >= seq.frames.Length) {
				seq_finished = true;
				// A looped sequence keeps the overshoot. Otherwise the time is pinned just below
				// the length so the last frame stays, and seq_finished keeps coming back true on
				// later calls.
				if ((seq.flags & (uint)seq_flag_t.looped) != 0) {
					seq_time -= seq.frames.Length;
				} else {
					seq_time = seq.frames.Length - 1.0f / 60.0f;
				}
			}

			// effect_cnt runs 85, 170, 255. On the next call the overshoot returns it to 255 and
			// phase 1 starts in the same call, dropping it to 170. Then it drops to 85, which ends
			// phase 1, and stays there.
			if (effect == effect_t.flash_then_tint) {
				if (effect_phase == 0) {
					effect_cnt += 85;
					if (effect_cnt > 255) {
						effect_cnt -= 85;
						effect_phase += 1;
					}
				} 
				if (effect_phase == 1) {
					effect_cnt -= 85;
					if (effect_cnt < 127) {
						effect_phase += 1;
					}
				}
				effect_color.R = (byte)effect_cnt;
				effect_color.G = (byte)effect_cnt;
				effect_color.B = (byte)effect_cnt;
			}
		}

		/// <summary>
		/// Skipped when hidden, and also, when y_check is set, when the frame's vertical span lies
		/// wholly outside the range from one screen height above the camera Y to two screen heights
		/// below it.
		/// </summary>
		public override void render() {
			if (!visible) return;

			if (y_check) {
				float y0 = pos.Y - data.origin.Y;
				float y1 = y0 + data.frame_height;
                float y0_world = camera_t.gi.get_pos().Y - game_t.scr_height;
				if (y1 < y0_world) return;
				float y1_world = camera_t.gi.get_pos().Y + game_t.scr_height + game_t.scr_height;
				if (y0 > y1_world) return;
			}

			SpriteEffects eff;
			Vector2 loc = data.origin;
			// With a horizontal flip, the origin is mirrored within the frame, because the drawn
			// image is mirrored but the origin is still measured from the frame's left edge.
			if (flip_h) {
				eff = SpriteEffects.FlipHorizontally;
				loc.X = data.frame_width - data.origin.X;
			} else {
				eff = SpriteEffects.None;
			}

			int frame_idx = (int)seq_time;
			frame_data_t frame = seq.frames[frame_idx];
			Texture2D tex = data.texs[frame.tex_idx];

			Rectangle subrect;
			subrect = new Rectangle();
			// Converts grid cells to pixels: with frame_width 64 and tex_x 3, the source X is 192.
			subrect.X = data.frame_width * frame.tex_x;
			subrect.Y = data.frame_height * frame.tex_y;
			subrect.Width = data.frame_width;
			subrect.Height = data.frame_height;

			Color col;
			col = new Color();
			// While an effect runs, its grey level replaces the sprite color and the alpha is
			// forced to 0.
			if (effect == effect_t.none) {
				col = color;
			} else {
				col = effect_color;
				col.A = 0;
			}

			renderer_t.gi.sprite_batch.Draw(
				tex,
				pos,
				subrect,
				col,
				rot,
				loc,
				scale,
				eff,
				0.0f);
		}
	}
}
