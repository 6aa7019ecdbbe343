using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace princess_xna
{
    public class exc_game_t : Microsoft.Xna.Framework.Game
    {
        private System.Exception    exception;
        private SpriteBatch         batch;
        private SpriteFont          font;

        public exc_game_t(System.Exception i_exception)
        {
            GraphicsDeviceManager   graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = game_t.scr_width;
            graphics.PreferredBackBufferHeight = game_t.scr_height;

            exception = i_exception;

            Content.RootDirectory = "content";
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("debug_font");
        }

        protected override void Update(GameTime game_time)
        {
            base.Update(game_time);
        }

        protected override void Draw(GameTime game_time)
        {
            GraphicsDevice.Clear(Color.Black);
            Vector2 pos;
            // The text starts at the top-left of the title-safe area so that screens which crop
            // their edges still show the first characters.
            pos = new Vector2(GraphicsDevice.Viewport.TitleSafeArea.X,
                                  GraphicsDevice.Viewport.TitleSafeArea.Y);
            batch.Begin();
            batch.DrawString(font, exception.ToString(), pos, Color.White);
            batch.End();
            base.Draw(game_time);
        }
    }
}
