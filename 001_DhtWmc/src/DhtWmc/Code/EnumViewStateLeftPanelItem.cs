/*
 * Identifies items in a view state's left panel; holds one value.
 */
using Microsoft.MediaCenter.UI;

namespace DhtWmc.Code
{
    public enum EnumViewStateLeftPanelItem
    {
        TechnologyOnOff,
    }
}
