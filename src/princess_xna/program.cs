/*
 * Runs the game, and if it throws, runs an exc_game_t built from the caught exception.
 */
namespace princess_xna
{
    static class program_t
    {
        static void Main()
        {
            try
            {
                using (game_t game = new game_t())
                    game.Run();
            }
            catch (System.Exception e)
            {
                using (exc_game_t game = new exc_game_t(e))
                    game.Run();
            }
        }
    }
}
