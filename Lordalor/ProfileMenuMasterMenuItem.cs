/*
 * Holds the id, title, icon source and target type of one profile menu entry; TargetType defaults
 * to this class itself.
 */
using System;

namespace Lordalor
{
    public class ProfileMenuMasterMenuItem
    {
        public ProfileMenuMasterMenuItem()
        {
            TargetType = typeof(ProfileMenuMasterMenuItem);
        }
        public int Id { get; set; }
        public string Title { get; set; }

        public string Iconsource { get; set; }

        public Type TargetType { get; set; }
    }
}
