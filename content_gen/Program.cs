// Writes the placeholder content folder of princess_xna: sprites.dat, the .lvl levels,
// empty textures, texture/sound groups, sound/music/video durations, the sprite effect
// and the debug font.  Usage: dotnet run --project content_gen -- <output folder>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// Builds a content folder for princess_xna from tables in the code. DefineSprites fills the shared
/// sprs list with sprite records (size, origin, sequences and helper shapes). WriteSprites then
/// writes them, in that order, to sprites.dat, and WriteLevel writes a binary platform layout for
/// each world and level kind. Every other asset becomes a small text .xnb written by Text, whose
/// body is empty, a duration in seconds or a list of names, one per line. Main sets root from the
/// first argument before anything is written, and every file goes through Create under that root.
/// DefineSprites must run before WriteSprites and the texture loops, because they only read sprs.
/// </summary>
class Seq {
	/// <summary>
	/// A sequence lasts frames / rate seconds, which is how the duration notes below are worked
	/// out: for example, duke's idle has 8 frames at 8, so it lasts 1 s. loop is written as 1 or 0.
	/// </summary>
	public string name; public bool loop; public int frames; public float rate;
}

class Helper {
	/// <summary>
	/// level decides how many value sets WriteSprites writes: one for level 0, one per sequence for
	/// level 1, and one per frame of every sequence for level 2.
	/// </summary>
	public string name; public int shape; public int level; // shape: 0 tag, 1 pos, 2 circle, 3 square; level: 0 sprite, 1 seq, 2 frame
	public float x, y, w, h;
	/// <summary>
	/// Read only for level-2 helpers. For the other levels WriteSprites writes true in its place.
	/// </summary>
	public Func<int, int, bool> active = (s, f) => true; // frame level: (seq idx, frame idx)
}

class Spr {
	public string name, group; public int w, h; public float ox, oy;
	public List<Seq> seqs = new List<Seq>();
	public List<Helper> helpers = new List<Helper>();
	/// <summary>
	/// Drops the last four characters, the ".spr" extension, so "duke/duke.spr" gives "duke/duke".
	/// This is the texture asset name written into sprites.dat and used for the empty texture
	/// files.
	/// </summary>
	public string tex => name.Substring(0, name.Length - 4);
}

static class Program {
	/// <summary>
	/// Definition order is the order in sprites.dat and in each group's texture list.
	/// </summary>
	static readonly List<Spr> sprs = new List<Spr>();
	static string root;

	/// <summary>
	/// L makes a looping sequence with a default of 1 frame at rate 8. O makes a non-looping one
	/// with an explicit frame count and rate.
	/// </summary>
	static Seq L(string name, int frames = 1, float rate = 8) => new Seq { name = name, loop = true, frames = frames, rate = rate };
	static Seq O(string name, int frames, float rate) => new Seq { name = name, loop = false, frames = frames, rate = rate };
	/// <summary>
	/// Square is a sprite-level helper whose x, y offset and w, h size are given in the same units
	/// as the sprite. Pos leaves w and h at 0.
	/// </summary>
	static Helper Square(string name, float x, float y, float w, float h) => new Helper { name = name, shape = 3, level = 0, x = x, y = y, w = w, h = h };
	static Helper Pos(string name, float x, float y) => new Helper { name = name, shape = 1, level = 0, x = x, y = y };

	// adds a sprite; "c" origin = centre, "tl" = top left, otherwise explicit ox/oy
	static Spr S(string name, string group, int w, int h, float ox, float oy, params Seq[] seqs) {
		// If the name is already defined, the existing sprite is returned unchanged, so a later
		// call with another size, origin or sequences has no effect.
		Spr s = sprs.FirstOrDefault(p => p.name == name);
		if (s != null) return s;
		s = new Spr { name = name, group = group, w = w, h = h, ox = ox, oy = oy };
		// A sprite given no sequences gets a single looping 1-frame "default" sequence, so every
		// sprite writes at least one sequence.
		s.seqs.AddRange(seqs.Length > 0 ? seqs : new[] { L("default") });
		sprs.Add(s);
		return s;
	}
	/// <summary>
	/// The origin is the centre, found by integer division: a width of 255 gives ox 127.
	/// </summary>
	static Spr C(string name, string group, int w, int h, params Seq[] seqs) => S(name, group, w, h, w / 2, h / 2, seqs);
	/// <summary>
	/// A full 1280x720 screen image with its origin at the top left.
	/// </summary>
	static Spr Full(string name, string group) => S(name, group, 1280, 720, 0, 0);
	/// <summary>
	/// Appends a two-digit index to prefix, so Many("medal_", 12, ...) makes medal_00 to medal_11,
	/// in index order.
	/// </summary>
	static Seq[] Many(string prefix, int n, Func<string, Seq> mk) => Enumerable.Range(0, n).Select(i => mk(prefix + i.ToString("00"))).ToArray();

	static void DefineSprites() {
		// ---- general: loading, numbers, medals, pause, fail, summary
		C("loading.spr", "general", 256, 256, L("spin", 8, 12));
		// The tips are numbered from 01, giving tip_01 to tip_20.
		for (int i = 1; i <= 20; i++) C($"loading_tips/tip_{i:00}.spr", "general", 960, 160);
		S("digits.spr", "general", 20, 32, 0, 0, new Seq { name = "digits", loop = true, frames = 13, rate = 0 });
		S("big_digits.spr", "general", 48, 64, 0, 0, new Seq { name = "digits", loop = true, frames = 13, rate = 0 });
		C("large_medal.spr", "general", 160, 160, Many("medal_", 12, n => L(n)));   // medal id * 2 (+1 selected)
		C("small_medal.spr", "general", 48, 48, Many("medal_", 4, n => L(n)));     // next medal - 2
		S("fail/fail_bg.spr", "general", 1280, 720, 0, 0);
		// 5 monsters times 3 kinds makes 15 pairs, which is 30 full-screen summary backgrounds.
		foreach (string m in new[] { "octo", "skully", "water", "ghost", "kong" })
			foreach (string k in new[] { "suplex", "winged", "eclipse" }) {
				Full($"summary/bg_{m}_{k}.spr", "general");
				Full($"summary/bg_{m}_{k}_score.spr", "general");
			}
		Full("summary/bg_robot.spr", "general");
		Full("summary/bg_robot_score.spr", "general");
		C("summary/scrap_unlocked.spr", "general", 256, 96, L("blink", 2, 2));
		C("summary/trophy_unlocked.spr", "general", 256, 96, L("blink", 2, 2));
		C("pause/title.spr", "general", 400, 80);
		foreach (string it in new[] { "resume", "retry", "sfx", "music", "exit", "yes", "no" }) {
			C($"pause/{it}_sel.spr", "general", 280, 48);
			C($"pause/{it}_unsel.spr", "general", 280, 48);
		}
		foreach (string it in new[] { "off", "low", "med", "high" }) {
			C($"pause/{it}_sel.spr", "general", 80, 48);
			C($"pause/{it}_unsel.spr", "general", 80, 48);
		}
		C("pause/retry_sure.spr", "general", 560, 64);
		C("pause/exit_sure.spr", "general", 560, 64);

		// ---- menu screens
		Full("rennelor_logo_bg.spr", "menu");
		Full("main/bg.spr", "menu");
		C("main/press_start.spr", "menu", 480, 64, L("blink", 2, 2));
		C("main/new.spr", "menu", 96, 48, L("blink", 2, 2));
		foreach (string it in new[] { "story", "score_attack", "tutorial", "scrapbook", "trophies", "credits", "unlock", "reset", "exit" }) {
			C($"main/{it}_sel.spr", "menu", 360, 56);
			C($"main/{it}_unsel.spr", "menu", 360, 56);
		}
		Full("story_map/bg.spr", "menu");
		C("story_map/cursor.spr", "menu", 96, 96, L("pulse", 4, 8));
		C("story_map/lock.spr", "menu", 64, 64);
		Full("trophy_room/bg.spr", "menu");
		C("trophy_room/trophy.spr", "menu", 160, 160, Many("trophy_", 12, n => L(n)));
		C("trophy_room/locked.spr", "menu", 160, 160);
		C("trophy_room/cursor.spr", "menu", 192, 192, L("pulse", 4, 8));
		C("trophy_room/desc.spr", "menu", 800, 120, Many("desc_", 13, n => L(n)));   // 12 = hidden trophy
		foreach (string w in new[] { "tower", "cave", "waterfall", "tree", "temple", "new_york" }) {
			Full($"score_attack/bg_{w}_basic.spr", "menu");
			Full($"score_attack/bg_{w}_extra.spr", "menu");
		}
		// The origin is at the top centre (320, 0), not the middle, and there is one sequence for
		// each of the six worlds.
		S("score_attack/title.spr", "menu", 640, 96, 320, 0, Many("world_", 6, n => L(n)));
		C("score_attack/unlock_msg.spr", "menu", 640, 200);
		C("score_attack/score_bg.spr", "menu", 336, 96);
		C("page_left.spr", "menu", 64, 64, L("blink", 2, 2));
		C("page_right.spr", "menu", 64, 64, L("blink", 2, 2));
		Full("scrapbook/page_0.spr", "menu");
		Full("scrapbook/page_1.spr", "menu");
		foreach (string sc in new[] { "octo", "skull", "fish", "ghost", "robot", "kong", "paper", "ancientscrap" }) {
			S($"scrapbook/{sc}_sel.spr", "menu", 240, 200, 0, 0);
			S($"scrapbook/{sc}_unsel.spr", "menu", 240, 200, 0, 0);
			Full($"scrapbook/{sc}_zoom.spr", "menu");
		}
		S("scrapbook/noscrap_sel.spr", "menu", 240, 200, 0, 0);
		S("scrapbook/noscrap_unsel.spr", "menu", 240, 200, 0, 0);
		for (int i = 0; i < 4; i++) Full($"tutorial/page_{i}.spr", "menu");
		Full("upsell/upsell_bg.spr", "menu");
		for (int i = 1; i <= 8; i++) C($"upsell/upsell_{i}.spr", "menu", 800, 400);
		C("upsell/cant_buy.spr", "menu", 640, 200);

		// ---- duke (origin at the feet); order = duke_t.duke_seq_names
		Spr duke = S("duke/duke.spr", "duke", 128, 128, 64, 124,
			O("idle", 8, 8),            // 1 s
			O("idle_look", 12, 8),      // 1.5 s
			L("running", 8, 16),
			O("turning", 3, 20),        // 0.15 s
			L("jumping", 4, 10),
			O("twist_jumping", 8, 16),  // 0.5 s
			O("backflip", 8, 16),
			O("somersault", 8, 16),
			L("wall_stick", 4, 8),
			O("wall_jump", 5, 20),      // 0.25 s, launches on frame 3
			O("falling_start", 3, 12),  // 0.25 s
			L("falling", 4, 10),
			O("landing", 3, 15),        // 0.2 s
			L("ograb_fly", 4, 10),
			L("ograb_hold", 4, 8),
			O("lamenting", 12, 8),      // 1.5 s
			L("look_up", 4, 8));
		// Sequence index 9 is wall_jump in the 0-based list above, and frame 3 is its launch
		// frame, so this helper is active on exactly one frame. Inserting or reordering duke's
		// sequences means changing 9.
		duke.helpers.Add(new Helper { name = "wall_jump_frame", shape = 0, level = 2, active = (s, f) => s == 9 && f == 3 });
		S("duke/duke_wing_spread.spr", "duke", 384, 384, 192, 320, L("spread", 8, 12));

		// ---- level: hud, particles, combo
		C("hud/go.spr", "level", 512, 192, O("go", 10, 10));  // 1 s
		C("hud/tut_popup_1.spr", "level", 800, 480);
		C("hud/tut_popup_2.spr", "level", 800, 480);
		// The origin is near the bottom of the 420-px bar (16, 410), so the "top" point at y -400
		// lies 10 px below the image's top edge.
		S("hud/progress_bar.spr", "level", 32, 420, 16, 410).helpers.Add(Pos("top", 0, -400));
		C("hud/duke_icon.spr", "level", 48, 48);
		C("hud/monster_icon.spr", "level", 48, 48, Many("monster_", 7, n => L(n)));  // monster id, 6 = grey
		C("particle/hit.spr", "level", 192, 192, O("hit", 6, 12));
		S("particle/single_jump.spr", "level", 128, 64, 64, 64, O("puff", 6, 20));
		S("particle/double_jump.spr", "level", 128, 64, 64, 64, O("puff", 6, 20));
		C("particle/wall_jump.spr", "level", 64, 128, O("puff", 6, 20));
		S("particle/combo_floor.spr", "level", 256, 64, 128, 48, O("floor", 8, 16));
		S("particle/powerblast_small.spr", "level", 256, 256, 128, 192, O("blast", 10, 20));
		S("particle/powerblast_large.spr", "level", 384, 384, 192, 288, O("blast", 12, 20));
		S("particle/fiery_face.spr", "level", 256, 256, 128, 224, O("face", 16, 16));
		S("particle/dissipate.spr", "level", 256, 256, 128, 192, O("dissipate", 8, 16));
		S("particle/spiral.spr", "level", 192, 256, 96, 208, L("back", 8, 16), L("front", 8, 16));
		S("particle/combo_flame.spr", "level", 32, 64, 16, 56, L("flame", 8, 16));
		C("particle/combo_soot.spr", "level", 32, 32);
		// Makes flame_00 to flame_02, each 12 frames at rate 12, which is 1 s.
		S("combo/combo_num_big_flame.spr", "level", 96, 128, 48, 112, Many("flame_", 3, n => O(n, 12, 12))); // 1 s each
		S("combo/combo_small_num.spr", "level", 48, 64, 24, 56, Many("num_", 10, n => L(n)));
		S("combo/combo_big_num.spr", "level", 64, 96, 32, 88, Many("num_", 10, n => L(n)));
		C("combo/combo_lost_bg.spr", "level", 256, 96);
		C("combo/combo_lost_digits.spr", "level", 48, 64, new Seq { name = "digits", loop = true, frames = 11, rate = 0 });

		// ---- monsters (origin = monster position; hit squares centred on it, in screen px)
		Spr octo = C("octopus/octopus.spr", "tower", 256, 256, L("move", 8, 10), O("hit", 6, 12), L("fly_up", 4, 10));
		octo.helpers.AddRange(new[] { Square("hit_sq", -60, -60, 120, 120), Pos("grab_point", 0, 80) });
		Spr skull = C("skull/skull.spr", "cave", 192, 192, L("crawl", 8, 10), O("hit", 6, 12), O("jump", 4, 12), O("land", 4, 12));
		skull.helpers.AddRange(new[] { Square("hit_sq", -60, -60, 120, 120), Pos("grab_point", 0, 60) });
		Spr fish = C("fish/fish.spr", "waterfall", 256, 192, L("normal", 8, 10), O("disappear", 6, 12), L("hidden"),
			O("appear", 6, 12), O("hit", 6, 12), L("escape", 8, 10), L("fly_up", 4, 10));
		fish.helpers.AddRange(new[] { Square("hit_sq", -60, -60, 120, 120), Pos("grab_point", 0, 60) });
		Spr ghost = C("ghost/ghost.spr", "tree", 256, 256, L("move", 8, 10), O("hit", 6, 12), L("fly_up", 4, 10));
		ghost.helpers.AddRange(new[] { Square("hit_sq", -60, -60, 120, 120), Pos("grab_point", 0, 80) });
		Spr body = C("robot/robot_body.spr", "temple", 320, 320, L("move", 4, 8));
		body.helpers.AddRange(new[] { Pos("head_pos", 0, -140), Pos("jet_0", -110, 120), Pos("jet_1", -40, 150), Pos("jet_2", 40, 150), Pos("jet_3", 110, 120) });
		Spr head = C("robot/robot_head.spr", "temple", 192, 192, L("move", 4, 8), O("hit", 6, 12), L("fly_up", 4, 10));
		head.helpers.AddRange(new[] { Square("hit_sq", -60, -60, 120, 120), Pos("grab_point", 0, 70) });
		S("robot/robot_jet.spr", "temple", 64, 160, 32, 0, L("burn", 4, 16));
		Spr kong = C("kong/kong.spr", "new_york", 384, 384, L("move", 8, 10), O("hit", 6, 12), L("fly_up", 4, 10));
		kong.helpers.AddRange(new[] { Square("hit_sq", -80, -80, 160, 160), Pos("grab_point", 0, 120), Pos("princess_speech", 100, -200) });
		// Each of speech_00 to speech_15 has 4 frames at rate 2, giving the 2 s noted. The origin
		// is the bottom-left corner (0, 80).
		S("kong/princess_speech.spr", "new_york", 140, 80, 0, 80, Many("speech_", 16, n => O(n, 4, 2))); // 2 s; 8-15 flipped

		// ---- level backgrounds and platforms of each world
		foreach (string w in worlds) {
			// worlds is declared further down, but static field initializers run before Main, so
			// it is filled by the time DefineSprites runs. The deep background is 1440 + 720 =
			// 2160 px tall, with its origin 360 px down.
			S($"world_{w}/deep_bg.spr", w, 960, deep_bg_height + 720, 0, 360);
			S($"world_{w}/ground.spr", w, 960, 240, 0, 0);
			// The platform images are 2 * 260 = 520 px wide, in pixels, while plat_w is in game
			// units.
			S($"world_{w}/plat_left.spr", w, (int)(plat_w * 2), 48, 0, 0);
			S($"world_{w}/plat_right.spr", w, (int)(plat_w * 2), 48, 0, 0);
		}
		C("world_waterfall/bubble.spr", "waterfall", 32, 32, O("bubble", 8, 8));
		C("world_waterfall/line.spr", "waterfall", 16, 128, O("line", 6, 8));
	}

	/// <summary>
	/// This order decides the sprite folders, the level files and the level count printed at the
	/// end (6 worlds times 4 kinds).
	/// </summary>
	static readonly string[] worlds = { "tower", "cave", "waterfall", "tree", "temple", "new_york" };

	// ---- level layout (game units: x 0..480, y negative upward, ground line at 0)
	const int deep_bg_height = 1440;
	const float plat_w = 260;         // left platforms 0..260, right ones 220..480 (overlap 220..260)
	const float plat_step = 80;       // a single jump rises ~95 (+20 catch)
	static readonly int[] level_heights = { 10000, 10000, 11000, 12000 }; // story, score 1..3

	/// <summary>
	/// Writes one level. The deep background is sprite 0 and the ground is sprite 1. After them
	/// come alternating left and right platforms every 80 units up to 40 units below the height.
	/// Platforms are sorted into 256-unit height bands ("grids") so a band can be read without
	/// scanning the rest.
	/// </summary>
	static void WriteLevel(string file, string world, int height) {
		var plats = new List<(float x0, float x1, float y, int spr, ushort flags)>();
		var spr_list = new List<(string name, float x, float y, uint layer)>();
		spr_list.Add(($"world_{world}/deep_bg.spr", 0, 0, 0));
		// The ground is index 1 in spr_list, which the bottom platform on the next line refers to.
		spr_list.Add(($"world_{world}/ground.spr", 0, 0, 2));
		plats.Add((0, 480, 0, 1, 1));                       // bottom: not scored, can't drop through
		// For height 10000 the loop runs while k * 80 <= 9960, which is k = 1 to 124, so the
		// highest platform is at y -9920. For 11000 there are 137 platforms, and for 12000 there
		// are 149.
		for (int k = 1; k * plat_step <= height - 40; k++) {
			bool left = (k % 2) == 1;                        // first (y=-80) is left: Duke at x=400 snaps to the ground
			// Right platforms start at 480 - 260 = 220 and reach 480, so they overlap the left
			// ones between 220 and 260.
			float x0 = left ? 0 : 480 - plat_w, y = -k * plat_step;
			spr_list.Add(($"world_{world}/plat_{(left ? "left" : "right")}.spr", x0, y, 2));
			// The index is that of the sprite just added, so each platform refers to its own
			// image.
			plats.Add((x0, x0 + plat_w, y, spr_list.Count - 1, 0));
		}
		// Integer division: 10000 / 256 = 39, giving 40 bands, which reach down to y -10240 and
		// cover the top platform at -9920 (band 38).
		int grids_num = height / 256 + 1;
		using var bw = new BinaryWriter(Create(file));
		// The header order is: int height, float deep background height, int sprite count, then
		// each sprite as a length-prefixed string, two floats and a uint layer. After that come a
		// uint platform count, an int band count, and each band's platforms.
		bw.Write(height);
		bw.Write((float)deep_bg_height);
		bw.Write(spr_list.Count);
		foreach (var s in spr_list) { bw.Write(s.name); bw.Write(s.x); bw.Write(s.y); bw.Write(s.layer); }
		bw.Write((uint)plats.Count);
		bw.Write(grids_num);
		for (int g = 0; g < grids_num; g++) {
			// The ground at y 0 and a platform at -80 (80 / 256 = 0.31) both fall in band 0, while
			// -256 falls in band 1. Every platform lands in exactly one band.
			var gp = plats.Where(p => (int)Math.Floor(-p.y / 256) == g).ToList(); // line_y in (-(g+1)*256, -g*256]
			bw.Write(gp.Count);
			// flags is a ushort, so it takes 2 bytes, after the uint sprite index.
			foreach (var p in gp) { bw.Write(p.x0); bw.Write(p.x1); bw.Write(p.y); bw.Write((uint)p.spr); bw.Write(p.flags); }
		}
	}

	/// <summary>
	/// Each sprite record is: name, int size, float origin, an int 1 and the texture name, the
	/// sequences with their frames, and the helpers with their values. The list is ended by an
	/// empty string.
	/// </summary>
	static void WriteSprites() {
		using var bw = new BinaryWriter(Create("sprites.dat"));
		foreach (Spr s in sprs) {
			bw.Write(s.name);
			bw.Write(s.w); bw.Write(s.h); bw.Write(s.ox); bw.Write(s.oy);
			bw.Write(1); bw.Write(s.tex);
			bw.Write(s.seqs.Count);
			for (int si = 0; si < s.seqs.Count; si++) {
				Seq q = s.seqs[si];
				bw.Write(q.name); bw.Write(q.loop ? 1u : 0u); bw.Write(q.rate); bw.Write(q.frames);
				// Each frame is three bytes: 0, the frame index, and the sequence index capped at
				// 255.
				for (int f = 0; f < q.frames; f++) { bw.Write((byte)0); bw.Write((byte)f); bw.Write((byte)Math.Min(si, 255)); }
			}
			bw.Write(s.helpers.Count);
			foreach (Helper h in s.helpers) {
				bw.Write(h.name); bw.Write(h.shape); bw.Write(h.level);
				// Example: duke's wall_jump_frame is level 2, so it writes all 17 sequences, each
				// with its own frame count. That is 102 value sets in total, and only the one for
				// sequence 9, frame 3 has active true.
				int n_seqs = h.level == 0 ? 1 : s.seqs.Count;
				bw.Write(n_seqs);
				for (int si = 0; si < n_seqs; si++) {
					int n_frames = h.level == 2 ? s.seqs[si].frames : 1;
					bw.Write(n_frames);
					for (int f = 0; f < n_frames; f++) {
						// Every set repeats the same x, y, w and h. Only the active flag can
						// differ.
						bw.Write(h.level == 2 ? h.active(si, f) : true);
						bw.Write(h.x); bw.Write(h.y); bw.Write(h.w); bw.Write(h.h);
					}
				}
			}
		}
		// The empty name after the last sprite ends the list, so no sprite may have an empty name.
		bw.Write("");
	}

	/// <summary>
	/// Paths are relative to root. Missing folders are created, and File.Create overwrites an
	/// existing file.
	/// </summary>
	static FileStream Create(string rel) {
		string path = Path.Combine(root, rel);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		return File.Create(path);
	}

	/// <summary>
	/// The .xnb extension is added here. With using declarations, the writer is disposed before the
	/// stream, so the text is flushed before the file closes.
	/// </summary>
	static void Text(string asset, string text) {
		using var fs = Create(asset + ".xnb");
		using var sw = new StreamWriter(fs);
		sw.Write(text);
	}

	/// <summary>
	/// Invariant culture keeps '.' as the decimal separator in any locale, matching the invariant
	/// parse in the Content stub.
	/// </summary>
	static string F(double d) => d.ToString(CultureInfo.InvariantCulture);

	// ---- sounds (name -> seconds)
	static readonly (string, double)[] sfxs = {
		("sfx/game/duke_jump", 0.3), ("sfx/game/duke_double_jump", 0.4), ("sfx/game/duke_land", 0.2), ("sfx/game/duke_run", 0.5),
		("sfx/game/duke_wall_grab", 0.3), ("sfx/game/combo_lost", 1), ("sfx/game/laugh_1", 1.5), ("sfx/game/laugh_2", 1.5),
		("sfx/game/laugh_3", 1.5), ("sfx/game/laugh_4", 1.5), ("sfx/game/laugh_5", 1.5), ("sfx/game/laugh_ext_1", 2),
		("sfx/game/laugh_ext_2", 2), ("sfx/game/laugh_ext_3", 2), ("sfx/game/monster_hit_octo", 0.8), ("sfx/game/monster_hit_skull", 0.8),
		("sfx/game/monster_hit_fish", 0.8), ("sfx/game/monster_hit_ghost", 0.8), ("sfx/game/monster_hit_robot", 0.8), ("sfx/game/monster_hit_kong", 0.8),
		("sfx/menu/dir", 0.2), ("sfx/menu/activate", 0.4), ("sfx/menu/back", 0.3), ("sfx/menu/map_enter_scrap_zoom", 0.5),
		("sfx/menu/map_nav", 0.2), ("sfx/menu/map_wrong_way", 0.3), ("sfx/menu/level_start", 1), ("sfx/menu/scrap_page_turn", 0.4),
		("sfx/menu/trophy_dir", 0.2), ("sfx/menu/reset_done", 0.8), ("sfx/menu/summary_ching", 0.5), ("sfx/menu/summary_trophy", 1.5),
		("sfx/movie/wing_effect_1", 1), ("sfx/movie/wing_effect_2", 1), ("sfx/movie/suplex_one", 2.5), ("sfx/movie/suplex_two", 1.5),
		("sfx/movie/winged_ending_one", 2.5), ("sfx/movie/winged_ending_two", 2), ("sfx/movie/winged_ending_water", 2),
		("sfx/movie/eclipse_ending", 4), ("sfx/movie/eclipse_ending_water", 4.5), ("sfx/movie/generic_dive", 1.5),
		("sfx/movie/generic_eclipse", 1.5), ("sfx/movie/rock_ending_one", 8.5), ("sfx/movie/rock_ending_two", 22),
		("sfx/movie/rock_ending_three", 1.5),
	};

	// movie name, cut time (movie_desc_t.time), time of its last sound
	static readonly (string, double, double)[] movies = {
		("intro_scene", 0, 0), ("genericdive", 0, 1.6), ("genericeclipse", 0, 1.039),
		("octoentrance", 0, 0), ("octosuplex", 5.17, 3.5), ("octowinged", 5.47, 3.43), ("octoeclipse", 4.14, 0),
		("skullyentrance", 0, 0), ("skullysuplex", 5.14, 3.5), ("skullywinged", 5.54, 3.43), ("skullyeclipse", 4.14, 0),
		("waterentrance", 0, 0), ("watersuplex", 5.71, 3.97), ("waterwinged", 5.77, 3.43), ("watereclipse", 4.87, 0),
		("ghostentrance", 0, 0), ("ghostsuplex", 5.17, 3.5), ("ghostwinged", 5.51, 3.43), ("ghosteclipse", 4.24, 0),
		("robotentrance", 0, 0), ("robotsuplex", 0, 3.5), ("robotwinged", 0, 3.43), ("roboteclipse", 0, 0), ("robotoutro", 1.53, 31.166),
		("kongentrance", 0, 0), ("kongsuplex", 5.01, 3.5), ("kongdive", 0, 0), ("kongwinged", 5.51, 3.43), ("kongeclipse", 4.17, 0),
	};

	/// <summary>
	/// Writes sprites.dat, then the 24 levels, then the per-sprite textures and group lists, then
	/// sounds, music, movies, the effect and the font. It always returns 0; a failed write throws
	/// instead.
	/// </summary>
	static int Main(string[] args) {
		// Without an argument the output goes to "content", relative to the working directory.
		root = args.Length > 0 ? args[0] : "content";
		DefineSprites();
		WriteSprites();

		string[] level_kinds = { "story", "score_1", "score_2", "score_3" };
		// Writes files such as world_cave/cave_score_2.lvl, with the height from level_heights at
		// the same index as the kind.
		foreach (string w in worlds)
			for (int i = 0; i < 4; i++)
				WriteLevel($"world_{w}/{w}_{level_kinds[i]}.lvl", w, level_heights[i]);

		// textures (empty) and texture groups
		foreach (Spr s in sprs) Text(s.tex, "");
		// Each group file lists the textures of that group, one per line: for example, "tower"
		// holds octopus/octopus plus the four world_tower images, since world sprites use the
		// world as their group.
		foreach (var g in sprs.GroupBy(s => s.group))
			Text(g.Key, string.Join("\n", g.Select(s => s.tex).Distinct()) + "\n");

		// sounds, music, videos
		foreach (var (n, d) in sfxs) Text(n, F(d));
		// The group lists every sfx name in table order, one per line.
		Text("sfx_group", string.Join("\n", sfxs.Select(s => s.Item1)) + "\n");
		// Every track has a 4-second intro file and a 32-second loop file.
		foreach (string m in new[] { "menu", "tower", "cave", "water", "tree", "temple", "kong" }) {
			Text($"music/{m}_music_intro", "4");
			Text($"music/{m}_music_loop", "32");
		}
		Text("music/fail_music", "5");
		Text("music/won_music", "6");
		// At least 3.5 s, plus 1, rounded up to the next half second. For example, octosuplex:
		// max(5.17, 3.5) + 1 = 6.17, times 2 = 12.34, ceiling 13, halved gives 6.5. intro_scene
		// gives 4.5, and robotoutro gives 32.5.
		foreach (var (n, t, last) in movies)
			Text("movie/" + n, F(Math.Ceiling((Math.Max(Math.Max(t, last), 3.5) + 1) * 2) / 2)); // >= time and last sound, + ~1 s
		Text("movie/credits", "15");

		// The Content stub makes one effect pass per non-empty line, so this gives two passes.
		Text("sprite_eff", "pass_0\npass_1\n");
		Text("debug_font", "");

		Console.WriteLine($"{sprs.Count} sprites, {worlds.Length * 4} levels written to {Path.GetFullPath(root)}");
		return 0;
	}
}
