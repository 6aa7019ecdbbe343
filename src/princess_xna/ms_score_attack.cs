/*
 * Runs the score attack menu screen. It shows one world at a time with three level medals, plus
 * the best score and next-medal target for the selected level, and lets the player page through
 * worlds and levels before launching the chosen one. The constructor builds the sprites, decides
 * whether score attack is unlocked and how far right paging may go, then calls set_world.
 * set_world picks the background and arrows and calls set_levels to lay out the medals and score
 * panel. update is a fade state machine: input is read only when no fade runs, and the end of a
 * fade-out either returns to the main menu or starts the level.
 */
using Microsoft.Xna.Framework.Audio;

namespace princess_xna
{
public class ms_score_attack_t : menu_screen_t
{

/// <summary>
/// Levels are numbered 1 to medal_num while the medal arrays are 0-based, which is why the code
/// pairs index i with level i + 1 and sel_level_idx - 1.
/// </summary>
const int   medal_num     = 3;
const int   score_bg_step = 150;
/// <summary>
/// The selected level's medal is drawn 10 units higher than the others.
/// </summary>
const int   medal_pos_y_sel   = 140;
const int   medal_pos_y_unsel = 150;

/// <summary>
/// Rows are indexed by world index and columns by background variant: 0 is basic, and 1 is extra,
/// which set_world chooses when all three levels have gold. There must be a row for every world
/// index the cursor can reach.
/// </summary>
static string[,] bg_names = 
    {
        {
        "score_attack/bg_tower_basic.spr",
        "score_attack/bg_tower_extra.spr"
        },
        {
        "score_attack/bg_cave_basic.spr",
        "score_attack/bg_cave_extra.spr"
        },
        {
        "score_attack/bg_waterfall_basic.spr",
        "score_attack/bg_waterfall_extra.spr"
        },
        {
        "score_attack/bg_tree_basic.spr",
        "score_attack/bg_tree_extra.spr"
        },
        {
        "score_attack/bg_temple_basic.spr",
        "score_attack/bg_temple_extra.spr"
        },
        {
        "score_attack/bg_new_york_basic.spr",
        "score_attack/bg_new_york_extra.spr"
        }
    };

/// <summary>
/// Static, so the cursor survives across screen instances and coming back from a level keeps the
/// last selection; sel_level_idx ranges 1 to 3.
/// </summary>
static int sel_world_idx    = 0;
static int sel_level_idx    = 1;

bool score_attack_unlocked;
/// <summary>
/// Highest world index that right paging may reach.
/// </summary>
int  selectable_world_idx;

/// <summary>
/// These flags tell update which transition to make once the fade-out completes.
/// </summary>
bool back_to_main;
bool start_level;

sprite_t        title_spr;
sprite_t        unlock_spr;
sprite_t        left_spr;
sprite_t        right_spr;
sprite_t        score_bg_spr;
sprite_number_t best_score_spr;
sprite_number_t target_score_spr;
sprite_t        target_medal_spr;

public ms_score_attack_t()
{
    gprogress_t.gi.clear_new_score_attack_unlocked();

    title_spr = new sprite_t( "score_attack/title.spr", 
        renderer_t.layer_t.ui_back,
        false );
    title_spr.set_sm_pos( 240.0f, 0.0f );

    unlock_spr = new sprite_t( "score_attack/unlock_msg.spr", 
        renderer_t.layer_t.ui_very_front,
        false );
    unlock_spr.set_pos( 640.0f, 360.0f );
    // Score attack counts as unlocked when the slot 0 medal of world 0 is anything but locked, or
    // when all levels are force-unlocked.
    score_attack_unlocked = 
        ( gprogress_t.gi.get_medal( 0, 0 ) != medal_id_t.locked );
    if ( game_t.gi.unlock_all_levels )
        score_attack_unlocked = true;
    unlock_spr.set_visible( !score_attack_unlocked );

    left_spr = new sprite_t( "page_left.spr", renderer_t.layer_t.ui_back, false );
    left_spr.set_sm_pos( 26.0f, 30.0f );
    right_spr = new sprite_t( "page_right.spr", renderer_t.layer_t.ui_back, false );
    right_spr.set_sm_pos( 454.0f, 30.0f );

    // medal_sprs is created by its field initializer, which runs before this constructor body, so
    // the array already exists here.
    for ( int i = 0; i < medal_num; ++i )
        medal_sprs[i] = new sprite_t( "large_medal.spr", 
            renderer_t.layer_t.ui_back, false );

    score_bg_spr = new sprite_t( "score_attack/score_bg.spr", 
        renderer_t.layer_t.ui_middle, false );

    best_score_spr = new sprite_number_t( 
        sprite_number_t.size_t.small,
        7,
        sprite_number_t.disp_t.dash_if_zero,
        renderer_t.layer_t.ui_front );

    target_score_spr = new sprite_number_t( 
        sprite_number_t.size_t.small,
        7,
        sprite_number_t.disp_t.dash_if_zero,
        renderer_t.layer_t.ui_front );

    target_medal_spr = new sprite_t( "small_medal.spr", 
        renderer_t.layer_t.ui_front, false );

    back_to_main = false;
    start_level  = false;

    if ( game_t.gi.unlock_all_levels )
    {
        selectable_world_idx = (int)world_id_t.num - 1;
    }
    else
    {
        // If the highest unlocked world (other than world 0) still has a locked slot 0 medal,
        // paging stops one world earlier; for example, highest 3 with slot 0 locked gives 2.
        selectable_world_idx = 
            gprogress_t.gi.get_highest_unlocked_world_idx(); 
        if ( 0 < selectable_world_idx && 
             gprogress_t.gi.get_medal( selectable_world_idx, 0 ) ==
             medal_id_t.locked )
        {
            selectable_world_idx--; 
        }
    }
    // When locked, the panel and arrows are hidden; the medals stay, and set_levels forces them to
    // sequence 0 at the unselected height.
    if ( !score_attack_unlocked )
    {
        left_spr.set_visible( false );
        right_spr.set_visible( false );
        score_bg_spr.set_visible( false );
        best_score_spr.set_visible( false );
        target_score_spr.set_visible( false );
        target_medal_spr.set_visible( false );
    }
    // Must run after selectable_world_idx is set, because set_world uses it for the right arrow's
    // visibility.
    set_world();

    game_t.gi.get_fade().start_fading_in();

} // constructor

/// <summary>
/// Releases every sprite the constructor created before the base screen is disposed.
/// </summary>
public override void dispose()
{
    title_spr.dispose();
    unlock_spr.dispose();
    left_spr.dispose();
    right_spr.dispose();
    for ( int i = 0; i < medal_num; ++i )
        medal_sprs[i].dispose();
    score_bg_spr.dispose();
    best_score_spr.dispose();
    target_score_spr.dispose();
    target_medal_spr.dispose();

    base.dispose();

} // dispose

/// <summary>
/// Returns the static cursor to the first world and level, so the next screen built starts there.
/// </summary>
static public void reset_progress()
{
    sel_world_idx = 0;
    sel_level_idx = 1;
}

void set_world()
{
    int bg_idx;
    // The extra background needs gold from get_medal on levels 1, 2 and 3, not from the score
    // attack medals.
    if ( gprogress_t.gi.get_medal( sel_world_idx, 1 ) == medal_id_t.gold &&
         gprogress_t.gi.get_medal( sel_world_idx, 2 ) == medal_id_t.gold &&
         gprogress_t.gi.get_medal( sel_world_idx, 3 ) == medal_id_t.gold )
    {
        bg_idx = 1;
    }
    else
    {
        bg_idx = 0;
    }
    set_bg_spr( bg_names[sel_world_idx,bg_idx] );
    title_spr.set_seq_by_idx( sel_world_idx );
    // Arrow visibility matches the paging bounds that update checks.
    left_spr.set_visible( sel_world_idx > 0 );
    right_spr.set_visible( sel_world_idx < selectable_world_idx );

    set_levels();
}

medal_id_t[] medals = new medal_id_t[medal_num];
sprite_t[]   medal_sprs = new sprite_t[medal_num];

void set_levels()
{
    for ( int i = 0; i < medal_num; ++i )
    {
        medals[i] = 
            gprogress_t.gi.get_score_attack_medal( sel_world_idx, i + 1 );

        // Each medal value owns two sequences: the even one is unselected, and the odd one (after
        // the increment below) is selected. For example, value 2 gives sequence 4, or 5 when
        // selected.
        int medal_idx = (int)medals[i] * 2; 

        float medal_pos_y;
        // i is 0-based while sel_level_idx is 1-based.
        if ( i == sel_level_idx - 1 )
        {
            best_score_spr.set_number( gprogress_t.gi.get_score( 
                sel_world_idx, sel_level_idx ) );

            medal_id_t next_medal;
            int target_score;
            // Given the current medal, this returns the next medal to earn and the score it needs.
            gprogress_t.gi.get_next_medal_score( sel_world_idx, sel_level_idx,
                medals[i], out next_medal, out target_score );

            target_score_spr.set_number( target_score );
            // The sequence is the offset from medal_id_t.black, so black maps to sequence 0.
            target_medal_spr.set_seq_by_idx( next_medal - medal_id_t.black );

            // Columns sit 160 apart starting at 80 (80, 240, 400), and the score panel follows the
            // selected one; for i = 1, the numbers go at x 232 and the small medal at 301.
            int base_x = 80 + i * 160;
            score_bg_spr.set_sm_pos( base_x, 212.0f );
            best_score_spr.set_pos( math_hlp_t.to_sm_pos( base_x - 84 + 76, 230.0f ) );
            target_score_spr.set_pos( math_hlp_t.to_sm_pos( base_x - 84 + 76, 250.0f ) );
            target_medal_spr.set_sm_pos( base_x - 84 + 145, 250.0f );

            medal_idx++;
            medal_pos_y = medal_pos_y_sel;
        }
        else
        {
            medal_pos_y = medal_pos_y_unsel;
        }

        // When locked, every medal shows sequence 0 at the unselected height, whatever is
        // selected.
        if ( !score_attack_unlocked )
        {
            medal_idx = 0;
            medal_pos_y = medal_pos_y_unsel;
        }
        medal_sprs[i].set_seq_by_idx( medal_idx );
        medal_sprs[i].set_sm_pos( 80 + i * 160, medal_pos_y );
    } // for all medals
} // set_levels

public override void update()
{
    base.update();

    fade_t fade = game_t.gi.get_fade();

    // A finished fade-in is stopped, so the next frame falls through to normal input.
    if ( fade.is_fading_in() )
    {
        if ( fade.is_faded_in() )
            fade.stop_fading();
    }
    else if ( fade.is_fading_out() )
    {
        if ( fade.is_faded_out() )
        {
            if ( back_to_main )
            {
                menu_t.gi.set_next_screen( menu_t.screen_id_t.main );
            }
            else if ( start_level )
            {
                // Order matters: music stops, the world and level are set, the menu is told to
                // come back to score attack afterwards, the state switches, and then progress is
                // saved.
                sound_t.gi.stop_music();
                game_t.gi.set_world_level( sel_world_idx, sel_level_idx );
                game_t.gi.set_next_menu_screen( menu_t.screen_id_t.score_attack );
                game_t.gi.set_next_state( game_state_t.level );
                save_load_t.gi.save();
            }
        }
    }
    else // normal update
    {
        // Back works even while score attack is locked; all other input needs it unlocked.
        if ( input_t.gi.is_pressed( input_id_t.menu_back ) )
        {
            back_to_main = true;
            menu_t.gi.play_sfx( menu_t.sfx_id_t.back );
            game_t.gi.get_fade().start_fading_out();
        }
        else if ( score_attack_unlocked )
        {
            // Page keys change the world but keep the current level index.
            if ( input_t.gi.is_pressed( input_id_t.menu_page_left ) )
            {
                if ( sel_world_idx > 0 )
                {
                    sel_world_idx--;
                    set_world();
                    menu_t.gi.play_sfx( menu_t.sfx_id_t.dir );
                }
            }
            else if ( input_t.gi.is_pressed( input_id_t.menu_page_right ) )
            {
                if ( sel_world_idx < selectable_world_idx )
                {
                    sel_world_idx++;
                    set_world();
                    menu_t.gi.play_sfx( menu_t.sfx_id_t.dir );
                }
            }
            else if ( input_t.gi.is_pressed( input_id_t.menu_left ) )
            {
                // Left from level 1 wraps to level 3 of the previous world, so set_world must
                // rebuild everything; at level 1 of world 0 nothing happens.
                if ( sel_level_idx == 1 && sel_world_idx > 0 )
                {
                    sel_world_idx--;
                    sel_level_idx = 3;
                    set_world();
                    menu_t.gi.play_sfx( menu_t.sfx_id_t.dir );
                }
                else if ( sel_level_idx > 1 )
                {
                    sel_level_idx--;
                    set_levels();
                    menu_t.gi.play_sfx( menu_t.sfx_id_t.dir );
                }
            }
            else if ( input_t.gi.is_pressed( input_id_t.menu_right ) )
            {
                // Mirror of the left case: level 3 wraps to level 1 of the next world, but only up
                // to selectable_world_idx.
                if ( sel_level_idx == 3 && sel_world_idx < selectable_world_idx )
                {
                    sel_world_idx++;
                    sel_level_idx = 1;
                    set_world();
                    menu_t.gi.play_sfx( menu_t.sfx_id_t.dir );
                }
                else if ( sel_level_idx < 3 )
                {
                    sel_level_idx++;
                    set_levels();
                    menu_t.gi.play_sfx( menu_t.sfx_id_t.dir );
                }
            }
            else if ( input_t.gi.is_pressed( input_id_t.menu_select ) )
            {
                // A level whose medal is locked ignores select, so no fade-out starts.
                if ( medals[sel_level_idx - 1] != medal_id_t.locked )
                {
                    start_level = true;
                    game_t.gi.get_fade().start_fading_out();
                }
            }
        } // if score attack unlocked

    } // update normal

} // update

} // class ms_score_attack_t

} // namespace princess_xna
