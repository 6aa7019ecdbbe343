/*
 * The end-of-level summary screen: it picks a background for the world, level type and KO type,
 * builds hidden score, combo and medal sprites, then reveals them one step per half second with
 * sounds. update drives everything. While visible_state is below 5, update_visible advances the
 * reveal; after that, menu select starts a fade-out, and a completed fade-out saves progress and
 * moves the game to the movie state. The static gi points at the current instance from
 * construction until dispose.
 */
namespace princess_xna
{
    class summary_scr_t
    {
        /// <summary>
        /// Indexed [world id, level type, KO type]. Level type 0 (the first level) picks the plain
        /// backgrounds, and any other level picks the "_score" variants. The robot world uses one
        /// image for every KO type.
        /// </summary>
        string[,,]      summary_scr_bg_names = {
            {
                {
                    "summary/bg_octo_suplex.spr",
                    "summary/bg_octo_winged.spr",
                    "summary/bg_octo_eclipse.spr"
                },
                {
                    "summary/bg_octo_suplex_score.spr",
                    "summary/bg_octo_winged_score.spr",
                    "summary/bg_octo_eclipse_score.spr"
                }
            },
            {
                {
                    "summary/bg_skully_suplex.spr",
                    "summary/bg_skully_winged.spr",
                    "summary/bg_skully_eclipse.spr"
                },
                {
                    "summary/bg_skully_suplex_score.spr",
                    "summary/bg_skully_winged_score.spr",
                    "summary/bg_skully_eclipse_score.spr"
                }
            },
            {
                {
                    "summary/bg_water_suplex.spr",
                    "summary/bg_water_winged.spr",
                    "summary/bg_water_eclipse.spr"
                },
                {
                    "summary/bg_water_suplex_score.spr",
                    "summary/bg_water_winged_score.spr",
                    "summary/bg_water_eclipse_score.spr"
                }
            },
            {
                {
                    "summary/bg_ghost_suplex.spr",
                    "summary/bg_ghost_winged.spr",
                    "summary/bg_ghost_eclipse.spr"
                },
                {
                    "summary/bg_ghost_suplex_score.spr",
                    "summary/bg_ghost_winged_score.spr",
                    "summary/bg_ghost_eclipse_score.spr"
                }
            },
            {
                {
                    "summary/bg_robot.spr", 
                    "summary/bg_robot.spr", 
                    "summary/bg_robot.spr"
                },
                {
                    "summary/bg_robot_score.spr", 
                    "summary/bg_robot_score.spr", 
                    "summary/bg_robot_score.spr"
                }
            },
            {
                {
                    "summary/bg_kong_suplex.spr", 
                    "summary/bg_kong_winged.spr", 
                    "summary/bg_kong_eclipse.spr"
                },
                {
                    "summary/bg_kong_suplex_score.spr", 
                    "summary/bg_kong_winged_score.spr", 
                    "summary/bg_kong_eclipse_score.spr"
                }
            }
        };

        private sprite_t            bg_spr;

        private sprite_number_t     score_spr;
        private sprite_number_t     combo_spr;
        private sprite_number_t     slash_spr;
        private sprite_number_t     max_combo_spr;

        private sprite_t            medal_spr;

        private sprite_t            scrap_unlocked_spr;
        private sprite_t            trophy_unlocked_spr;

        /// <summary>
        /// Seconds between reveal steps.
        /// </summary>
        private float           summary_scr_visible_wait_time = 0.5f;

        public static summary_scr_t gi;

        /// <summary>
        /// Reveal progress: 1 shows the score, 2 the combos, 3 the medal, 4 any unlock markers, and
        /// 5 means waiting for input.
        /// </summary>
        private int             visible_state;
        private float           visible_wait_time;

        /// <summary>
        /// Indexed by the same medal index as the medal sprite; indices 0 and 1 have no laugh name.
        /// </summary>
        private string[] summary_scr_laugh_sfx_names = {
            null, null, "sfx/game/laugh_1", "sfx/game/laugh_2", "sfx/game/laugh_3", "sfx/game/laugh_4"
        };
        
        private sfx_t       ching_sfx;
        private sfx_t       medal_sfx;
        private sfx_t       trophy_sfx;

        public summary_scr_t()
        {
            gi = this;
            int     level_type = game_t.gi.get_level_idx() == 0 ? 0 : 1;
            string  bg_name = summary_scr_bg_names[(int)game_t.gi.get_world_id(),
                                                   level_type,
                                                   (int)game_t.gi.get_ko_type()];
            bg_spr = new sprite_t(bg_name, renderer_t.layer_t.ui_back, false);

            score_spr = new sprite_number_t(sprite_number_t.size_t.big, 7,
                                            sprite_number_t.disp_t.normal, renderer_t.layer_t.ui_middle);
            // The score's x position moves left by whole digit steps depending on its size. For
            // example, a score of 500 is placed at 374 - (3 * big_step + comma_step), and scores
            // of 100000 or more stay at 374.
            float   score_x = 374.0f;
            float   big_step = sprite_number_t.bd_x_steps[0];
            float   comma_step = sprite_number_t.bd_x_steps[11];
            if (game_t.gi.get_score() < 100)
            {
                score_x -= 4.0f * big_step + comma_step;
            }
            else if (game_t.gi.get_score() < 1000)
            {
                score_x -= 3.0f * big_step + comma_step;
            }
            else if (game_t.gi.get_score() < 10000)
            {
                score_x -= 2.0f * big_step;
            }
            else if (game_t.gi.get_score() < 100000)
            {
                score_x -= 1.0f * big_step;
            }
            score_spr.set_pos(score_x, 280.0f);
            score_spr.set_number(game_t.gi.get_score());
            score_spr.set_visible(false);

            combo_spr = new sprite_number_t(sprite_number_t.size_t.big, 3,
                                            sprite_number_t.disp_t.normal, renderer_t.layer_t.ui_middle);
            float   combo_x = 588.0f;
            // Below 10 the combo count moves two digit steps left, below 100 one step, otherwise
            // none.
            if (game_t.gi.get_highest_combo_cnt() < 10)
            {
                combo_x -= 2.0f * big_step;
            }
            else if (game_t.gi.get_highest_combo_cnt() < 100)
            {
                combo_x -= 1.0f * big_step;
            }
            combo_spr.set_pos(combo_x, 368.0f);
            combo_spr.set_number(game_t.gi.get_highest_combo_cnt());
            combo_spr.set_visible(false);

            slash_spr = new sprite_number_t(sprite_number_t.size_t.big, 1,
                                            sprite_number_t.disp_t.normal, renderer_t.layer_t.ui_middle);
            // The slash is placed at the combo number's end x, and the max combo number at the
            // slash's end x, so these three must be built in this order.
            slash_spr.set_pos(combo_spr.get_end_x(), 368.0f);
            slash_spr.set_special('/');
            slash_spr.set_visible(false);

            max_combo_spr = new sprite_number_t(sprite_number_t.size_t.big, 3,
                                                sprite_number_t.disp_t.normal, renderer_t.layer_t.ui_middle);
            float   max_combo_x = slash_spr.get_end_x();
            if (game_t.gi.get_max_combo_cnt() < 100)
            {
                max_combo_x -= 1.0f * big_step;
            }
            max_combo_spr.set_pos(max_combo_x, 368.0f);
            max_combo_spr.set_number(game_t.gi.get_max_combo_cnt());
            max_combo_spr.set_visible(false);

            medal_spr = new sprite_t("large_medal.spr", renderer_t.layer_t.ui_middle, false);
            medal_spr.set_sm_pos(412.0f, 115.0f);
            int medal_idx = (int)world_desc_t.get_medal_by_score((int)game_t.gi.get_world_id(), game_t.gi.get_level_idx(), game_t.gi.get_score());
            // The medal index selects every second sequence of the medal sprite: index 2 uses
            // sequence 4.
            medal_spr.set_seq_by_idx(medal_idx * 2);
            medal_spr.set_visible(false);

            scrap_unlocked_spr = new sprite_t("summary/scrap_unlocked.spr", renderer_t.layer_t.ui_middle, false);
            scrap_unlocked_spr.set_visible(false);
            scrap_unlocked_spr.set_sm_pos(140.0f, 220.0f);

            trophy_unlocked_spr = new sprite_t("summary/trophy_unlocked.spr", renderer_t.layer_t.ui_middle, false);
            trophy_unlocked_spr.set_visible(false);
            trophy_unlocked_spr.set_sm_pos(340.0f, 220.0f);

            ching_sfx = new sfx_t("sfx/menu/summary_ching", false);
            medal_sfx = new sfx_t(summary_scr_laugh_sfx_names[medal_idx], false);
            trophy_sfx = new sfx_t("sfx/menu/summary_trophy", false);

            // Starting at state 0 with a full wait makes the score appear after the first half
            // second.
            visible_state = 0;
            visible_wait_time = summary_scr_visible_wait_time;

            sound_t.gi.stop_music();
            sound_t.gi.start_music("music/won_music", "");

            fade_t fade = game_t.gi.get_fade();
            // The screen starts fully faded in with no fade running, so update begins in the
            // reveal branch rather than the fade-out branch.
            fade.set_faded_in();
            fade.stop_fading();
            
        }

        /// <summary>
        /// Releases every sprite and sound, stops music and sound effects, starts unloading the
        /// level content and clears gi.
        /// </summary>
        public void dispose()
        {
            bg_spr.dispose();
            score_spr.dispose();
            combo_spr.dispose();
            slash_spr.dispose();
            max_combo_spr.dispose();
            medal_spr.dispose();
            scrap_unlocked_spr.dispose();
            trophy_unlocked_spr.dispose();
            ching_sfx.dispose();
            medal_sfx.dispose();
            trophy_sfx.dispose();

            sound_t.gi.stop_music();
            sound_t.gi.stop_sfxs();
            filesys_t.gi.start_deactivate_level_content();

            summary_scr_t.gi = null;
        }


        public void update()
        {
            fade_t  fade = game_t.gi.get_fade();
            if (!fade.is_fading_out())
            {
                if (visible_state < 5)
                {
                    update_visible();
                }
                else
                {
                    // Select is only accepted once the reveal is complete.
                    if (input_t.gi.is_pressed(input_id_t.menu_select))
                    {
                        fade.start_fading_out();
                    }
                }
            }
            else
            {
                // After the fade-out the game stops the music, marks the movie place as summary,
                // queues the movie state and saves. In trial mode the upsell screen is queued
                // next, and ms_upsell_t is given the menu screen that would have followed.
                if (fade.is_faded_out())
                {
                    sound_t.gi.stop_music();
                    movie_t.gi.set_place(movie_t.place_t.summary);
                    game_t.gi.set_next_state(game_state_t.movie);
                    save_load_t.gi.save();
                    if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                    {
                        ms_upsell_t.set_next_menu_screen(game_t.gi.get_next_menu_screen());
                        game_t.gi.set_next_menu_screen(menu_t.screen_id_t.upsell);
                    }
                }
            }
        }

        private void update_visible()
        {
            // Both unlock sprites animate on every reveal step, even before they are shown.
            scrap_unlocked_spr.update();
            trophy_unlocked_spr.update();

            // Pressing select during states 0–2 jumps to state 3 with no wait, so the decrement
            // below fires in the same call and the state becomes 4. That shows the score, combos,
            // medal and unlocks at once, with no ching but with the medal sound.
            if (visible_state < 3)
            {
                if (input_t.gi.is_pressed(input_id_t.menu_select))
                {
                    visible_state = 3;
                    visible_wait_time = 0.0f;
                }
            }

            visible_wait_time -= game_t.frame_dt;
            if (visible_wait_time <= 0.0f)
            {
                visible_wait_time = summary_scr_visible_wait_time;
                visible_state++;

                // The >= checks let later states also show everything earlier, so skipped steps
                // still end up visible.
                if (visible_state >= 1)
                {
                    score_spr.set_visible(true);
                }

                if (visible_state >= 2)
                {
                    combo_spr.set_visible(true);
                    slash_spr.set_visible(true);
                    max_combo_spr.set_visible(true);
                }

                // The ching plays only for the score and combo steps.
                if (visible_state >= 1 && visible_state <= 2)
                {
                    ching_sfx.restart();
                }

                // The visibility check keeps the medal sound from replaying after the medal is
                // shown.
                if (visible_state >= 3 && !medal_spr.is_visible())
                {
                    medal_spr.set_visible(true);
                    medal_sfx.restart();
                }

                // Unlocks are checked only at state 4. The next step reaches 5, and update then
                // stops calling this method.
                if (visible_state == 4)
                {
                    bool    any_unlocked = false;

                    if (gprogress_t.gi.get_last_level_new_scrap())
                    {
                        scrap_unlocked_spr.set_visible(true);
                        // Each unlock sprite restarts at its first sequence when it is revealed.
                        scrap_unlocked_spr.set_seq_by_idx(0);
                        any_unlocked = true;
                    }

                    if (gprogress_t.gi.get_last_level_new_trophy())
                    {
                        trophy_unlocked_spr.set_visible(true);
                        trophy_unlocked_spr.set_seq_by_idx(0);
                        any_unlocked = true;
                    }

                    if (any_unlocked)
                    {
                        trophy_sfx.restart();
                    }
                }
            }
        }
    }
}
