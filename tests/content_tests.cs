/*
 * Checks the game's content against the code that uses it, reading private data by reflection and
 * running real levels through the game_run helpers. The first test collects sprite file names from
 * three sources: quoted literals in the source files, the main menu's item names and the sprite
 * lists inside each level file. It then requires each name to be a key of the loaded sprite data.
 * The second test plays the first level of each world, then checks that sprite sequence and helper
 * tables are consistent and that some sprites are large enough. The third test plays all 24
 * levels, checking where Duke stands and how platforms are filed into grids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using princess_xna;
using Xunit;
using static princess_xna_tests.game_run;

namespace princess_xna_tests;

public class content_tests
{
    /// <summary>
    /// Reads sprite_t's private static sprite_data, keyed by sprite file name; each test here reads
    /// it only after start has built a game.
    /// </summary>
    static Dictionary<string, sprite_t.data_t> sprites() { return get<Dictionary<string, sprite_t.data_t>>(typeof(sprite_t), "sprite_data"); }

    /// <summary>
    /// Yields 24 (world, level) pairs, four levels for each of six worlds; for example, i 9 gives
    /// (2, 1).
    /// </summary>
    static IEnumerable<(int w, int l)> levels() { return Enumerable.Range(0, 24).Select(i => (i / 4, i % 4)); }

    // leaves the level for the menu, as the game does, so that the next can start
    static void leave() { game.set_next_state(game_state_t.menu); until(() => level_t.gi == null); }

    [Fact]
    public void every_sprite_named_in_src_or_a_level_is_in_sprites_dat()
    {
        start();
        string dir = AppContext.BaseDirectory;
        // Walks up from the test binary's folder to the first folder holding
        // src/princess_xna.csproj; if none exists, GetDirectoryName reaches null and Path.Combine
        // throws.
        while (!File.Exists(Path.Combine(dir, "src", "princess_xna.csproj")))
            dir = Path.GetDirectoryName(dir);
        var names = new SortedSet<string>();
        // Bounds the expansion below: a literal with a brace is formatted once for each number
        // from 1 to this private static count.
        int tips = (int)typeof(game_t).GetField("loading_tip_num", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Matches a quoted literal ending in .spr with no quote or backslash inside; groups 1 and
        // 3 catch a plus sign just before or after it, so "a" + "b.spr" is skipped.
        foreach (string cs in Directory.GetFiles(Path.Combine(dir, "src"), "*.cs", SearchOption.AllDirectories))
            foreach (Match m in Regex.Matches(File.ReadAllText(cs), @"(\+\s*)?""([^""\\]+\.spr)""(\s*\+)?"))
                if (m.Groups[1].Success || m.Groups[3].Success) // a piece of a name built at run time
                    continue;
                else if (m.Groups[2].Value.Contains("{"))
                    names.UnionWith(Enumerable.Range(1, tips).Select(i => string.Format(m.Groups[2].Value, i)));
                else
                    names.Add(m.Groups[2].Value);
        // Each main menu item gives two names, its _sel and _unsel variants under main/.
        foreach (string item in get<string[]>(typeof(ms_main_t), "item_names"))
            names.UnionWith(new[] { "main/" + item + "_sel.spr", "main/" + item + "_unsel.spr" });
        // Makes the test fail if the folder walk or the regex found nothing, instead of passing
        // with an empty set.
        Assert.Contains("duke/duke.spr", names);

        // The level reader is a private nested type, so each level file is read into a fresh
        // instance by invoking its read method, and the name of each entry in its sprs array is
        // collected.
        Type data_t = typeof(level_t).GetNestedType("data_t", BindingFlags.NonPublic);
        foreach (var (w, l) in levels())
        {
            object data = Activator.CreateInstance(data_t);
            using (var reader = new BinaryReader(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "content", world_desc_t.data[w].level_descs[l].level_name))))
                data_t.GetMethod("read").Invoke(data, new object[] { reader });
            foreach (object spr in get<Array>(data, "sprs"))
                names.Add(get<string>(spr, "name"));
        }
        // Fails if any collected name is not a key of the sprite data.
        Assert.DoesNotContain(names, n => !sprites().ContainsKey(n));
    }

    [Fact]
    public void sprites_have_the_sequences_helpers_and_frames_their_callers_ask_for()
    {
        start(trial: false);
        for (int w = 0; w < 6; w++) // duke, the hud and each world's monster name their sequences and helpers
        {
            play(w, 0);
            leave();
        }
        foreach (var (name, d) in sprites())
        {
            // An entry equal to seqs.Length, one past the last index, marks an id that was asked
            // for but not found; a sprite with no table passes.
            Assert.True(d.seq_id_to_idx == null || !d.seq_id_to_idx.Contains(d.seqs.Length), name + " lacks a sequence");
            Assert.True(d.helper_id_to_idx == null || !d.helper_id_to_idx.Contains(d.helpers.Length), name + " lacks a helper");
            // A sprite-level helper has one parameter row, and other helpers have one per
            // sequence; a frame-level helper needs a parameter for each frame of that sequence,
            // for example 6 for a 6-frame sequence, and the others need at least one.
            foreach (var h in d.helpers ?? new sprite_t.helper_data_t[0])
                for (int s = 0; s < (h.level == sprite_t.helper_level_t.sprite ? 1 : d.seqs.Length); s++)
                    Assert.True(h.hparams[s].Length >= (h.level == sprite_t.helper_level_t.frame ? d.seqs[s].frames.Length : 1), name + " " + h.name);
        }
        var duke = sprites()["duke/duke.spr"];
        int wall_jump = Array.FindIndex(duke.seqs, s => s.name == "wall_jump");
        // At least one frame of the wall_jump sequence must have the wall_jump_frame helper
        // active.
        Assert.Contains(duke.helpers.Single(h => h.name == "wall_jump_frame").hparams[wall_jump], p => p.active);

        // Each entry gives a minimum sequence count and a minimum frame count for the first
        // sequence; the medal counts follow medal_id_t.gold, and the score attack titles follow
        // the number of worlds.
        var counts = new (string spr, int seqs, int frames)[] {
            ("digits.spr", 1, 13), ("big_digits.spr", 1, 13), ("combo/combo_lost_digits.spr", 1, 11), // 0-9 - , /
            ("large_medal.spr", (int)medal_id_t.gold * 2 + 2, 1), ("small_medal.spr", (int)medal_id_t.gold - 1, 1),
            ("score_attack/title.spr", world_desc_t.data.Length, 1), ("hud/monster_icon.spr", 7, 1), // 6 = grey
            ("trophy_room/trophy.spr", 12, 1), ("trophy_room/desc.spr", 13, 1), ("kong/princess_speech.spr", 16, 1),
            ("combo/combo_small_num.spr", 10, 1), ("combo/combo_big_num.spr", 10, 1), ("combo/combo_num_big_flame.spr", 3, 1) };
        foreach (var (spr, seqs, frames) in counts)
        {
            Assert.True(sprites()[spr].seqs.Length >= seqs, spr);
            Assert.True(sprites()[spr].seqs[0].frames.Length >= frames, spr);
        }
    }

    [Fact]
    public void each_level_grounds_duke_and_files_its_platforms_by_grid()
    {
        start(trial: false);
        foreach (var (w, l) in levels())
        {
            play(w, l);
            string at = w + "/" + l;
            level_t.plat_t ground = get<level_t.coll_t>(duke_t.gi, "coll").plat;
            // Right after play, the platform Duke stands on must have the bottom flag set.
            Assert.True((ground.flags & (ushort)plat_flag_t.bottom) != 0, at);
            // That platform sits at y -120 or lower in magnitude and spans x 400, Duke's starting
            // x.
            Assert.True(ground.line_y >= -120 && ground.line_x0 <= 400 && ground.line_x1 >= 400, at);
            Assert.Equal(ground.line_y, duke_t.gi.get_pos().Y);
            // Grid i holds platforms with line_y in (-(i+1)*256, -i*256]: y -256 falls in grid 1
            // and y -300 in grid 1, while y 0 falls in grid 0.
            Array grids = get<Array>(level_t.gi, "grids");
            for (int i = 0; i < grids.Length; i++)
                foreach (level_t.plat_t p in get<level_t.plat_t[]>(grids.GetValue(i), "plats"))
                    Assert.True(p.line_y > -(i + 1) * 256 && p.line_y <= -i * 256, at + " grid " + i + " line " + p.line_y);
            Assert.DoesNotContain(null, get<level_t.plat_t[]>(level_t.gi, "plats"));
            // Ends each level before play starts the next one.
            leave();
        }
    }
}
