/*
 * Plain data holders for a movie: its name, a time, and a list of sound effect names, each with
 * its own time.
 */
namespace princess_xna
{
    public class movie_sfx_desc_t
    {
        public float time;
        public string sfx_name;

        public movie_sfx_desc_t(float itime, string isfx_name)
        {
            time = itime;
            sfx_name = isfx_name;
        }
    }

    public class movie_desc_t
    {
        public string name;
        public float time;
        public movie_sfx_desc_t[] sfxs;

        public movie_desc_t(string iname, float itime, movie_sfx_desc_t[] isfxs)
        {
            name = iname;
            time = itime;
            sfxs = isfxs;
        }
    }
}
