/*
 * Fills the entire render target with one color by clearing the graphics device instead of drawing
 * geometry, so anything drawn earlier in the frame is wiped; render does nothing while the shape
 * is hidden.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using vec2 = Microsoft.Xna.Framework.Vector2;
using color = Microsoft.Xna.Framework.Graphics.Color;

namespace princess_xna {
public class bg_color_rect_t : shape_t {
    public bg_color_rect_t(Color icolor, renderer_t.layer_t layer) : base(layer) {
        color = icolor;
    }

    public override void render() {
        if (!visible) return;

        game_t.gi.GraphicsDevice.Clear(color);
    }
}

} // ns princess_xna
