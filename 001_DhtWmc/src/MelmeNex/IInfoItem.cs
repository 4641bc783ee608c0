/*
 * Contract for one info-page entry: a display label and its RTF body.
 */
namespace MelmeNex
{
    public interface IInfoItem
    {
        string InfoIndexString { get; }
        string InfoRtf { get; }
    }
}
