/*
 * Keeps game audio state: a three-step volume scale for music and effects, effect instances
 * registered by other code, one-shot effects it creates itself, and a two-part music track with an
 * intro followed by a loop. Registered instances receive volume changes, pause, resume and stop
 * requests. One-shot effects are kept until update sees them stopped and disposes them. update has
 * to run every frame, because it is also what starts the loop part once the intro has ended.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using vec2 = Microsoft.Xna.Framework.Vector2;
using color = Microsoft.Xna.Framework.Graphics.Color;

namespace princess_xna {
public class sound_t {
    public const int volume_idx_max = 3;
    /// <summary>
    /// The volume index times this gives the instance volume: 0 is silent, 1 is about 0.33, 2 about
    /// 0.67 and volume_idx_max about 1.0.
    /// </summary>
    private const float volume_mul = 0.333333333f;

    public static sound_t gi;

    // --------

    private bool paused;
    /// <summary>
    /// One-shot effects created by play_sfx and removed by update once stopped; these are separate
    /// from sfx_insts, which other code adds and removes.
    /// </summary>
    List<sfx_t> sfxs = new List<sfx_t>();
    List<SoundEffectInstance> sfx_insts = new List<SoundEffectInstance>();

    // --------

    private int sfx_volume_idx;
    private int music_volume_idx;

    private SoundEffect music_intro;
    private SoundEffect music_loop;
    private SoundEffectInstance music_intro_inst;
    private SoundEffectInstance music_loop_inst;

    // --------

    public sound_t() {
        gi = this;

        paused = false;

        sfx_volume_idx = volume_idx_max;
        music_volume_idx = volume_idx_max;
    }

    public void dispose() {
        gi = null;
    }

    // --------

    public void add_sfx_inst(SoundEffectInstance sfx_inst) {
        // Registration applies the current effect volume, and later set_sfx_volume_idx calls reach
        // this instance too.
        sfx_inst.Volume = get_sfx_volume();
        sfx_insts.Add(sfx_inst);
    }

    public void rem_sfx_inst(SoundEffectInstance sfx_inst) {
        sfx_insts.Remove(sfx_inst);
    }

    public void stop_sfxs() {
        sfx_insts.ForEach(inst => inst.Stop());
    }

    // --------

    public void play_sfx(string name) {
        sfx_t sfx = new sfx_t(name, false);
        sfxs.Add(sfx);
        sfx.play();
    }

    // --------

    public void set_paused(bool ipaused) {
        paused = ipaused;
        if (paused) {
            sfx_insts.ForEach(inst => inst.Pause());

            if (music_intro_inst != null)
                music_intro_inst.Pause();

            if (music_loop_inst != null)
                music_loop_inst.Pause();

        } else {
            // Only instances still in the Paused state are resumed, so ones that finished or were
            // stopped during the pause stay silent.
            sfx_insts.ForEach(inst => {
                if (inst.State == SoundState.Paused)
                    inst.Play();
            });

            if (music_intro_inst != null && music_intro_inst.State == SoundState.Paused)
                music_intro_inst.Play();

            if (music_loop_inst != null && music_loop_inst.State == SoundState.Paused)
                music_loop_inst.Play();
        }
    }

    // --------

    private float get_music_volume() {
        return music_volume_idx * volume_mul;
    }

    private float get_sfx_volume() {
        return sfx_volume_idx * volume_mul;
    }

    // --------

    public int get_music_volume_idx() {
        return music_volume_idx;
    }

    public void set_music_volume_idx(int imusic_volume_idx) {
        music_volume_idx = imusic_volume_idx;
        if (music_intro_inst != null)
            music_intro_inst.Volume = get_music_volume();
        if (music_loop_inst != null)
            music_loop_inst.Volume = get_music_volume();
    }

    // --------

    public int get_sfx_volume_idx() {
        return sfx_volume_idx;
    }

    public void set_sfx_volume_idx(int isfx_volume_idx) {
        sfx_volume_idx = isfx_volume_idx;
        float sfx_volume = get_sfx_volume();
        sfx_insts.ForEach(inst => inst.Volume = sfx_volume);
    }

    // --------

    public void start_music(string intro_name, string loop_name) {
        music_intro = filesys_t.gi.load_msx(intro_name);
        music_intro_inst = music_intro.CreateInstance();
        music_intro_inst.Volume = get_music_volume();
        music_intro_inst.Play();

        // An empty loop name means the intro plays once with no loop. The loop is only prepared
        // here; update starts it.
        if (loop_name.Length > 0) {
            music_loop = filesys_t.gi.load_msx(loop_name);
            music_loop_inst = music_loop.CreateInstance();
            music_loop_inst.Volume = get_music_volume();
            music_loop_inst.IsLooped = true;
        }
    }

    // --------

    public void stop_music() {
        if (music_intro_inst != null && music_intro_inst.State == SoundState.Playing)
            music_intro_inst.Stop();

        if (music_loop_inst != null && music_loop_inst.State == SoundState.Playing)
            music_loop_inst.Stop();

        // Instances are disposed and all four fields are cleared, so music_playing returns false
        // and update does not start the loop afterward.
        if (music_intro_inst != null)
            music_intro_inst.Dispose();

        if (music_loop_inst != null)
            music_loop_inst.Dispose();

        music_intro = null;
        music_intro_inst = null;
        music_loop = null;
        music_loop_inst = null;
    }

    // --------

    public bool music_playing() {
        return (music_intro_inst != null && music_intro_inst.State == SoundState.Playing) ||
               (music_loop_inst != null && music_loop_inst.State == SoundState.Playing);
    }

    // --------

    public void update() {
        if (!paused) {
            // seamelessly break from playing intro to looping
            if (music_intro_inst != null && music_intro_inst.State != SoundState.Playing &&
                (music_loop_inst != null && music_loop_inst.State != SoundState.Playing)) {
                music_loop_inst.Play();
            }
        }

        int sfx_idx = 0;
        // The index advances only when an entry is kept, so a removal does not skip the entry that
        // moves into its slot.
        while (sfx_idx < sfxs.Count) {
            if (sfxs[sfx_idx].get_snd_inst().State == SoundState.Stopped) {
                sfxs[sfx_idx].dispose();
                sfxs.RemoveAt(sfx_idx);
            } else {
                sfx_idx++;
            }
        }
    }
}

} // ns princess_xna
