/*
 * Identifies which setting a slider edits; four values, all implicitly numbered.
 */
namespace DhtWmc.Code
{
    public enum EnumSliderCodeProperty
    {
        Dimension,
        CenterWidth,
        NaturalBassBoost,
        VolumePercent
    }
}
