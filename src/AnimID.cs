/*
 * Defines animation identifiers as explicit consecutive integers from 0 to 26, grouped by
 * character or object, so any animation can be picked or stored by number.
 */
namespace tailcat
{
    /// <summary>
    /// Each member has an explicit value, so reordering members leaves their numbers unchanged,
    /// while changing a value alters any stored integer.
    /// </summary>
    public enum animID
    {
        TAILCAT_STAND = 0,
        TAILCAT_WALK = 1,
        TAILCAT_EATSTART = 2,
        TAILCAT_EATWALK = 3,
        TAILCAT_EATEND = 4,
        MONSTER_WALKING = 5,
        MONSTER_STANDING = 6,
        MURNNY_STANDING = 7,
        BUBBLE_FISH_SWIMMING = 8,
        SAD_FISH_SWIMMING = 9,
        BAYGULL_FLYING = 10,
        BLANK = 11,
        BLUEBANK = 12,
        ESKIMYU_STAND = 13,
        ESKIMYU_WALK = 14,
        ESKIMYU_KO = 15,
        PENGI_STAND = 16,
        PENGI_SHOOT = 17,
        PENGI_WALK = 18,
        PENGI_KO = 19,
        QUOING = 20,
        TUNA = 21,
        TIC_TACK = 22,
        PLANANA = 23,
        PLAPPLE = 24,
        PLEACH = 25,
        PLUEBERRY = 26
    }
}
