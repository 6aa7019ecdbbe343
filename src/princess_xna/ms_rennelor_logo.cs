/*
 * A menu screen that shows the logo background, fades in, holds for the base class's wait timer,
 * fades out and then asks the menu to switch to the main screen.
 */
namespace princess_xna
{
    public class ms_rennelor_logo_t : menu_screen_t
    {
        public ms_rennelor_logo_t() : base()
        {
            set_bg_spr("rennelor_logo_bg.spr");

            fade_t fade = game_t.gi.get_fade();
            fade.start_fading_in();
        }

        public override void dispose()
        {
            base.dispose();
        }

        public override void update()
        {
            base.update();

            fade_t  fade = game_t.gi.get_fade();

            // The shared fade object is polled each update. A finished fade-in is stopped so the
            // next branch can wait for the timer, and the switch happens only after the fade-out
            // completes.
            bool    go_to_main = false;
            if (fade.is_fading_in())
            {
                if (fade.is_faded_in())
                {
                    fade.stop_fading();
                    start_wait_timer();
                }
            }
            else if (!fade.is_fading_out())
            {
                if (wait_timer_finished())
                {
                    fade.start_fading_out();
                }
            }
            else if (fade.is_faded_out())
            {
                go_to_main = true;
            }

            if (go_to_main)
            {
                menu_t.gi.set_next_screen(menu_t.screen_id_t.main);
            }
        }
    }
}
