/*
 * Holds a level's name and its three medal limits, stored in the order l0, l1, l2.
 */
namespace princess_xna
{
    public class level_desc_t
    {
        public string level_name;
        public int[] medal_limits;

        public level_desc_t(string ilevel_name, int l0, int l1, int l2)
        {
            level_name = ilevel_name;
            medal_limits = new int[3];
            medal_limits[0] = l0;
            medal_limits[1] = l1;
            medal_limits[2] = l2;
        }
    }    
}
