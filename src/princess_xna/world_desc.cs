/*
 * Builds a static table of the six worlds: each entry names its music assets, monster, intro
 * movie, outro movie rows and per-level descriptors with a level file and three scores.
 * Sound-effect lists and movie descriptors are built once as static fields and shared by reference
 * across worlds. get_medal_by_score turns a score into a medal against a level's thresholds.
 * gprogress_t builds all its medal, unlock, scrap and trophy logic on that call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace princess_xna
{
    public class world_desc_t
    {
        public string name;
        public string music_intro_name;
        public string music_loop_name;
        public monster_t.id_t monster_id;
        public movie_desc_t intro_movie;
        /// <summary>
        /// One row per ending; each row is a sequence of movies, and rows can differ in length, as
        /// the temple rows carry an extra final entry.
        /// </summary>
        public movie_desc_t[][] outro_movies;
        /// <summary>
        /// Index 0 holds the story level; gprogress_t treats indices 1 and up as score-attack
        /// levels.
        /// </summary>
        public level_desc_t[] level_descs;

        /// <summary>
        /// Static initializers run in textual order, so these arrays must stay above the movie
        /// descriptors that use them, and those above data; moved below, they would still be null
        /// when read. Each entry pairs a float with a sound asset path. msd_suplex is shared by the
        /// octopus, skull, ghost, robot and kong suplex movies.
        /// </summary>
        static movie_sfx_desc_t[] msd_suplex =
        {
            new movie_sfx_desc_t(0.0f, "sfx/movie/suplex_one"),
            new movie_sfx_desc_t(0.052f, "sfx/game/laugh_ext_2"),
            new movie_sfx_desc_t(3.5f, "sfx/movie/suplex_two")
        };

        /// <summary>
        /// msd_winged and msd_eclipse are shared the same way, by every world's winged and eclipse
        /// movie except the waterfall's.
        /// </summary>
        static movie_sfx_desc_t[] msd_winged =
        {
            new movie_sfx_desc_t(0.5f, "sfx/movie/winged_ending_one"),
            new movie_sfx_desc_t(3.43f, "sfx/movie/winged_ending_two")
        };

        static movie_sfx_desc_t[] msd_eclipse =
        {
            new movie_sfx_desc_t(0.0f, "sfx/movie/eclipse_ending")
        };

        /// <summary>
        /// Used only by md_generic_dive, which opens the second outro row of the first five worlds;
        /// new_york opens that row with md_kong_dive, which has no sound list.
        /// </summary>
        static movie_sfx_desc_t[] msd_generic_dive =
        {
            new movie_sfx_desc_t(1.6f, "sfx/movie/generic_dive")
        };

        /// <summary>
        /// Used only by md_generic_eclipse, which opens the third outro row of all six worlds.
        /// </summary>
        static movie_sfx_desc_t[] msd_generic_eclipse =
        {
            new movie_sfx_desc_t(1.039f, "sfx/movie/generic_eclipse"),
            new movie_sfx_desc_t(0.0f, "sfx/game/laugh_ext_2")
        };

        /// <summary>
        /// The waterfall variants keep the opening sound of the suplex and winged lists but swap
        /// the later one, and the eclipse one, for water assets.
        /// </summary>
        static movie_sfx_desc_t[] msd_fish_suplex =
        {
            new movie_sfx_desc_t(0.0f, "sfx/movie/suplex_one"),
            new movie_sfx_desc_t(3.97f, "sfx/movie/winged_ending_water")
        };

        static movie_sfx_desc_t[] msd_fish_winged =
        {
            new movie_sfx_desc_t(0.5f, "sfx/movie/winged_ending_one"),
            new movie_sfx_desc_t(3.43f, "sfx/movie/winged_ending_water")
        };

        static movie_sfx_desc_t[] msd_fish_eclipse =
        {
            new movie_sfx_desc_t(0.0f, "sfx/movie/eclipse_ending_water")
        };

        /// <summary>
        /// Used only by md_robot_outro, the one list with three entries spread across a long movie.
        /// </summary>
        static movie_sfx_desc_t[] msd_robot_outro =
        {
            new movie_sfx_desc_t(0.0f, "sfx/movie/rock_ending_one"),
            new movie_sfx_desc_t(8.933f, "sfx/movie/rock_ending_two"),
            new movie_sfx_desc_t(31.166f, "sfx/movie/rock_ending_three")
        };

        /// <summary>
        /// md_game_intro is the only public descriptor; the rest are private and reachable from
        /// outside only through data. It passes a null sound list, as do every entrance movie and
        /// md_kong_dive.
        /// </summary>
        public static movie_desc_t md_game_intro = new movie_desc_t("movie/intro_scene", 0.0f, null);
        static movie_desc_t md_generic_dive = new movie_desc_t("movie/genericdive", 0.0f, msd_generic_dive);
        static movie_desc_t md_generic_eclipse = new movie_desc_t("movie/genericeclipse", 0.0f, msd_generic_eclipse);

        static movie_desc_t md_octo_intro = new movie_desc_t("movie/octoentrance", 0.0f, null);
        static movie_desc_t md_octo_suplex = new movie_desc_t("movie/octosuplex", 5.17f, msd_suplex);
        static movie_desc_t md_octo_winged = new movie_desc_t("movie/octowinged", 5.47f, msd_winged);
        static movie_desc_t md_octo_eclipse = new movie_desc_t("movie/octoeclipse", 4.14f, msd_eclipse);

        static movie_desc_t md_skull_intro = new movie_desc_t("movie/skullyentrance", 0.0f, null);
        static movie_desc_t md_skull_suplex = new movie_desc_t("movie/skullysuplex", 5.14f, msd_suplex);
        static movie_desc_t md_skull_winged = new movie_desc_t("movie/skullywinged", 5.54f, msd_winged);
        static movie_desc_t md_skull_eclipse = new movie_desc_t("movie/skullyeclipse", 4.14f, msd_eclipse);

        static movie_desc_t md_fish_intro = new movie_desc_t("movie/waterentrance", 0.0f, null);
        static movie_desc_t md_fish_suplex = new movie_desc_t("movie/watersuplex", 5.71f, msd_fish_suplex);
        static movie_desc_t md_fish_winged = new movie_desc_t("movie/waterwinged", 5.77f, msd_fish_winged);
        static movie_desc_t md_fish_eclipse = new movie_desc_t("movie/watereclipse", 4.87f, msd_fish_eclipse);

        static movie_desc_t md_ghost_intro = new movie_desc_t("movie/ghostentrance", 0.0f, null);
        static movie_desc_t md_ghost_suplex = new movie_desc_t("movie/ghostsuplex", 5.17f, msd_suplex);
        static movie_desc_t md_ghost_winged = new movie_desc_t("movie/ghostwinged", 5.51f, msd_winged);
        static movie_desc_t md_ghost_eclipse = new movie_desc_t("movie/ghosteclipse", 4.24f, msd_eclipse);

        /// <summary>
        /// The robot suplex, winged and eclipse descriptors pass 0.0 as their float, where the
        /// other worlds' versions pass a nonzero value.
        /// </summary>
        static movie_desc_t md_robot_intro = new movie_desc_t("movie/robotentrance", 0.0f, null);
        static movie_desc_t md_robot_suplex = new movie_desc_t("movie/robotsuplex", 0.0f, msd_suplex);
        static movie_desc_t md_robot_winged = new movie_desc_t("movie/robotwinged", 0.0f, msd_winged);
        static movie_desc_t md_robot_eclipse = new movie_desc_t("movie/roboteclipse", 0.0f, msd_eclipse);
        /// <summary>
        /// One instance ends all three temple rows, so a change to it affects every temple ending.
        /// </summary>
        static movie_desc_t md_robot_outro = new movie_desc_t("movie/robotoutro", 1.53f, msd_robot_outro);

        static movie_desc_t md_kong_intro = new movie_desc_t("movie/kongentrance", 0.0f, null);
        static movie_desc_t md_kong_suplex = new movie_desc_t("movie/kongsuplex", 5.01f, msd_suplex);
        static movie_desc_t md_kong_dive = new movie_desc_t("movie/kongdive", 0.0f, null);
        static movie_desc_t md_kong_winged = new movie_desc_t("movie/kongwinged", 5.51f, msd_winged);
        static movie_desc_t md_kong_eclipse = new movie_desc_t("movie/kongeclipse", 4.17f, msd_eclipse);

        /// <summary>
        /// Indexed by world index, with the array length taken from world_id_t.num; C# requires the
        /// six initializers to match that constant. Every world lists its outro rows in the same
        /// order: suplex, then a dive movie plus winged, then generic eclipse plus eclipse. In
        /// every level the three numbers rise from left to right.
        /// </summary>
        public static world_desc_t[] data = new world_desc_t[(int)world_id_t.num]
{
        new world_desc_t(
                "tower",
                "music/tower_music_intro",
                "music/tower_music_loop",
                monster_t.id_t.octopus,
                md_octo_intro,
                new movie_desc_t[][]
                {
                    new movie_desc_t[] { md_octo_suplex },
                    new movie_desc_t[] { md_generic_dive, md_octo_winged },
                    new movie_desc_t[] { md_generic_eclipse, md_octo_eclipse }
                },
                new level_desc_t[]
                {
                    new level_desc_t("world_tower/tower_story.lvl", 500, 700, 900),
                    new level_desc_t("world_tower/tower_score_1.lvl", 750, 1250, 1700),
                    new level_desc_t("world_tower/tower_score_2.lvl", 800, 2000, 5000),
                    new level_desc_t("world_tower/tower_score_3.lvl", 2000, 5000, 9000)
                }),
        new world_desc_t(
                "cave",
                "music/cave_music_intro",
                "music/cave_music_loop",
                monster_t.id_t.skull,
                md_skull_intro,
                new movie_desc_t[][]
                {
                    new movie_desc_t[] { md_skull_suplex },
                    new movie_desc_t[] { md_generic_dive, md_skull_winged },
                    new movie_desc_t[] { md_generic_eclipse, md_skull_eclipse }
                },
                new level_desc_t[]
                {
                    new level_desc_t("world_cave/cave_story.lvl", 800, 1200, 1800),
                    new level_desc_t("world_cave/cave_score_1.lvl", 1000, 2200, 2800),
                    new level_desc_t("world_cave/cave_score_2.lvl", 1100, 2500, 6500),
                    new level_desc_t("world_cave/cave_score_3.lvl", 1750, 3500, 8200)
                }),
        new world_desc_t(
                "waterfall",
                "music/water_music_intro",
                "music/water_music_loop",
                monster_t.id_t.fish,
                md_fish_intro,
                new movie_desc_t[][]
                {
                    new movie_desc_t[] { md_fish_suplex },
                    new movie_desc_t[] { md_generic_dive, md_fish_winged },
                    new movie_desc_t[] { md_generic_eclipse, md_fish_eclipse }
                },
                new level_desc_t[]
                {
                    new level_desc_t("world_waterfall/waterfall_story.lvl", 1200, 2200, 3500),
                    new level_desc_t("world_waterfall/waterfall_score_1.lvl", 1000, 2500, 3700),
                    new level_desc_t("world_waterfall/waterfall_score_2.lvl", 1500, 4000, 9000),
                    new level_desc_t("world_waterfall/waterfall_score_3.lvl", 2500, 7000, 10000)
                }),
        new world_desc_t(
                "tree",
                "music/tree_music_intro",
                "music/tree_music_loop",
                monster_t.id_t.ghost,
                md_ghost_intro,
                new movie_desc_t[][]
                {
                    new movie_desc_t[] { md_ghost_suplex },
                    new movie_desc_t[] { md_generic_dive, md_ghost_winged },
                    new movie_desc_t[] { md_generic_eclipse, md_ghost_eclipse }
                },
                new level_desc_t[]
                {
                    new level_desc_t("world_tree/tree_story.lvl", 1000, 2500, 3400),
                    new level_desc_t("world_tree/tree_score_1.lvl", 1250, 5500, 8500),
                    new level_desc_t("world_tree/tree_score_2.lvl", 3000, 5500, 10500),
                    new level_desc_t("world_tree/tree_score_3.lvl", 6500, 10000, 15000)
                }),
        new world_desc_t(
                "temple",
                "music/temple_music_intro",
                "music/temple_music_loop",
                monster_t.id_t.robot,
                md_robot_intro,
                new movie_desc_t[][]
                {
                    new movie_desc_t[] { md_robot_suplex, md_robot_outro },
                    new movie_desc_t[] { md_generic_dive, md_robot_winged, md_robot_outro },
                    new movie_desc_t[] { md_generic_eclipse, md_robot_eclipse, md_robot_outro }
                },
                new level_desc_t[]
                {
                    new level_desc_t("world_temple/temple_story.lvl", 2000, 3000, 4000),
                    new level_desc_t("world_temple/temple_score_1.lvl", 2000, 5000, 8800),
                    new level_desc_t("world_temple/temple_score_2.lvl", 1800, 4000, 8500),
                    new level_desc_t("world_temple/temple_score_3.lvl", 6400, 10000, 16000)
                }),
        new world_desc_t(
                "new_york",
                "music/kong_music_intro",
                "music/kong_music_loop",
                monster_t.id_t.kong,
                md_kong_intro,
                new movie_desc_t[][]
                {
                    new movie_desc_t[] { md_kong_suplex },
                    new movie_desc_t[] { md_kong_dive, md_kong_winged },
                    new movie_desc_t[] { md_generic_eclipse, md_kong_eclipse }
                },
                new level_desc_t[]
                {
                    new level_desc_t("world_new_york/new_york_story.lvl", 2200, 4800, 9000),
                    new level_desc_t("world_new_york/new_york_score_1.lvl", 6000, 10000, 20000),
                    new level_desc_t("world_new_york/new_york_score_2.lvl", 4500, 10000, 20000),
                    new level_desc_t("world_new_york/new_york_score_3.lvl", 5500, 10000, 20000)
                })
};

        /// <summary>
        /// Stores each argument as given; the arrays are kept by reference, so shared movie and
        /// sound arrays are not copied.
        /// </summary>
        public world_desc_t(string iname,
                            string imusic_intro_name,
                            string imusic_loop_name,
                            monster_t.id_t imonster_id,
                            movie_desc_t iintro_movie,
                            movie_desc_t[][] ioutro_movies,
                            level_desc_t[] ilevel_descs)
        {
            name = iname;
            music_intro_name = imusic_intro_name;
            music_loop_name = imusic_loop_name;
            monster_id = imonster_id;
            intro_movie = iintro_movie;
            outro_movies = ioutro_movies;
            level_descs = ilevel_descs;
        }

        /// <summary>
        /// Looks the level up before testing the score, so out-of-range indices throw even for a
        /// zero score. A score of 0 is locked. Otherwise thresholds are tested from gold down, so
        /// rising limits are needed for silver and bronze to be reachable; any positive score under
        /// medal_limits[0] is black. Example: with limits 500, 700 and 900, a score of 800 misses
        /// gold but reaches silver, and 300 gives black.
        /// </summary>
        public static medal_id_t get_medal_by_score(int world_idx, int level_idx, int score)
        {
            level_desc_t level_desc = world_desc_t.data[world_idx].level_descs[level_idx];
            if (score == 0) return medal_id_t.locked;
            if (score >= level_desc.medal_limits[2]) return medal_id_t.gold;
            if (score >= level_desc.medal_limits[1]) return medal_id_t.silver;
            if (score >= level_desc.medal_limits[0]) return medal_id_t.bronze;
            return medal_id_t.black;
        }
    }
}
