/*
 * Builds a w by h texture shaded between four corner colours: c0 top left, c1 top right, c2 bottom
 * left, c3 bottom right. When visible, it draws the texture stretched over the rectangle from
 * x0,y0 to x1,y1, tinted by the shape's colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace princess_xna
{
    public class color_rect_t : shape_t
    {
        private Texture2D tex;
        private Rectangle rect;

        public color_rect_t(int w, int h, Color c0, Color c1, Color c2, Color c3,
            int x0, int y0, int x1, int y1, renderer_t.layer_t layer)
            : base(layer)
        {
            tex = new Texture2D(game_t.gi.GraphicsDevice, w, h, 1, TextureUsage.None, SurfaceFormat.Color);
            Color[] data = new Color[w * h];

            for (int y = 0; y < h; y++)
            {
                // The fractions stop at (h-1)/h, so for h = 4 the rows use 0, 0.25, 0.5 and 0.75,
                // and the last row never reaches c2 or c3 exactly.
                Color c0i = Color.Lerp(c0, c2, (float)y / (float)h); 
                Color c1i = Color.Lerp(c1, c3, (float)y / (float)h); 
                for (int x = 0; x < w; x++)
                {
                    data[y * w + x] = Color.Lerp(c0i, c1i, (float)x / (float)w);
                }
            }
            tex.SetData(data);

            rect.X = x0;
            rect.Y = y0;
            // For example, x0 = 10 and x1 = 110 give a width of 100.
            rect.Width = x1 - x0;
            rect.Height = y1 - y0;
        }

        public override void dispose()
        {
            tex.Dispose();
            base.dispose();
        }

        public override void render()
        {
            if (!visible)
                return;

            renderer_t.gi.sprite_batch.Draw(tex, rect, color);
        }
    }
}
