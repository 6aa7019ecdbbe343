/*
 * Central loader for game assets and raw data files, reached through the static instance gi that
 * the constructor sets. Assets load through cur_content, which is either a general ContentManager
 * that lives as long as this object or a per-level one that activate_level_content creates.
 * Textures loaded in groups are cached in texs along with the manager that produced them, and
 * sound effects from groups are cached in snd_effs. Level content is released in two steps:
 * start_deactivate_level_content, then finish_deactivate_level_content.
 */
namespace princess_xna {
	using System;
	using System.Collections.Generic;
	using System.IO;
	
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Media;
	using Microsoft.Xna.Framework.Storage;
	using Microsoft.Xna.Framework.Content;
	

	public class tex_group_t {
		[ContentSerializer]
		public Dictionary<string, Texture2D> items;
	}

	public class snd_eff_group_t {
		[ContentSerializer]
		public Dictionary<string, SoundEffect> items;
	}

	/// <summary>
	/// Only one instance is expected, because the constructor overwrites gi and game_t.gi must
	/// already exist to supply its Services.
	/// </summary>
	public class filesys_t {
		public static filesys_t gi;

		private ContentManager general_content;
		private ContentManager level_content;
		/// <summary>
		/// Keyed by asset name; each entry remembers its ContentManager so level-owned textures can
		/// be dropped without touching general ones.
		/// </summary>
		private Dictionary<string, content_tex_t> texs = new Dictionary<string, content_tex_t>();

		private Dictionary<string, SoundEffect> snd_effs = new Dictionary<string, SoundEffect>();

		private ContentManager cur_content;
		private bool deactivate_level_content;

		private class content_tex_t {
			public ContentManager content;
			public Texture2D tex;

			public content_tex_t(ContentManager icontent, Texture2D itex) {
				content = icontent;
				tex = itex;
			}
		}

		public filesys_t() { 
			gi = this;
			general_content = new ContentManager(game_t.gi.Services);
			general_content.RootDirectory = "content";
			cur_content = general_content;
			deactivate_level_content = false;
		}

		/// <summary>
		/// Does nothing while level content is already current. Otherwise it creates a fresh
		/// manager, so each level gets its own manager.
		/// </summary>
		public void activate_level_content() {
			if (cur_content == level_content) return;

			level_content = new ContentManager(game_t.gi.Services);
			level_content.RootDirectory = "content";
			cur_content = level_content;
		}

		/// <summary>
		/// Switches loading back to the general manager and nulls the level-owned cached textures,
		/// so load_tex stops returning them. The entries stay in texs with a null tex.
		/// </summary>
		public void start_deactivate_level_content() {
			if (deactivate_level_content) return;

			deactivate_level_content = true;
			cur_content = general_content;
			foreach (KeyValuePair<string, content_tex_t> kp in texs) {
				if (kp.Value.content == level_content) {
					kp.Value.tex = null;
				}
			}
		}

		/// <summary>
		/// Only acts after start_deactivate_level_content has run. It collects garbage and waits
		/// for finalizers both before and after disposing the level manager, then clears
		/// level_content.
		/// </summary>
		public void finish_deactivate_level_content() {
			if (!deactivate_level_content) return;

			deactivate_level_content = false;

			GC.Collect();
			GC.WaitForPendingFinalizers();
			level_content.Dispose();
			level_content = null;
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}
		
		/// <summary>
		/// Paths are resolved under the title's install location and opened read-only; pass the
		/// reader to close when done.
		/// </summary>
		public BinaryReader open(string file_name) {
			string full_path = Path.Combine(StorageContainer.TitleLocation, file_name);
			FileStream fh = System.IO.File.Open(full_path, FileMode.Open, FileAccess.Read);
			return new BinaryReader(fh);
		}

		public void close(BinaryReader reader) {
			reader.Close();
		}

		public Effect load_effect(string file_name) {
			return cur_content.Load<Effect>(file_name);
		}

		/// <summary>
		/// Later groups overwrite earlier entries that share a key. These effects are not tied to a
		/// manager and survive level deactivation.
		/// </summary>
		public void load_snd_eff_group(string file_name) {
			snd_eff_group_t eff_group = cur_content.Load<snd_eff_group_t>(file_name);
			foreach (KeyValuePair<string, SoundEffect> eff in eff_group.items) {
				snd_effs[eff.Key] = eff.Value;
			}
		}

		public void load_tex_group(string file_name) {
			tex_group_t tex_group = cur_content.Load<tex_group_t>(file_name);
			foreach (KeyValuePair<string, Texture2D> kp in tex_group.items) {
				// Records cur_content, so a group loaded while level content is active is dropped
				// by the next start_deactivate_level_content.
				texs[kp.Key] = new content_tex_t(cur_content, kp.Value);
			}
		}

		/// <summary>
		/// A cached group texture wins when it is still non-null. Otherwise the name is loaded
		/// through whichever manager is current.
		/// </summary>
		public Texture2D load_tex(string file_name) {
			content_tex_t ctex;
			if (texs.TryGetValue(file_name, out ctex)) {
				if (ctex.tex != null) return ctex.tex;
			}
			return cur_content.Load<Texture2D>(file_name);
		}

		/// <summary>
		/// Only serves effects already brought in by load_snd_eff_group; an unknown name throws
		/// from the dictionary indexer.
		/// </summary>
		public SoundEffect load_snd_eff(string file_name) {
			return snd_effs[file_name];
		}

		public SoundEffect load_msx(string file_name) {
			return cur_content.Load<SoundEffect>(file_name);
		}

		public Video load_video(string file_name) {
			return cur_content.Load<Video>(file_name);
		}

		public SpriteFont load_font(string file_name) {
			return cur_content.Load<SpriteFont>(file_name);
		}
	}
}
