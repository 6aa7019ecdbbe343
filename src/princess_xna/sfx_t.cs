/*
 * Wraps one sound effect with a single playable instance, loaded through filesys_t. The instance
 * is registered with sound_t.gi on creation and unregistered in dispose. play, stop and restart
 * all act on that one instance, so each sfx_t plays at most one copy at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace princess_xna
{
    public class sfx_t
    {
        /// <summary>
        /// Named values for the constructor's looped argument.
        /// </summary>
        public const bool   looped_true = true;
        public const bool   looped_false = false;


        private SoundEffect             snd_eff;
        private SoundEffectInstance     snd_inst;


        public sfx_t( string file_name, bool looped )
        {
            snd_eff = filesys_t.gi.load_snd_eff( file_name );
            snd_inst = snd_eff.CreateInstance();
            snd_inst.IsLooped = looped;
            sound_t.gi.add_sfx_inst( snd_inst );
        }   // sfx_t constructor


        public void dispose()
        {
            snd_inst.Dispose();
            sound_t.gi.rem_sfx_inst( snd_inst );
        }


        public SoundEffectInstance get_snd_inst() { return snd_inst; }

        public void restart()
        {
            // Stopping first makes playback start again from the beginning.
            snd_inst.Stop();

            snd_inst.Play();
        }

        public void play()
        {
            snd_inst.Play();
        }

        public void stop()
        {
            snd_inst.Stop();
        }

    }   //  class sfx_t

}   // princess_xna namespace
