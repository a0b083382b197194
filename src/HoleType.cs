/*
 * Hole kinds whose values are distinct powers of two, one bit each.
 */
namespace sldtoolboxdata
{
    public enum HoleType
    {
        eCounterbore = 1,
        eCountersink = 2,
        eStraightHole = 4,
        eTappedHole = 8,
        eTaperTappedHole = 16,
    };
}
