/*
 * Collects drawable shapes into per-layer lists and draws them each frame in a fixed order. Shapes
 * register themselves through set_shape_layer(). load() must run before render(), because render()
 * needs the sprite batch and effect that load() creates. render() issues up to three batches. The
 * first draws the level layers, offset by the camera. The second draws the movie layers with the
 * second effect pass. The third draws the HUD and UI layers. In loading mode only the fade and
 * loading layers are drawn.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace princess_xna
{
	public class renderer_t
	{
		public static renderer_t gi;
		
		public SpriteBatch sprite_batch=null;
				
		Effect		effect=null;
		int			pass_idx;
		
		/// <summary>
		/// Lower values are drawn later, so they appear in front. screen_trf_start and
		/// level_trf_end only mark the boundaries between the render loops and are never drawn.
		/// </summary>
		public enum layer_t
		{
			loading = 0,
			fade,
			ui_very_front,
			ui_front,
			ui_middle,
			ui_back,
			ui_bg,
			hud_top,
			hud_middle,
			hud_bg,
			
			warning,
			
			screen_trf_start,
			
			movie,
			movie_bg,
			
			level_trf_end,
			
			level_bg_ultimate_fg,
			level_bg_super_fg,
			
			duke_close,
			
			infront_of_monster,
			monster,
			
			duke_particle_infront,
			combo_num,
			
			combo_num_flame,
			duke,
			duke_particle_behind,	
			
			level_bg_plats,
			
			waterfall_anim,
			
			monster_front,
			monster_middle,
			monster_back,
			
			level_bg_tiles,
			
			monster_behind_bg,
			level_bg_deep_bg,
			
			num,
		};
		
		
		/// <summary>
		/// Background layers ordered from the deepest to the frontmost.
		/// </summary>
		public static layer_t[] layer_level_bg =
		{
			layer_t.level_bg_deep_bg,
			layer_t.level_bg_tiles,
			layer_t.level_bg_plats,
			layer_t.level_bg_super_fg,
			layer_t.level_bg_ultimate_fg,
		};
		
		/// <summary>
		/// One list per layer_t value; within a layer, shapes draw in the order they were added,
		/// because the batch is deferred.
		/// </summary>
		List<shape_t>[]		layers;
		
		GraphicsDeviceManager graphics;

		public renderer_t()
		{
			gi = this;
			graphics = new GraphicsDeviceManager (game_t.gi);
			graphics.PreferredBackBufferWidth = game_t.scr_width;
			graphics.PreferredBackBufferHeight = game_t.scr_height;
			graphics.PreferMultiSampling = false;
			graphics.SynchronizeWithVerticalRetrace = true;
			graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_Settings_NoDepthBuffer);
			
			layers = new List<shape_t>[(int)layer_t.num];
			for (int i=0; i<(int)layer_t.num; i++)
			{
				layers[i] = new List<shape_t>();
			}
			
			render_loading = false;
		}

        /// <summary>
        /// Turns off the automatic depth/stencil buffer; the sprite layers rely only on draw order.
        /// </summary>
        void graphics_Settings_NoDepthBuffer(object sender, PreparingDeviceSettingsEventArgs eventArgs)
        {
            eventArgs.GraphicsDeviceInformation.PresentationParameters.EnableAutoDepthStencil = false;
        }
		
		
		public void			load()
		{
			sprite_batch = new SpriteBatch (game_t.gi.GraphicsDevice);
			
			effect = filesys_t.gi.load_effect ("sprite_eff");
		}

		
		public void			set_shape_layer (shape_t shape, layer_t org_layer_idx, layer_t new_layer_idx)
		{
			// Passing layer_t.num for either argument skips that step, which lets the same call
			// only add a shape or only remove one.
			if (org_layer_idx < layer_t.num)
			{
				layers[(int)org_layer_idx].Remove (shape);
			}
			if (new_layer_idx < layer_t.num)
			{
				layers[(int)new_layer_idx].Add (shape);
			}
		}
		
		
		bool render_loading;
		
		public void set_render_loading (bool irender_loading)
		{
			render_loading = irender_loading;
		}
		
		public void			render()
		{
			Matrix mtx = Matrix.Identity;
			List<shape_t> cur_layer;
			
			if (!render_loading)
			{
			
			// shake rendering
			
			mtx.M42 = -camera_t.gi.get_pos().Y;
			
			batch_begin (mtx, 0);
			
			// The world pass runs from level_bg_deep_bg down to monster, stopping before
			// level_trf_end, and the batch matrix shifts everything up by the camera's Y.
			for (layer_t i=layer_t.level_bg_deep_bg; i>layer_t.level_trf_end; i=(layer_t)((int)i-1))
			{
				cur_layer = layers[(int)i];
				foreach (shape_t sh in cur_layer)
				{
					sh.render ();
				}
			}
			
			batch_end();
			
			
			// normal rendering
			
			mtx.M42 = 0;
			
			batch_begin (mtx, 1);
			// Movie layers use effect pass 1 and no camera offset.
			for (layer_t i=layer_t.movie_bg; i>=layer_t.movie; i=(layer_t)((int)i-1))
			{
				cur_layer = layers[(int)i];
				foreach (shape_t sh in cur_layer)
				{
					sh.render ();
				}
			}
			batch_end();
			 
			}
			
			batch_begin (mtx, 0);
			layer_t last_layer = layer_t.warning;
			// While loading, only the fade and loading layers are drawn, which skips the UI and
			// HUD.
			if (render_loading) last_layer = layer_t.fade;
			for (layer_t i=last_layer; i>=0; i=(layer_t)((int)i-1))
			{
				cur_layer = layers[(int)i];
				foreach (shape_t sh in cur_layer)
				{
					sh.render ();
				}
			}
			batch_end();
		}
		
		void	batch_begin (Matrix mtx, int ipass_idx)
		{
			// Stored so that batch_end ends the same effect pass that this call began.
			pass_idx = ipass_idx;

			sprite_batch.Begin (SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, mtx);
			effect.Begin();
			effect.CurrentTechnique.Passes[pass_idx].Begin();
		}
		
		void batch_end()
		{
			effect.CurrentTechnique.Passes[pass_idx].End();
			effect.End();
			sprite_batch.End();
		}
	};
}
