/*
 * Serves as the base for every drawable shape: it holds the layer, colour, visibility, position,
 * scale, rotation and horizontal flip, and leaves render to subclasses. The constructor registers
 * the shape with the renderer and dispose unregisters it, both by asking the renderer to move it
 * between layers, with layer_t.num standing for no layer. The position setters translate game
 * coordinates into the stored pos, and the colour setters keep visibility in step with alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    public abstract class shape_t
    {
        protected bool visible;
        protected renderer_t.layer_t layer;
        protected Color color;

        protected Vector2 pos;
        protected Vector2 scale;
        protected float rot;
        protected bool flip_h;

        public abstract void render();
        public shape_t(renderer_t.layer_t ilayer)
        {
            layer = ilayer;
            visible = true;
            color = Color.White;

            pos.X = 0.0f;
            pos.Y = 0.0f;
            rot = 0.0f;
            scale.X = 1.0f;
            scale.Y = 1.0f;
            flip_h = false;

            renderer_t.gi.set_shape_layer(this, renderer_t.layer_t.num, layer);
        }
        public virtual void dispose()
        {
            renderer_t.gi.set_shape_layer(this, layer, renderer_t.layer_t.num);
        }
        public renderer_t.layer_t get_layer() { return layer; }

        public void set_visible(bool ivisible) { visible = ivisible; }
        public bool is_visible() { return visible; }

        public Color get_color() { return color; }

        public void set_pos(Vector2 ipos) { pos = ipos; }
        public void set_pos(float x, float y) { pos.X = x; pos.Y = y; }
        public void set_pos_x(float x) { pos.X = x; }
        public void set_pos_y(float y) { pos.Y = y; }

        public void set_sl_pos(Vector2 ipos) { set_sl_pos(ipos.X, ipos.Y); }
        /// <summary>
        /// sl coordinates are doubled and shifted right by brd_width only, while sm coordinates are
        /// also shifted down by brd_height; for example, (240, 60) in sl becomes (480 + brd_width,
        /// 120).
        /// </summary>
        public void set_sl_pos(float x, float y) { pos.X = x * 2.0f + game_t.brd_width; pos.Y = y * 2.0f; }
        public void set_sl_pos_y(float y) { pos.Y = y * 2.0f; }

        public void set_sm_pos(Vector2 ipos) { set_sm_pos(ipos.X, ipos.Y); }
        public void set_sm_pos(float x, float y) { pos.X = x * 2.0f + game_t.brd_width; pos.Y = y * 2.0f + game_t.brd_height; }
        public void set_sm_pos_y(float y) { pos.Y = y * 2.0f + game_t.brd_height; }

        /// <summary>
        /// These convert the caller's vector back to sl or sm coordinates in place; the parameter
        /// named pos hides the field, so the field is left unchanged.
        /// </summary>
        public void from_sl_pos(ref Vector2 pos) { pos.X = (pos.X - game_t.brd_width) / 2.0f; pos.Y = pos.Y / 2.0f; }
        public void from_sm_pos(ref Vector2 pos) { pos.X = (pos.X - game_t.brd_width) / 2.0f; pos.Y = (pos.Y - game_t.brd_height) / 2.0f; }

        public void set_rot(float irot) { if (rot != irot) rot = irot; }

        public void set_scale(float iscale_x, float iscale_y)
        {
            if (iscale_x == scale.X && iscale_y == scale.Y)
                return;
            scale.X = iscale_x; scale.Y = iscale_y;
        }
        public void set_flip_h(bool iflip_h) { if (flip_h != iflip_h) flip_h = iflip_h; }
        public bool get_flip_h() { return flip_h; }

        public void set_layer(renderer_t.layer_t ilayer)
        {
            // The old layer is saved before the field changes, so the renderer receives both the
            // old and the new layer.
            renderer_t.layer_t olayer = layer;
            layer = ilayer;
            renderer_t.gi.set_shape_layer(this, olayer, ilayer);
        }

        public void set_color(Color icolor)
        {
            color = icolor;
            // Alpha 0 hides the shape and any other alpha shows it, overriding an earlier
            // set_visible.
            set_visible(color.A != 0);
        }
        public void set_rgb(float r, float g, float b)
        {
            // The byte casts truncate, so 0.5 gives 127; set_rgb leaves alpha and visibility
            // unchanged.
            color.R = (byte)(r * 255.0f);
            color.G = (byte)(g * 255.0f);
            color.B = (byte)(b * 255.0f);
        }
        public void set_alpha(float a)
        {
            color.A = (byte)(a * 255.0f);
            set_visible(color.A != 0);
        }
        public void set_rgba(float r, float g, float b, float a)
        {
            color.R = (byte)(r * 255.0f);
            color.G = (byte)(g * 255.0f);
            color.B = (byte)(b * 255.0f);
            color.A = (byte)(a * 255.0f);
            set_visible(color.A != 0);
        }
    }
}
