using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using princess_xna;
using Xunit;
using static princess_xna_tests.game_run;

namespace princess_xna_tests
{
    public class start_tests
    {
        [Fact]
        public void start_shows_the_logo_then_the_main_menu()
        {
            start();
            Assert.Equal(game_state_t.menu, state());
            Assert.IsType<ms_rennelor_logo_t>(screen());
            Assert.True(drawn("rennelor_logo_bg"));

            Assert.True(until(() => drawn("main/press_start")));
            Assert.IsType<ms_main_t>(screen());
            press(Keys.Space);
            Assert.True(until(() => drawn("main/story_sel")));
        }
    }
}
